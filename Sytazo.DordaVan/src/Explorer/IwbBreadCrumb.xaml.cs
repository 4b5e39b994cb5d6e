/*
 * Shows a breadcrumb path with a back button and an ellipsis drop-down that lists the path items
 * cut off for lack of room. Clicking an item, in the bar or in the drop-down, raises the bubbling
 * Selected routed event with that item. BackCommand is assigned to the back button's Command, and
 * the button's click handler raises BackClick. The drop-down closes on any mouse press in the
 * owner window and on window messages that BreadPopupCloseMsg recognises; both hooks are attached
 * on Loaded and detached on Unloaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Sytazo.Windows;

namespace Sytazo.DordaVan.Explorer;

/// <summary>
/// IwbBreadCrumb 的交互逻辑
/// </summary>
public partial class IwbBreadCrumb
{
    /// <summary>
    /// 初始化一个 <see cref="IwbBreadCrumb"/> 的新实例。
    /// </summary>
    public IwbBreadCrumb()
    {
        InitializeComponent();
        Loaded += BreadCrumb_Loaded;
        Unloaded += BreadCrumb_Unloaded;
    }

    /// <summary>
    /// 用于返回的路由事件标识符。
    /// </summary>
    public static readonly RoutedEvent BackClickEvent =
        EventManager.RegisterRoutedEvent(
            "BackClick", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(IwbBreadCrumb));

    /// <summary>
    /// 用于将点击项选择的路由事件标识符。
    /// </summary>
    public static readonly RoutedEvent SelectedEvent =
        EventManager.RegisterRoutedEvent(
            "Selected", RoutingStrategy.Bubble,
            typeof(EventHandler<BreadCrumbItemSelectedEventArgs>), typeof(IwbBreadCrumb));

    /// <summary>
    /// The same collection is handed to BreadCrumbItemsControl, and the drop-down list is built
    /// from that control's items.
    /// </summary>
    private ICollection<BreadCrumbItem> _itemsSource;

    /// <summary>
    /// _ownerWindow and _hwndSource are cached on the first Loaded, so Unloaded and later Loaded
    /// events detach the same hook and handler.
    /// </summary>
    private Window _ownerWindow;
    private HwndSource _hwndSource;
    private ICommand _backCommand;

    /// <summary>
    /// 点击返回按钮时触发的事件。
    /// </summary>
    public event RoutedEventHandler BackClick
    {
        add => AddHandler(BackClickEvent, value);
        remove => RemoveHandler(BackClickEvent, value);
    }

    /// <summary>
    /// 获取或设置面包屑的数据项。
    /// </summary>
    public ICollection<BreadCrumbItem> ItemsSource
    {
        get => _itemsSource;
        set
        {
            // This is a reference comparison, so assigning the same collection again does nothing.
            // Changes inside it reach the control only through the collection's own notifications.
            if (_itemsSource == value)
            {
                return;
            }

            _itemsSource = value;
            BreadCrumbItemsControl.ItemsSource = _itemsSource;
        }
    }

    /// <summary>
    /// 指定单击“返回”按钮时执行的命令。
    /// </summary>
    public ICommand BackCommand
    {
        get => _backCommand;
        set
        {
            // Assigning the command already held is skipped, while assigning null always goes
            // through and clears the button's Command.
            if (_backCommand is not null && ReferenceEquals(_backCommand, value))
            {
                return;
            }

            _backCommand = value;
            BackButton.Command = _backCommand;
        }
    }

    /// <summary>
    /// 用户单击选择按钮时触发的事件。
    /// </summary>
    public event EventHandler<BreadCrumbItemSelectedEventArgs> Selected
    {
        add => AddHandler(SelectedEvent, value);
        remove => RemoveHandler(SelectedEvent, value);
    }

    /// <summary>
    /// The hook never sets handled and always returns zero, so the window still processes every
    /// message. It only closes the drop-down.
    /// </summary>
    private IntPtr WndHook(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam, ref bool handled)
    {
        if (BreadPopupCloseMsg.IsCloseMsg(msg))
        {
            SetEllipsisIndexerVisibility(false);
        }

        return IntPtr.Zero;
    }

    private void BreadCrumb_Unloaded(object sender, RoutedEventArgs e)
    {
        _hwndSource?.RemoveHook(WndHook);
        if (_ownerWindow != null)
        {
            _ownerWindow.PreviewMouseDown -= Win_PreviewMouseDown;
        }
    }

    private void BreadCrumb_Loaded(object sender, RoutedEventArgs e)
    {
        SetEllipsisIndexerVisibility(false);
        // ??= keeps the first source found, so later Loaded events reuse it.
        _hwndSource ??= PresentationSource.FromVisual(this) as HwndSource;

        // The hook is removed before being added, so repeated Loaded events do not register it
        // twice.
        _hwndSource?.RemoveHook(WndHook);
        _hwndSource?.AddHook(WndHook);

        _ownerWindow ??= this.VisualAncestor<Window>();
        if (_ownerWindow != null)
        {
            // The remove-then-add pattern again keeps a single subscription across repeated Loaded
            // events.
            _ownerWindow.PreviewMouseDown -= Win_PreviewMouseDown;
            _ownerWindow.PreviewMouseDown += Win_PreviewMouseDown;
        }
    }

    /// <summary>
    /// This runs on every mouse press anywhere in the owner window, before the pressed element
    /// handles it.
    /// </summary>
    private void Win_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        SetEllipsisIndexerVisibility(false);
    }

    private void EllipsisButton_OnClick(object sender, RoutedEventArgs e)
    {
        // Toggles the drop-down: it is shown only when it was Collapsed, and hidden otherwise.
        SetEllipsisIndexerVisibility(IndexerItemsControl.Visibility == Visibility.Collapsed);
    }

    private void SetEllipsisIndexerVisibility(bool isVisible)
    {
        IndexerItemsControl.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
    }

    private void EventSetter_OnHandler(object sender, MouseButtonEventArgs e)
    {
        // 单击后隐藏被折叠路径的节点列表。
        IndexerItemsControl.Visibility = Visibility.Collapsed;

        // OriginalSource may be a child inside the item template, but it inherits the item's
        // DataContext, so the BreadCrumbItem is still found. A press on anything else stays
        // unhandled.
        var container = (FrameworkElement)e.OriginalSource;
        if (container.DataContext is not BreadCrumbItem breadCrumbItem)
        {
            return;
        }

        // 取消传递 PreviewMouseLeftButtonDown 消息。
        e.Handled = true;
        // 继续传递事件。
        RaiseSelectedEvent(breadCrumbItem);
    }

    private void CurrentFolderButton_OnClick(object sender, RoutedEventArgs e)
    {
        // 单击后隐藏被折叠路径的节点列表。
        IndexerItemsControl.Visibility = Visibility.Collapsed;

        // As with the drop-down items, the item comes from the DataContext, so one handler serves
        // every button in the bar.
        var button = (FrameworkElement)e.OriginalSource;
        if (button.DataContext is not BreadCrumbItem breadCrumbItem)
        {
            return;
        }

        RaiseSelectedEvent(breadCrumbItem);
    }

    /// <summary>
    /// IsCutted shows or hides the ellipsis. A positive CuttedCount fills the drop-down with the
    /// first CuttedCount items of the bar's source; for example, five items with two cut gives
    /// items 0 and 1. A count of zero leaves the old list in place.
    /// </summary>
    private void IndexerBox_OnEllipsisChanged(object sender, EnoughSpaceChangedEventArgs e)
    {
        EllipsisPanel.Visibility = e.IsCutted ? Visibility.Visible : Visibility.Collapsed;
        if (e.CuttedCount > 0)
        {
            IndexerItemsControl.ItemsSource =
                BreadCrumbItemsControl.Items.SourceCollection.OfType<BreadCrumbItem>().Take(e.CuttedCount).ToList();
        }
    }

    private void RaiseSelectedEvent(BreadCrumbItem item)
    {
        var eventArgs = new BreadCrumbItemSelectedEventArgs(SelectedEvent, this)
        {
            BreadCrumbItem = item
        };
        RaiseEvent(eventArgs);
    }

    private void BackButton_OnClick(object sender, RoutedEventArgs e)
    {
        // Plain RoutedEventArgs are enough because BackClick carries no data, and the source is
        // this control.
        var eventArgs = new RoutedEventArgs(BackClickEvent, this);
        RaiseEvent(eventArgs);
    }
}
