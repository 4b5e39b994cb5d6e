/*
 * Turns checks on four buttons into one bubbling FilterChanged routed event. Each Checked handler
 * picks a fixed filter from FileFilterExtension and passes it to RaiseFileterChanged, which wraps
 * it in FileterChangedEventArgs and raises it from this control so that ancestors can handle it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Sytazo.DordaVan.Explorer;

/// <summary>
/// FileFilterHeader.xaml 的交互逻辑
/// </summary>
public partial class FileFilterHeader
{
    /// <summary>
    /// 初始化一个 <see cref="FileFilterHeader"/> 的新实例。
    /// </summary>
    public FileFilterHeader()
    {
        InitializeComponent();
    }

    /// <summary>
    /// 当前选中的过滤条件。
    /// </summary>
    public FileFilter SelectedFilter { get; set; }

    /// <summary>
    /// 筛选条件改变事件是一个路由事件，它使用带有 <see cref="FilterChanged" /> 的具体有效负载 <see cref="FileterChangedEventArgs" /> 事件参数。
    /// </summary>
    public static readonly RoutedEvent FilterChangedEvent =
        EventManager.RegisterRoutedEvent(
            "FilterChanged", RoutingStrategy.Bubble,
            typeof(EventHandler<FileterChangedEventArgs>), typeof(FileFilterHeader));

    /// <summary>
    /// 文件过滤器改变时触发的事件。
    /// </summary>
    public event EventHandler<FileterChangedEventArgs> FilterChanged
    {
        // Handlers are stored with the routed event system instead of in a delegate field, so they
        // receive the args raised through RaiseEvent below.
        add => AddHandler(FilterChangedEvent, value);
        remove => RemoveHandler(FilterChangedEvent, value);
    }

    private void AllButton_OnChecked(object sender, RoutedEventArgs e)
    {
        RaiseFileterChanged(FileFilterExtension.EditingAllFilter);
    }

    private void ImageButton_OnChecked(object sender, RoutedEventArgs e)
    {
        RaiseFileterChanged(FileFilterExtension.ImageFilter);
    }

    private void AudioVideoButton_OnChecked(object sender, RoutedEventArgs e)
    {
        RaiseFileterChanged(FileFilterExtension.AudioVideoFilter);
    }

    private void FileButton_OnChecked(object sender, RoutedEventArgs e)
    {
        RaiseFileterChanged(FileFilterExtension.EditingFileFilter);
    }

    /// <summary>
    /// The source is set to this header, so handlers further up see the header as the source, not
    /// the button that was checked.
    /// </summary>
    private void RaiseFileterChanged(FileFilter filter)
    {
        var eventArgs = new FileterChangedEventArgs(FilterChangedEvent, this)
        {
            FileFilter = filter
        };
        RaiseEvent(eventArgs);
    }
}
