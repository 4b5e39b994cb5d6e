/*
 * Keeps the chosen file view mode in the CurrentViewState dependency property, which defaults to
 * IconView, and announces each change with a bubbling ViewStateSelected routed event. The icon and
 * grid buttons' Checked handlers only set the property. The property-changed callback is what
 * raises the event, so setting CurrentViewState from code or from a binding raises it too.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Sytazo.DordaVan.Explorer;

/// <summary>
/// FileShowStateView.xaml 的交互逻辑
/// </summary>
public partial class FileShowStateView
{
    /// <summary>
    /// 初始化一个 <see cref="FileShowStateView"/> 的新实例。
    /// </summary>
    public FileShowStateView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// 当前文件视图状态的依赖项属性。
    /// </summary>
    public static readonly DependencyProperty CurrentViewStateProperty =
        DependencyProperty.Register(
            "CurrentViewState", typeof(ViewState), typeof(FileShowStateView),
            new PropertyMetadata(ViewState.IconView, OnViewStateChangedCallback));

    /// <summary>
    /// 获取或设置文件视图状态属性。
    /// </summary>
    public ViewState CurrentViewState
    {
        get => (ViewState)GetValue(CurrentViewStateProperty);
        set => SetValue(CurrentViewStateProperty, value);
    }

    /// <summary>
    /// 当前文件视图状态改变时的路由事件。
    /// </summary>
    public static readonly RoutedEvent ViewStateSelectedEvent =
        EventManager.RegisterRoutedEvent(
            "ViewStateSelected", RoutingStrategy.Bubble,
            typeof(EventHandler<ViewStateSelectedEventArgs>), typeof(FileShowStateView));

    /// <summary>
    /// 当前文件视图状态改变时的事件。
    /// </summary>
    public event EventHandler<ViewStateSelectedEventArgs> ViewStateSelected
    {
        add => AddHandler(ViewStateSelectedEvent, value);
        remove => RemoveHandler(ViewStateSelectedEvent, value);
    }

    /// <summary>
    /// WPF calls this only when the stored value actually changes, so setting the current state
    /// again raises nothing, and the initial default is not announced.
    /// </summary>
    private static void OnViewStateChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not FileShowStateView view)
        {
            return;
        }

        if (e.NewValue is not ViewState viewState)
        {
            return;
        }

        // The new state travels in the args, so handlers need not read the property back.
        var eventArgs = new ViewStateSelectedEventArgs(ViewStateSelectedEvent, view, viewState);
        view.RaiseEvent(eventArgs);
    }

    private void IconViewButton_OnChecked(object sender, RoutedEventArgs e)
    {
        // Goes through the property so that the change callback raises the event. Checking an
        // already current button produces no event.
        CurrentViewState = ViewState.IconView;
    }

    private void GridViewButton_OnChecked(object sender, RoutedEventArgs e)
    {
        CurrentViewState = ViewState.GridView;
    }
}
