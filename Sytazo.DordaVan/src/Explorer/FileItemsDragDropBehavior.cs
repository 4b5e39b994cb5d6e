/*
 * Adds file dragging to an ItemsControl, and drags go ahead only when it is a ListBox. It works
 * for both mouse and stylus input. A press on an item's image or text records the start point and
 * a snapshot of the items to drag. A move past the system drag distance then shows
 * FileItemDragDropWindow, restores that selection and runs the blocking DoDragDrop call with the
 * selected file paths. While the drag runs, PreviewQueryContinueDrag keeps the window at the
 * cursor and cancels on Escape. A stylus drag starts only when the list cannot scroll vertically
 * or the movement is mostly horizontal, so vertical pen strokes still pan the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Windows.Media;
using Sytazo.Windows.Native;
using Microsoft.Xaml.Behaviors;

namespace Sytazo.DordaVan.Explorer
{
    /// <summary>
    /// 为资源管理中的文件列表增加拖放功能
    /// </summary>
    /// <remarks>
    /// 除了列表本身已有的拖放功能外，还提供了对笔的支持。
    /// 如果能确定不需要对笔的支持，亦可使用列表自身的拖放功能。
    /// </remarks>
    public class FileItemsDragDropBehavior : Behavior<ItemsControl>
    {
        /// <summary>
        /// Set by PrepareDrag and cleared by ResetState. Move events are ignored unless this is
        /// set.
        /// </summary>
        private bool _isDeviceDown;
        /// <summary>
        /// Stops a second DragStarted call until ResetState clears it.
        /// </summary>
        private bool _isDraging;
        /// <summary>
        /// Recorded in the ItemsControl's coordinates, the same space TryStartDrag compares
        /// against.
        /// </summary>
        private Point _dragStartPosition;
        /// <summary>
        /// Exists from DragStarted until Escape handling or DragFinished closes it and ResetState
        /// clears it.
        /// </summary>
        private FileItemDragDropWindow? _dragDropWindow;

        protected override void OnAttached()
        {
            base.OnAttached();
            // Preview (tunnelling) events run before the ListBoxItem handles the press, so
            // UpdateSelectedItems still sees the selection as it was before the click.
            AssociatedObject.PreviewMouseLeftButtonDown += AssociatedObject_PreviewMouseLeftButtonDown;
            AssociatedObject.PreviewMouseMove += AssociatedObject_PreviewMouseMove;
            AssociatedObject.PreviewMouseLeftButtonUp += AssociatedObject_PreviewMouseLeftButtonUp;
            AssociatedObject.MouseDoubleClick += AssociatedObjectOnMouseDoubleClick;

            AssociatedObject.PreviewStylusDown += AssociatedObjectOnPreviewStylusDown;
            AssociatedObject.PreviewStylusMove += AssociatedObjectOnPreviewStylusMove;
            AssociatedObject.PreviewStylusUp += AssociatedObjectOnPreviewStylusUp;

            AssociatedObject.PreviewQueryContinueDrag += AssociatedObject_PreviewQueryContinueDrag;
            AssociatedObject.GiveFeedback += AssociatedObject_GiveFeedback;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewMouseLeftButtonDown -= AssociatedObject_PreviewMouseLeftButtonDown;
            AssociatedObject.PreviewMouseMove -= AssociatedObject_PreviewMouseMove;
            AssociatedObject.PreviewMouseLeftButtonUp -= AssociatedObject_PreviewMouseLeftButtonUp;
            AssociatedObject.MouseDoubleClick -= AssociatedObjectOnMouseDoubleClick;

            AssociatedObject.PreviewStylusDown -= AssociatedObjectOnPreviewStylusDown;
            AssociatedObject.PreviewStylusMove -= AssociatedObjectOnPreviewStylusMove;
            AssociatedObject.PreviewStylusUp -= AssociatedObjectOnPreviewStylusUp;

            AssociatedObject.PreviewQueryContinueDrag -= AssociatedObject_PreviewQueryContinueDrag;
            AssociatedObject.GiveFeedback -= AssociatedObject_GiveFeedback;
        }

        private void AssociatedObject_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var parent = (ItemsControl)sender;
            var mousePos = e.GetPosition(parent);
            if (!IsValidElement(parent, mousePos))
            {
                return;
            }

            var item = GetItemFromPoint(parent, mousePos);
            if (item == null)
            {
                return;
            }
            PrepareDrag(mousePos, item);

        }

        private void AssociatedObject_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Mouse events promoted from stylus input carry a StylusDevice. They are skipped here,
            // so the stylus handlers alone decide pen drags.
            if (!_isDeviceDown || e.LeftButton != MouseButtonState.Pressed || e.StylusDevice != null)
            {
                return;
            }
            
            var window = (ItemsControl)sender;
            var point = e.GetPosition(window);
            TryStartDrag(point);
        }

        private void AssociatedObject_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DragFinished();
        }

        private void AssociatedObjectOnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Clearing the pending press keeps a double-click from turning into a drag on the next
            // move.
            ResetState();
        }

        private void AssociatedObjectOnPreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            var parent = (ItemsControl)sender;
            var mousePos = e.GetPosition(parent);
            if (!IsValidElement(parent, mousePos))
            {
                return;
            }

            var item = GetItemFromPoint(parent, mousePos);
            if (item == null)
            {
                return;
            }
            PrepareDrag(mousePos, item);
        }

        private void AssociatedObjectOnPreviewStylusMove(object sender, StylusEventArgs e)
        {
            if (!_isDeviceDown)
            {
                return;
            }

            var window = (ItemsControl)sender;
            var point = e.GetPosition(window);
            // Passing true sends the move through StylusDragStarted, which applies the direction
            // check before starting.
            TryStartDrag(point, true);
        }

        private void AssociatedObjectOnPreviewStylusUp(object sender, StylusEventArgs e)
        {
            DragFinished();
        }

        /// <summary>
        /// This is raised repeatedly while DoDragDrop runs, so it also serves to move the window
        /// with the cursor.
        /// </summary>
        private void AssociatedObject_PreviewQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            if (e.EscapePressed)
            {
                // On Escape the drag is cancelled and the window is closed directly, without its
                // Dispose animation. DragFinished, which runs after DoDragDrop returns, then finds
                // no window.
                e.Action = DragAction.Cancel;
                e.Handled = true;
                _dragDropWindow?.Close();
                ResetState();
                return;
            }

            UpdateWindowLocation();
        }
        
        private void AssociatedObject_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // This turns off the default drag-effect cursors and sets no cursor of its own, so the
            // floating window is the visible cue for the drag.
            e.UseDefaultCursors = false;
            e.Handled = true;
        }

        private void TryStartDrag(Point position, bool isStylusDrag = false)
        {
            // A drag starts only once either axis passes its system threshold. With both
            // thresholds at 4, a move of (3, 2) is still treated as a click, while (5, 0) goes on.
            if (Math.Abs(position.X - _dragStartPosition.X) <= SystemParameters.MinimumHorizontalDragDistance
                && Math.Abs(position.Y - _dragStartPosition.Y) <= SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            if (_isDraging)
            {
                return;
            }

            if (!isStylusDrag)
            {
                DragStarted();
            }
            else
            {
                StylusDragStarted(position);
            }
        }

        private void StylusDragStarted(Point position)
        {
            var scrollViewer =
                VisualTreeHelperEx.FindDescendantByType<ScrollViewer>(AssociatedObject);
            if (scrollViewer is null)
            {
                return;
            }

            var offsetVector = position - _dragStartPosition;
            // Drags start when no vertical scrollbar is shown, or when |dy/dx| is below
            // TouchOffsetRatio. An offset of (10, 12) gives 1.2 and drags; (4, 12) gives 3 and is
            // left for panning. With dx = 0 the ratio is infinite, so no drag starts. If no drag
            // starts, _isDraging stays false and later moves check again.
            if (scrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Collapsed
                || Math.Abs(offsetVector.Y / offsetVector.X) < TouchOffsetRatio)
            {
                var panningMode = scrollViewer.PanningMode;
                try
                {
                    // DragStarted blocks inside DoDragDrop, so panning stays off for the whole
                    // drag and is restored only when it returns.
                    scrollViewer.PanningMode = PanningMode.None;
                    DragStarted();
                }
                finally
                {
                    scrollViewer.PanningMode = panningMode;
                }
            }
        }

        private void DragStarted()
        {
            _isDraging = true;
            if (AssociatedObject is not ListBox parent)
            {
                return;
            }

            // The array comes from the snapshot taken on press, not from the live selection.
            var items = _selectedItems.ToArray();
            _dragDropWindow = new FileItemDragDropWindow(items, BackgroundBrush, TextBackgroundBrush);
            if (_dragDropWindow == null)
            {
                return;
            }

            // The window is placed before Show so it first appears at the cursor.
            UpdateWindowLocation();
            _dragDropWindow.Show();
            // The press may have cut a multi-selection down to the clicked item, so the captured
            // items are selected again before GetDragData reads SelectedItems.
            ResetSelectedItems();
            var data = GetDragData();
            // This blocks until the drop or cancel. DragFinished then closes the window and clears
            // the state.
            DragDrop.DoDragDrop(parent, data, DragDropEffects.All);
            DragFinished();
        }

        private void DragFinished()
        {
            // The window is closed directly, so no closing animation runs. The check skips this
            // while the window's own Dispose is running.
            if (_dragDropWindow != null && !_dragDropWindow.IsDisposing)
            {
                _dragDropWindow.Close();
            }

            ResetState();
        }

        private void ResetState()
        {
            _isDraging = false;
            _isDeviceDown = false;
            _dragDropWindow = null;
        }

        private DataObject GetDragData()
        {
            var data = new DataObject();
            if (AssociatedObject is not ListBox parent)
            {
                return data;
            }

            // This reads the ListBox's current SelectedItems, which ResetSelectedItems has just
            // restored. With no file items selected, the returned DataObject holds no data.
            var selectedPaths = parent.SelectedItems.OfType<FileItem>().Select(x => x.Path).ToArray();
            if (selectedPaths.Length != 0)
            {
                data.SetData(DataFormats.FileDrop, selectedPaths);
            }

            return data;
        }

        private static object? GetItemFromPoint(ItemsControl parent, Point p)
        {
            // Walks up the visual tree from the hit element until it reaches a generated item
            // container. ItemFromContainer returns UnsetValue for any element that is not a
            // container.
            for (var element = parent.InputHitTest(p) as UIElement; element != null;
                 element = VisualTreeHelper.GetParent(element) as UIElement)
            {
                if (Equals(element, parent))
                {
                    // Reaching the ItemsControl itself means the hit was not inside any item, such
                    // as in empty space or on the scrollbar.
                    return null;
                }

                var itemContainer = parent.ItemContainerGenerator.ItemFromContainer(element);
                if (itemContainer != DependencyProperty.UnsetValue)
                {
                    return itemContainer;
                }
            }

            return null;
        }

        private bool IsValidElement(UIElement parent, Point p)
        {
            var element = parent.InputHitTest(p);
            // 拖动时原模版会出现动画，只支持图片和文字触发
            return element is Image || element is TextBlock;
        }

        private void PrepareDrag(Point p, object data)
        {
            _isDeviceDown = true;
            _dragStartPosition = p;
            UpdateSelectedItems(data);
        }

        private void UpdateSelectedItems(object? clickItem)
        {
            var previsousSelectedItems = ((ListBox)AssociatedObject).SelectedItems!.OfType<FileItem>().ToList();
            var item = clickItem as FileItem;
            _selectedItems.Clear();
            // If the pressed item was already selected, the whole earlier selection is dragged.
            // Otherwise only the pressed item is. With A and B selected, a press on B drags A and
            // B, and a press on C drags only C.
            if (previsousSelectedItems.Contains(item))
            {
                _selectedItems.AddRange(previsousSelectedItems);
            }
            else
            {
                _selectedItems.Add(item!);
            }
        }

        private void ResetSelectedItems()
        {
            foreach (var selectedItem in _selectedItems)
            {
                // ContainerFromItem returns null for items with no generated container, such as
                // virtualized items off screen, and those are skipped.
                var item = ((ListBox)AssociatedObject).ItemContainerGenerator.ContainerFromItem(selectedItem);
                if (item != null)
                {
                    Selector.SetIsSelected(item, true);
                }
            }
        }

        private void UpdateWindowLocation()
        {
            if (_dragDropWindow == null)
            {
                return;
            }

            var point = new Point();
            // GetCursorPos returns physical pixels, so each value is divided by the DPI scale to
            // get WPF units. The window is centred horizontally on the cursor and placed 10 units
            // above centre vertically. A cursor at (300, 200) with scale 1.5 and a 126-unit window
            // gives Left 137 and Top about 60.3. If the call fails, the window goes to (0, 0).
            if (Win32.GetCursorPos(out var winP))
            {
                var dpi = VisualTreeHelper.GetDpi(AssociatedObject);
                point.X = winP.X / dpi.DpiScaleX - _dragDropWindow.Width / 2;
                point.Y = winP.Y / dpi.DpiScaleY - _dragDropWindow.Height / 2 - 10;
            }

            _dragDropWindow.Left = point.X;
            _dragDropWindow.Top = point.Y;
        }

        /// <summary>
        /// Filled on each press by UpdateSelectedItems and read by DragStarted and
        /// ResetSelectedItems.
        /// </summary>
        private readonly List<FileItem> _selectedItems = new List<FileItem>();

        /// <summary>
        /// 边缘移动时的响应倍率，如移动过程中Y轴偏移量和X轴偏移量的比值小于该值会被触发
        /// </summary>
        public float TouchOffsetRatio { get; set; } = 1.5f;

        /// <summary>
        /// 拖拽视图的背景色
        /// </summary>
        public Brush BackgroundBrush { get; set; } = BrushCreator.GetOrCreate("#5065AD57");

        /// <summary>
        /// 数量上标文字的背景色
        /// </summary>
        public Brush TextBackgroundBrush { get; set; } = BrushCreator.GetOrCreate("#FF65AD57");
    }

}
