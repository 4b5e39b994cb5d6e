/*
 * Overlays a table with a column bar, a row bar, small round markers on the row and column
 * boundaries and one plus button, and reports user actions on them through events that carry a
 * position and an orientation flag. RefreshDecoratorLayout sizes both bars from row heights and
 * column widths and rebuilds the markers. SetItemStateByIndex copies a selection onto the bars.
 * After SubscribeMouseEvent attaches to the containing slide, moving the pointer near a marker
 * shows the plus button there, and moving away hides it. Pressing a selected bar item and dragging
 * starts a drag-and-drop, and its progress and end are reported as events with the press point.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Controls;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Windows.Input;
using UserControl = System.Windows.Controls.UserControl;

namespace Sytazo.Paint.Table;

/// <summary>
/// TableDecorator.xaml 的交互逻辑
/// </summary>
public partial class TableDecorator : UserControl
{
    /// <summary>
    /// Fixed cross-axis coordinate for every marker: the x of row markers and the y of column
    /// markers.
    /// </summary>
    private const double TagPosition = 11;

    /// <summary>
    /// Offset along the bars at which the first row or column boundary lies, in this control's
    /// coordinates.
    /// </summary>
    private const double BarStart = 38;

    /// <summary>
    /// Pool of marker elements reused across refreshes and never shrunk; each refresh uses rows + 1
    /// entries for row markers first, then columns + 1 for column markers.
    /// </summary>
    private readonly List<EllipseTagElement> _allEllipseTags = new List<EllipseTagElement>();

    public TableDecorator()
    {
        InitializeComponent();
    }

    #region 自定义事件

    #region AddVisualClicked 事件

    /// <summary>
    /// 表格行或列加号图标被点击事件
    /// </summary>
    public event EventHandler<TableBarDataEventArgs> AddVisualClicked;

    /// <summary>
    /// 触发 表格行或列加号图标被点击事件
    /// </summary>
    /// <param name="e">@see TableBarDataEventArgs </param>
    protected virtual void OnAddVisualClicked(TableBarDataEventArgs e)
    {
        AddVisualClicked?.Invoke(this, e);
    }

    #endregion

    #region AddVisualShowed 事件

    /// <summary>
    /// 表格行或列加号图标显示事件
    /// </summary>
    public event EventHandler<TableBarDataEventArgs> AddVisualShowed;

    /// <summary>
    /// 触发 表格行或列加号图标出现（显示）事件
    /// </summary>
    /// <param name="position">图标显示时参考点位置</param>
    /// <param name="isHorizontal">@see TableBarDataEventArgs </param>
    protected virtual void OnAddVisualShowedEvent(Point position, bool isHorizontal)
    {
        AddVisualShowed?.Invoke(this, new TableBarDataEventArgs(position, isHorizontal));
    }

    #endregion

    #region AddVisualHided 事件

    /// <summary>
    /// 表格行或列加号图标隐藏事件
    /// </summary>
    public event EventHandler AddVisualHided;

    /// <summary>
    /// 触发 表格行或列加号图标隐藏事件
    /// </summary>
    protected virtual void OnAddVisualHidedEvent()
    {
        AddVisualHided?.Invoke(this, EventArgs.Empty);
    }

    #endregion

    #region SelectBarItemClicked 事件

    /// <summary>
    /// 表格行或列条目被点击事件
    /// </summary>
    public event EventHandler<TableBarDataEventArgs> SelectBarItemClicked;

    /// <summary>
    /// 触发 表格行或列条目被点击事件
    /// </summary>
    /// <param name="e">@see TableBarDataEventArgs </param>
    protected virtual void OnSelectBarItemClicked(TableBarDataEventArgs e)
    {
        SelectBarItemClicked?.Invoke(this, e);
    }

    #endregion

    #region SelectAllVisualClicked 事件

    /// <summary>
    /// 表格全选按钮被点击事件
    /// </summary>
    public event EventHandler SelectAllVisualClicked;

    /// <summary>
    /// 触发 表格全选按钮被点击事件
    /// </summary>
    protected virtual void OnSelectAllVisualClicked()
    {
        SelectAllVisualClicked?.Invoke(this, EventArgs.Empty);
    }

    #endregion

    #endregion
    #region 私有事件处理

    #region TableDecorator 事件处理

    #region 外置透传加号按钮相关

    /// <summary>
    /// The slide is looked up lazily on the first subscribe and kept, so unsubscribing detaches
    /// from the same instance.
    /// </summary>
    private Slide _slide;

    public void SubscribeMouseEvent()
    {
        if (_slide == null)
            _slide = Slide.GetSlide(this);
        // If no slide is found yet, the method returns and a later call tries the lookup again.
        if (_slide == null)
            return;
        // Removing before adding keeps repeated calls from attaching the handler twice.
        _slide.MouseMove -= Slide_MouseMove;
        _slide.MouseMove += Slide_MouseMove;
    }

    public void UnsubscribeMouseEvent()
    {
        if (_slide == null)
            return;
        _slide.MouseMove -= Slide_MouseMove;
    }

    /// <summary>
    /// Because this listens to the slide, moves are seen even outside this control's bounds;
    /// positions are taken relative to this control, the same space as the marker origins.
    /// </summary>
    private void Slide_MouseMove(object sender, MouseEventArgs e)
    {
        if (Visibility != Visibility.Visible || _slide == null)
            return;
        var point = e.GetPosition(this);
        if (AddTableDataBtn.Visibility == Visibility.Visible)
        {
            // The button hides once the pointer is 15 or more units from where it was shown; a
            // different marker can only be picked on a later move.
            if ((AddTableDataBtn.Origin - point).Length >= 15)
                HideAddTableDataButton();
        }
        else
        {
            // The first marker within 15 units wins, and children are in pool order, so row
            // markers are checked before column markers.
            for (int i = 0; i < EllipseTagGrid.Children.Count; i++)
            {
                var ellipse = (EllipseTagElement)EllipseTagGrid.Children[i];
                if ((point - ellipse.Origin).Length < 15)
                {
                    AddTableDataBtn.SetLayout(ellipse.Origin, ellipse.IsHorizontalTag);
                    AddTableDataBtn.Visibility = Visibility.Visible;
                    OnAddVisualShowedEvent(ellipse.Origin, ellipse.IsHorizontalTag);
                    break;
                }
            }
        }
    }

    #endregion

    #region 对外 Api

    public void RefreshDecoratorLayout(List<double> rowHeights, List<double> columnWidths, double endPadding)
    {
        //设置外部工具条布局
        HorizontalBar.RefreshItemBySizeData(columnWidths, endPadding);
        // When a bar's orientation matches, its refresh sets its length to the plain sum of sizes,
        // so the padding must be added afterwards or it is overwritten; e.g. widths 100 and 80
        // with padding 10 give 190.
        HorizontalBar.Width += endPadding;
        //设置行数据到行工具条
        VerticalBar.RefreshItemBySizeData(rowHeights, endPadding);
        VerticalBar.Height += endPadding;
        UpdateEllipseTagElementsLayout(rowHeights, columnWidths, endPadding);
    }

    /// <summary>
    /// Indexes are row and column positions; each bar clears its previous selection before applying
    /// them and skips out-of-range entries.
    /// </summary>
    public void SetItemStateByIndex(List<int> verticalIndexes, List<int> horizontalIndexes)
    {
        VerticalBar.SetItemStateByIndexes(verticalIndexes);
        HorizontalBar.SetItemStateByIndexes(horizontalIndexes);
    }

    #endregion

    #endregion

    #region SelectBar 事件处理

    /// <summary>
    /// Returning null turns off layout clipping, so markers and the plus button can draw beyond the
    /// control's layout slot.
    /// </summary>
    protected override Geometry GetLayoutClip(Size layoutSlotSize)
    {
        return null;
    }

    /// <summary>
    /// Rebuilds the marker layer on every refresh, reusing pooled elements and adding only the
    /// missing ones.
    /// </summary>
    private void UpdateEllipseTagElementsLayout(List<double> rowHeights, List<double> columnWidths, double endPadding)
    {
        //清除原有的数据。
        EllipseTagGrid.Children.Clear();
        //添加到当前层
        //添加了数据，则计数根据数据量进行添加。
        var needSupply = rowHeights.Count + columnWidths.Count - _allEllipseTags.Count + 2;
        // One marker is needed per boundary, including both outer edges: rows + columns + 2. For
        // example, 3 rows and 4 columns need 9 markers, so with 5 already pooled, 4 are created.
        // When the pool is already large enough the count is zero or negative and nothing is
        // added.
        for (var i = 0; i < needSupply; i++)
            _allEllipseTags.Add(new EllipseTagElement(6));

        AddVerticalTagsToVisualTree(rowHeights, endPadding, 0);
        // Column markers start right after the rows + 1 row markers in the pool.
        AddHorizontalTagsToVisualTree(columnWidths, endPadding, rowHeights.Count + 1);
    }

    private void AddVerticalTagsToVisualTree(List<double> rowHeights, double endPadding, int startIndex)
    {
        double top = BarStart;
        for (int i = 0; i <= rowHeights.Count; i++)
        {
            // Row heights add up from BarStart, plus half the padding; e.g. heights 20 and 30 with
            // padding 4 put row markers at y 40, 60 and 90, all at x 11.
            _allEllipseTags[i + startIndex].Origin = new Point(TagPosition, top + endPadding / 2);
            _allEllipseTags[i + startIndex].IsHorizontalTag = false;
            EllipseTagGrid.Children.Add(_allEllipseTags[i + startIndex]);
            // The bound test lets the last pass place a marker on the far edge without reading
            // past the list.
            if (i < rowHeights.Count)
                top += rowHeights[i];
        }
    }

    private void AddHorizontalTagsToVisualTree(List<double> columnWidths, double endPadding, int startIndex)
    {
        double left = BarStart;
        for (int i = 0; i <= columnWidths.Count; i++)
        {
            // The same running sum along x places the column markers, which are flagged horizontal
            // so the plus button and its events report a column boundary.
            _allEllipseTags[i + startIndex].Origin = new Point(left + endPadding / 2, TagPosition);
            _allEllipseTags[i + startIndex].IsHorizontalTag = true;
            EllipseTagGrid.Children.Add(_allEllipseTags[i + startIndex]);
            if (i < columnWidths.Count)
                left += columnWidths[i];
        }
    }

    #endregion

    #region AddButton 事件处理

    private void AddTableDataBtn_OnClick(object sender, RoutedEventArgs e)
    {
        // The event carries the button's origin and orientation, read before hiding; tracing is
        // skipped when no slide is found.
        OnAddVisualClicked(new TableBarDataEventArgs(AddTableDataBtn.Origin, AddTableDataBtn.IsHorizontal));
        HideAddTableDataButton();

        var slide = Slide.GetSlide(this);
        if (slide == null) return;
        slide.GetSettings<TraceSettings>().Tracer.Trace("Element_Form_Increase_Click");
    }

    /// <summary>
    /// Every hide, whether from a click or the pointer moving away, raises AddVisualHided.
    /// </summary>
    private void HideAddTableDataButton()
    {
        AddTableDataBtn.Visibility = Visibility.Collapsed;
        OnAddVisualHidedEvent();
    }

    #endregion

    #region BarSelect 事件处理

    private void TableSelectBar_OnItemClicked(object sender, TableBarDataEventArgs e)
    {
        // The bar reports positions in its own coordinates; translating them into this control's
        // space lines them up with the other positions raised here.
        var pos = ((FrameworkElement)sender).TranslatePoint(e.Position, this);
        OnSelectBarItemClicked(new TableBarDataEventArgs(pos, e.IsHorizontal));
    }

    private void SelectedAllBtn_OnClick(object sender, RoutedEventArgs e)
    {
        OnSelectAllVisualClicked();

        var slide = Slide.GetSlide(this);
        if (slide == null) return;
        slide.GetSettings<TraceSettings>().Tracer.Trace("Element_Form_TotalSelection_Click");
    }

    #endregion

    #region Drag And Drop

    /// <summary>
    /// Records a possible drag start: which bar was pressed (by comparing the sender with
    /// HorizontalBar) and the press point in this control's coordinates.
    /// </summary>
    private void OnItemMouseDown(object sender, MouseButtonEventArgs e)
    {
        _pressed = true;
        _isHorizontal = Equals(sender, HorizontalBar);
        _origin = e.GetPosition(this);
    }

    /// <summary>
    /// A drag begins only after the pointer moves more than 8 units from the press point while the
    /// left button is still held.
    /// </summary>
    private void OnBarMouseMove(object sender, MouseEventArgs e)
    {
        if (e.LeftButton != MouseButtonState.Pressed || !_pressed) return;
        if (!_started)
        {
            _started = (e.GetPosition(this) - _origin).Length > 8;

            if (!_started)
                return;
        }

        try
        {
            var originalSource = (TableSelectBarItem)e.OriginalSource;
            // Only a selected item starts a drag; moving after pressing an unselected one still
            // ends the press, because the finally block clears both flags.
            if (!originalSource.IsSelected) return;
            // DoDragDrop blocks until the drop completes or is cancelled, so the completion event
            // below fires afterwards and carries the original press point, not the drop location.
            DragDrop.DoDragDrop(originalSource, originalSource,
                DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Scroll);
        }
        finally
        {
            _started = false;
            _pressed = false;
        }

        OnItemDragDroped(new TableBarDataEventArgs(_origin, _isHorizontal));
    }

    private void OnBarMouseUp(object sender, MouseButtonEventArgs e)
    {
        // Releasing before the threshold is reached cancels a pending drag.
        _pressed = false;
    }

    /// <summary>
    /// Runs repeatedly while the drag lasts; each call raises ItemDragDroping with the press point
    /// and orientation, not the current pointer position.
    /// </summary>
    private void OnQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
    {
        OnItemDragDroping(new TableBarDataEventArgs(_origin, _isHorizontal));
    }

    #endregion

    #endregion

    /// <summary>
    /// Set once the drag threshold is crossed; together with _pressed it gates OnBarMouseMove, and
    /// both are reset after each drag attempt.
    /// </summary>
    private bool _started;

    /// <summary>
    /// Press point in this control's coordinates, reused by both drag events.
    /// </summary>
    private Point _origin;

    private bool _pressed;

    public event EventHandler<TableBarDataEventArgs> ItemDragDroping;

    public event EventHandler<TableBarDataEventArgs> ItemDragDroped;

    private bool _isHorizontal;

    /// <summary>
    /// 触发拖拽正在进行事件
    /// </summary>
    /// <param name="e"></param>
    protected virtual void OnItemDragDroping(TableBarDataEventArgs e)
    {
        ItemDragDroping?.Invoke(this, e);
    }


    /// <summary>
    /// 触发拖拽完成事件
    /// </summary>
    /// <param name="e"></param>
    protected virtual void OnItemDragDroped(TableBarDataEventArgs e)
    {
        ItemDragDroped?.Invoke(this, e);
    }


    /// <summary>
    /// Created on the first feedback call and reused for later drags.
    /// </summary>
    private Cursor _currentCursor;

    /// <summary>
    /// 手动设置鼠标样式
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnGiveFeedback(object sender, GiveFeedbackEventArgs e)
    {
        _currentCursor ??= CustomCursors.GetCursor(CursorStyle.Grasp_Pressed);
        Mouse.SetCursor(_currentCursor);
        // Turning off default cursors and marking the event handled stops the standard drag
        // cursors from replacing the one just set.
        e.UseDefaultCursors = false;
        e.Handled = true;
    }
}
