/*
 * Lays out a strip of selectable items along one axis, one item per row height or column width,
 * and reports clicks on them. RefreshItemBySizeData grows a reusable item pool, sets the bar's
 * length to the total size and places each item with a margin offset. SetItemStateByIndexes
 * selects items by position. A press counts as a click only if the pointer stays within the drag
 * tolerance until release.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using UserControl = System.Windows.Controls.UserControl;

namespace Sytazo.Paint.Table;

/// <summary>
/// TableSelectBar.xaml 的交互逻辑
/// </summary>
public partial class TableSelectBar : UserControl
{
    #region ContentOrientation

    /// <summary>
    /// Decides which axis items are sized and offset along; Horizontal by default.
    /// </summary>
    private Orientation _contentOrientation = Orientation.Horizontal;

    /// <summary>
    /// 列表主体内容的布局方向属性
    /// </summary>
    public Orientation ContentOrientation
    {
        get => _contentOrientation;
        set => _contentOrientation = value;
    }

    #endregion

    #region 自定义事件

    #region ItemClicked 事件

    /// <summary>
    /// 点击子项事件
    /// </summary>
    public event EventHandler<TableBarDataEventArgs> ItemClicked;

    /// <summary>
    /// 触发子项被点击事件
    /// </summary>
    /// <param name="e">@see TableBarDataEventArgs </param>
    protected virtual void OnItemClicked(TableBarDataEventArgs e)
    {
        ItemClicked?.Invoke(this, e);
    }

    #endregion

    #endregion

    #region 私有成员

    /// <summary>
    /// Item pool reused across refreshes and never shrunk; only the first sizeData.Count items are
    /// shown.
    /// </summary>
    private readonly List<TableSelectBarItem> _items = new List<TableSelectBarItem>();

    #endregion

    public TableSelectBar()
    {
        InitializeComponent();
    }

    #region 相关 API

    public void RefreshItemBySizeData(List<double> sizeData, double endPadding)
    {
        //添加控件到 _item 集合
        int needSupply = sizeData.Count - _items.Count;
        // New items take the bar's current cross-axis size, Height when horizontal and Width
        // otherwise; existing items keep theirs.
        for (var i = 0; i < needSupply; i++)
        {
            var item = new TableSelectBarItem();
            if (IsHorizontal)
                item.Height = Height;
            else item.Width = Width;
            _items.Add(item);
        }

        // The bar's length becomes the exact sum of the sizes; TableDecorator adds its end padding
        // after this call.
        if (IsHorizontal)
            Width = sizeData.Sum();
        else Height = sizeData.Sum();

        UpdateItemsLayoutByData(sizeData);
    }

    /// <summary>
    /// Clears every shown item first, so an empty list deselects all; negative or too-large indexes
    /// are skipped, and duplicates just select again.
    /// </summary>
    public void SetItemStateByIndexes(List<int> indexes)
    {
        var items = ContentPanel.Children.OfType<TableSelectBarItem>().ToList();
        items.ForEach(x =>
        {
            if (x.IsSelected)
                x.IsSelected = false;
        });
        foreach (var index in indexes)
        {
            if (index > -1 && index < items.Count)
                items[index].IsSelected = true;
        }
    }

    /// <summary>
    /// Each item is offset by the sum of the sizes before it; e.g. sizes 40, 60 and 50 give offsets
    /// 0, 40 and 100.
    /// </summary>
    private void UpdateItemsLayoutByData(List<double> sizeData)
    {
        ContentPanel.Children.Clear();
        var sum = 0d;
        for (var i = 0; i < sizeData.Count; i++)
        {
            // Only the outer corners get a radius of 2: the first item's top-left, and the last
            // item's top-right when horizontal or bottom-left when vertical. A single item gets
            // only the top-left.
            if (i == 0) //第一个矩形左边为圆角
                _items[i].Radius = new CornerRadius(2, 0, 0, 0);
            else if (i == sizeData.Count - 1)
                _items[i].Radius = IsHorizontal ? new CornerRadius(0, 2, 0, 0) : new CornerRadius(0, 0, 0, 2);
            else _items[i].Radius = new CornerRadius(0);
            
            if (IsHorizontal)
            {
                _items[i].Width = sizeData[i];
                _items[i].Margin = new Thickness(sum, 0, 0, 0);
            }
            else
            {
                _items[i].Height = sizeData[i];
                _items[i].Margin = new Thickness(0, sum, 0, 0);
            }

            sum += sizeData[i];

            // Resets every item to Z-index 1, so the hover raise starts from a common level.
            Panel.SetZIndex(_items[i], 1);
            ContentPanel.Children.Add(_items[i]);
        }
    }

    #endregion

    #region 相关事件

    /// <summary>
    /// Raises the hovered item to Z-index 2 and returns the previous one to 1, so only the hovered
    /// item draws above its neighbours.
    /// </summary>
    private void Item_OnMouseEnter(object sender, MouseEventArgs e)
    {
        var item = (TableSelectBarItem)e.OriginalSource;
        if (_lastPanel != null)
            Panel.SetZIndex(_lastPanel, 1);
        Panel.SetZIndex(item, 2);
        _lastPanel = item;
    }

    protected override Geometry GetLayoutClip(Size layoutSlotSize)
    {
        return null;
    }

    /// <summary>
    /// Press point in window coordinates; null means no press is being tracked.
    /// </summary>
    private Point? _downPoint;

    private void Item_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        var window = Window.GetWindow(this);
        _downPoint = e.GetPosition(window);
    }

    private bool _isDrag;

    private TableSelectBarItem _lastPanel;

    private void Item_OnMouseMove(object sender, MouseEventArgs e)
    {
        if (_downPoint == null)
            return;

        var window = Window.GetWindow(this);
        var point = e.GetPosition(window);
        var board = BoardService.GetBoardService(this);
        // The tolerance comes from the board's mouse drag setting, or is 1 when no board service
        // is found.
        var value = board == null
            ? 1
            : board.Board.GetSettings<ThresholdBoardSettings>().DragTolerance.Mouse;
        // Once set, the drag flag stays until button-up or leave, even if the pointer comes back
        // within tolerance.
        if (!_isDrag)
            if ((point - _downPoint.Value).Length > value)
                _isDrag = true;
    }

    private void Item_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        var isDrag = _isDrag;
        _isDrag = false;
        _downPoint = null;
        // The position is relative to this bar; a release counts as a click whenever no drag was
        // flagged, because only _isDrag is checked here.
        if (!isDrag)
            OnItemClicked(new TableBarDataEventArgs(e.GetPosition(this), IsHorizontal));
    }

    private void Item_OnMouseLeave(object sender, MouseEventArgs e)
    {
        // Leaving clears the tracked press, so re-entering does not continue the old drag
        // measurement.
        _downPoint = null;
        _isDrag = false;
    }

    private bool IsHorizontal => ContentOrientation == Orientation.Horizontal;

    #endregion
}
