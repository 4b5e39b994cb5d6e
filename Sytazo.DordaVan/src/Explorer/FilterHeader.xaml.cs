/*
 * Shows filter buttons sized by the ItemWidth and ItemHeight dependency properties, which default
 * to 71 by 32. It reports the chosen filter through the bubbling CurrentFilterChanged routed
 * event. All buttons share FilterButton_OnChecked, which reads the checked element's Tag as an
 * EasiFilterType and asks FileFilterExtension.GetFileFilter for the matching FileFilter. It then
 * raises the event with that filter from this control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Sytazo.DordaVan.Explorer;

/// <summary>
/// 显示文件过滤器的控件。
/// </summary>
public partial class FilterHeader
{
    /// <summary>
    /// 初始化 <see cref="FilterHeader"/> 类的新实例。
    /// </summary>
    public FilterHeader()
    {
        InitializeComponent();
    }

    /// <summary>
    /// <see cref="ItemWidth"/> 属性的标识符。
    /// </summary>
    public static readonly DependencyProperty ItemWidthProperty = DependencyProperty.Register(
        "ItemWidth", typeof(double), typeof(FilterHeader), new PropertyMetadata(71d));

    /// <summary>
    /// <see cref="ItemHeight"/> 属性的标识符。
    /// </summary>
    public static readonly DependencyProperty ItemHeightProperty = DependencyProperty.Register(
        "ItemHeight", typeof(double), typeof(FilterHeader), new PropertyMetadata(32d));

    /// <summary>
    /// 当前过滤条件改变事件的标识符。
    /// </summary>
    public static readonly RoutedEvent CurrentFilterChangedEvent =
        EventManager.RegisterRoutedEvent(
            "CurrentFilterChanged", RoutingStrategy.Bubble,
            typeof(EventHandler<FileterChangedEventArgs>), typeof(FilterHeader));


    /// <summary>
    /// 获取或设置过滤器按钮的宽度。
    /// </summary>
    /// <seealso cref="ItemWidthProperty"/>
    public double ItemWidth
    {
        get => (double)GetValue(ItemWidthProperty);
        set => SetValue(ItemWidthProperty, value);
    }

    /// <summary>
    /// 获取或设置过滤器按钮的高度。
    /// </summary>
    /// <seealso cref="ItemHeightProperty"/>
    public double ItemHeight
    {
        get => (double)GetValue(ItemHeightProperty);
        set => SetValue(ItemHeightProperty, value);
    }

    /// <summary>
    /// 当前过滤条件改变事件。
    /// </summary>
    public event EventHandler<FileterChangedEventArgs> CurrentFilterChanged
    {
        add => AddHandler(CurrentFilterChangedEvent, value);
        remove => RemoveHandler(CurrentFilterChangedEvent, value);
    }

    private void FilterButton_OnChecked(object sender, RoutedEventArgs e)
    {
        // OriginalSource must be a FrameworkElement whose Tag holds an EasiFilterType. Another
        // element type throws InvalidCastException, and a null Tag throws NullReferenceException
        // when unboxed.
        var filter = FileFilterExtension.GetFileFilter((EasiFilterType)((FrameworkElement)e.OriginalSource).Tag);
        RaiseFileterChanged(filter);
    }

    private void RaiseFileterChanged(FileFilter filter)
    {
        // The source is this header, so listeners see the header, not the inner button, as the
        // source.
        var eventArgs = new FileterChangedEventArgs(CurrentFilterChangedEvent, this)
        {
            FileFilter = filter
        };
        RaiseEvent(eventArgs);
    }
}
