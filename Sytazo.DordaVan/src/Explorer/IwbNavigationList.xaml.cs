/*
 * Lists root items and turns a mouse release on an item into the bubbling ItemClick routed event,
 * which carries that item's RootItem. Arrow keys pressed on an item are marked handled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Sytazo.DordaVan.Explorer;

/// <summary>
/// IwbNavigationList.xaml 的交互逻辑
/// </summary>
public partial class IwbNavigationList
{
    /// <summary>
    /// 初始化一个 <see cref="IwbNavigationList"/> 的新实例。
    /// </summary>
    public IwbNavigationList()
    {
        InitializeComponent();
    }

    /// <summary>
    /// 点击项时触发的事件的路由事件标识符。
    /// </summary>
    public static readonly RoutedEvent ItemClickEvent =
        EventManager.RegisterRoutedEvent(
            "ItemClick", RoutingStrategy.Bubble,
            typeof(EventHandler<RootItemClickEventArgs>), typeof(IwbNavigationList));

    /// <summary>
    /// 点击项时触发的事件。
    /// </summary>
    public event EventHandler<RootItemClickEventArgs> ItemClick
    {
        add => AddHandler(ItemClickEvent, value);
        remove => RemoveHandler(ItemClickEvent, value);
    }

    private void Item_OnMouseUp(object sender, MouseButtonEventArgs e)
    {
        // The sender is the ListBoxItem the handler is attached to. Content that is not a
        // RootItem, including null, raises nothing.
        if (((ListBoxItem)sender).Content is not RootItem { } rootItem)
        {
            return;
        }

        RaiseItemClick(rootItem);
    }

    private void Item_OnKeyDown(object sender, KeyEventArgs e)
    {
        // Marking arrow keys handled keeps the ListBox from moving between items with them, while
        // other keys pass on.
        if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right)
            e.Handled = true;
    }

    private void RaiseItemClick(RootItem rootItem)
    {
        var eventArgs = new RootItemClickEventArgs(ItemClickEvent, this)
        {
            RootItem = rootItem
        };
        RaiseEvent(eventArgs);
    }
}
