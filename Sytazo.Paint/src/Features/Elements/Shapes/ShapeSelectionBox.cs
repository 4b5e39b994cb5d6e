/*
 * Shows draggable handles over the selected shape's control points and turns a drag on a handle
 * into a shape edit with an undo entry. On load it builds one corner per control point, places
 * each corner at its point scaled by the board content scale, and tags it with the point's key.
 * Scale changes, layout passes, drag moves and finished transforms move the corners through
 * UpdateCorner. A press captures the mouse and records the start point, moves draw a preview, and
 * release refreshes the shape's bounds and inserts an EditNodeOperation. The handles are hidden
 * while more than one element is selected on the slide.
 */
using Sytazo.Paint.Features.SelectionBoxs;
using Sytazo.Paint.Framework;
using Sytazo.Windows;
using Sytazo.Windows.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    /// <summary>
    /// 形状框选拉伸
    /// </summary>
    public class ShapeSelectionBox : GeneralSelectionBox, ISelectionTransformStyle, ITransformSensitive
    {
        /// <summary>
        /// 新建的小椭圆在绘制
        /// </summary>
        private readonly List<SelectionBoxCorner> _corners = new List<SelectionBoxCorner>();

        /// <summary>
        /// Key of the control point being dragged, taken from the pressed corner's Tag. A value of
        /// -1 makes the move and up handlers do nothing.
        /// </summary>
        private int _currentIndex = -1;

        /// <summary>
        /// 是否在设置控制点
        /// </summary>
        private bool _isManualMove;

        /// <summary>
        /// The first selected element cast with 'as', so it is null when that element is not a
        /// ShapeElement.
        /// </summary>
        private ShapeElement ShapeElement => SelectedElements.First() as ShapeElement;

        /// <summary>
        /// 当前形状所在的幻灯片
        /// </summary>
        private Slide _slide;

        /// <summary>
        /// 当前设置控制点因为涉及undo，需要记录当前改变的顶点
        /// </summary>
        private Point _originPoint;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ShapeSelectionBox()
        {
            // Removing the handler before adding it keeps a repeated subscription from running
            // UpdateCorner twice.
            ContentScaleChanged -= ShapeSelectionBox_ContentScaleChanged;
            ContentScaleChanged += ShapeSelectionBox_ContentScaleChanged;

            Loaded += (s, e) =>
            {
                if (_slide == null)
                {
                    _slide = Slide.GetSlide(ShapeElement);
                }

                // Corners are created before AddCorner, because AddCorner only fills corners that
                // already exist and stops when it runs out of them.
                CreateCorners(ShapeElement.Shape.ControlPoints.Count);

                AddCorner();

                SetControlPointVisible();

                if (_slide != null)
                {
                    // Unsubscribing first stops a second Loaded from attaching the same handler
                    // twice.
                    _slide.SelectionChanged -= Slide_SelectionChanged;
                    _slide.SelectionChanged += Slide_SelectionChanged;
                }

                ShapeElement.TextFocus -= ShapeElementOnTextFocus;
                ShapeElement.TextFocus += ShapeElementOnTextFocus;
            };

            Unloaded += (s, e) =>
            {
                ClearCorner();
                ShapeElement.TextFocus -= ShapeElementOnTextFocus;
                if (_slide == null)
                {
                    return;
                }
                _slide.SelectionChanged -= Slide_SelectionChanged;
                _slide = null;

                // If the box unloads in the middle of a drag, the mouse capture is released and
                // the shape's opacity, lowered to 0.7 on press, is restored.
                if (!_isManualMove || Mouse.Captured == null)
                {
                    return;
                }
                Mouse.Capture(null);
                _isManualMove = false;
                ShapeElement.Opacity = 1;
            };
        }

        private void ShapeElementOnTextFocus(object sender, EventArgs e)
        {
            SetOriginCornerVisible(Visibility.Hidden);
        }

        protected override void OnSelectedElementChanged(object sender, EventArgs e)
        {
            base.OnSelectedElementChanged(sender, e);

            var slide = Slide.GetSlide(ShapeElement);
            if (slide == null)
            {
                return;
            }

            SetControlPointVisible();
            _slide = slide;
        }

        private void Slide_SelectionChanged(object sender, RoutedCollectionChangedEventArgs<Element> e)
        {
            SetControlPointVisible();
        }

        /// <summary>
        /// 设置控制点的显隐
        /// </summary>
        private void SetControlPointVisible()
        {
            if (_slide == null)
            {
                return;
            }

            // With two or more elements selected, the handles are hidden rather than removed, so
            // they reappear when the selection drops back to one.
            if (_slide.GetSelectedElements().Count > 1)
            {
                UpdateControlPointsVisibility(false);
            }
            else
            {
                UpdateControlPointsVisibility(true);
            }
        }

        private void ShapeSelectionBox_ContentScaleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateCorner();
        }

        public void TransformStarted(TransformRoutedEventArgs args)
        {
            // The whole box is made invisible during a move or resize and shown again in
            // TransformCompleted.
            Opacity = 0;
        }

        public void TransformDelta(TransformRoutedEventArgs args)
        {
        }

        public void TransformCompleted(TransformRoutedEventArgs args)
        {
            Opacity = 1;

            // When _slide is null, the lifted comparison null <= 1 is false, so the corners are
            // left where they are.
            if (_slide?.GetSelectedElements().Count <= 1)
            {
                UpdateCorner();
            }
        }

        /// <summary>
        /// 添加Corner
        /// </summary>
        private void AddCorner()
        {
            // Corners are paired with control points in enumeration order. Each Tag gets the
            // point's key, which OnDeviceDown later casts to int and uses as an index into
            // ShapeBase.ControlPoints.
            int index = 0;
            foreach (var customPoint in ShapeElement.Shape.ControlPoints)
            {
                var controlPoint = customPoint.Value;
                if (_corners.Count <= index)
                {
                    return;
                }
                var drawPoint = GetScalePoint(controlPoint);
                _corners[index].RenderTransform = new TranslateTransform(drawPoint.X, drawPoint.Y);
                _corners[index].Tag = customPoint.Key;
                Children.Add(_corners[index]);
                index++;
            }
        }

        /// <summary>
        /// 更新控制点的显隐
        /// </summary>
        private void UpdateControlPointsVisibility(bool visble)
        {
            if (_corners == null)
            {
                return;
            }

            foreach (var corner in _corners)
            {
                corner.Visibility = visble ? Visibility.Visible : Visibility.Hidden;
            }
        }

        /// <summary>
        /// Same placement as AddCorner but without adding children, so it can run repeatedly on
        /// corners already in the tree.
        /// </summary>
        private void UpdateCorner()
        {
            int index = 0;
            foreach (var customPoint in ShapeElement.Shape.ControlPoints)
            {
                var controlPoint = customPoint.Value;

                if (_corners.Count <= index)
                {
                    return;
                }
                var drawPoint = GetScalePoint(controlPoint);
                _corners[index].RenderTransform = new TranslateTransform(drawPoint.X, drawPoint.Y);
                _corners[index].Tag = customPoint.Key;
                index++;
            }
        }

        /// <summary>
        /// Point is a value type, so scaling the parameter leaves the caller's point unchanged. For
        /// example, (10, 20) at scale 1.5 becomes (15, 30).
        /// </summary>
        private Point GetScalePoint(Point pt)
        {
            var scale = (double)GetValue(BoardContentScaleProperty);
            pt.X = pt.X * scale;
            pt.Y = pt.Y * scale;
            return pt;
        }

        /// <summary>
        /// 清除corners
        /// </summary>
        private void ClearCorner()
        {
            // Each corner is detached from Children before the list is emptied; clearing only the
            // list would leave the old handles drawn.
            for (var i = 0; i < _corners.Count; i++)
            {
                Children.Remove(_corners[i]);
            }

            _corners.Clear();
        }

        /// <summary>
        /// 构建corner
        /// </summary>
        private void CreateCorners(int count)
        {
            // Clearing first means a repeated Loaded replaces the corners instead of piling up new
            // ones.
            ClearCorner();

            for (int i = 0; i < count; i++)
            {
                SelectionBoxCorner corner = GetCorner();
                _corners.Add(corner);
            }
        }

        /// <summary>
        /// 创建一个corner
        /// </summary>
        private SelectionBoxCorner GetCorner()
        {
            SelectionBoxCorner corner = CreateOneCorner();
            RegisterEvent(corner);
            return corner;
        }

        /// <summary>
        /// 创建corner
        /// </summary>
        private SelectionBoxCorner CreateOneCorner()
        {
            var adorner = new SelectionBoxCorner
            {
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Left
            };
            (adorner.Child as Ellipse).Fill = BrushCreator.GetOrCreate("#FFF6AB00");
            (adorner.Child as Ellipse).Stroke = BrushCreator.GetOrCreate("#FFAD7900");
            adorner.Cursor = CustomCursors.GetCursor(CursorStyle.DragNode);
            return adorner;
        }

        /// <summary>
        /// 注册corner事件
        /// </summary>
        private void RegisterEvent(SelectionBoxCorner corner)
        {
            // Positions are taken relative to this box, which is the same space the corners are
            // placed in by GetScalePoint.
            corner.MouseDown += (s, e) => OnDeviceDown(s, e.GetPosition(this));
            corner.StylusDown += (s, e) => OnDeviceDown(s, e.GetPosition(this));
            corner.MouseMove += (s, e) => OnDeviceMove(e.GetPosition(this));
            corner.StylusMove += (s, e) => OnDeviceMove(e.GetPosition(this));
            corner.MouseUp += (s, e) => OnDeviceUp(e.GetPosition(this));
            corner.StylusUp += (s, e) => OnDeviceUp(e.GetPosition(this));
        }

        private void OnDeviceDown(object sender, Point point)
        {
            if (!(sender is Border clickedElement))
            {
                return;
            }
            // Capturing the corner keeps move and up events coming to it after the pointer leaves
            // the small handle.
            Mouse.Capture(clickedElement);

            _currentIndex = (int)clickedElement.Tag;

            _isManualMove = true;

            ShapeElement.Opacity = 0.7;

            _corners.ForEach(c => c.Opacity = 0.3);
            // The point before the drag is kept so the undo entry can restore it.
            _originPoint = ShapeElement.ShapeBase.ControlPoints[_currentIndex];

            // The effect is removed for the drag and set again in OnDeviceUp.
            ShapeElement.ElementEffect?.RemoveEffect();
        }

        private void OnDeviceMove(Point point)
        {
            if (!_isManualMove || _currentIndex == -1)
            {
                return;
            }
            // Only a preview is drawn while moving. Corners are repositioned after each step so
            // they follow the preview.
            ShapeElement.DrawPreviewShape(_currentIndex, point);
            UpdateCorner();
        }

        private void OnDeviceUp(Point point)
        {
            if (!_isManualMove || _currentIndex == -1)
            {
                return;
            }
            Mouse.Capture(null);
            _isManualMove = false;
            ShowCorners(true);
            ShapeElement.Opacity = 1;

            ShapeElement.ElementEffect?.SetEffect();

            // The bounds are read before RefreshBoundsWhenCotrolPointSetted runs, so they describe
            // the geometry as it was at release.
            var endInbox = ShapeElement.ShapeBase.GetBaseGeometry().Bounds;

            ShapeElement.RefreshBoundsWhenCotrolPointSetted();

            // For Fan and Moon shapes, the stored start point is made relative to those bounds'
            // top-left corner. For example, an origin of (50, 40) with bounds at left 10, top 5
            // becomes (40, 35).
            if (ShapeElement.ShapeType == ShapeType.Fan || ShapeElement.ShapeType == ShapeType.Moon)
            {
                _originPoint = new Point(_originPoint.X - endInbox.Left, _originPoint.Y - endInbox.Top);
            }

            // The entry holds the point's key, its start point and the release position.
            InsertUndoRedo(ShapeElement, _currentIndex, _originPoint, point);
        }

        private void ShowCorners(bool isShow)
        {
            if (isShow)
            {
                _corners.ForEach(c => c.Opacity = 1);
            }
            else
            {
                _corners.ForEach(c => c.Opacity = 0);
            }
        }

        private void InsertUndoRedo(ShapeElement element, int index, Point prePoint, Point curPoint)
        {
            var operation = new EditNodeOperation(element, index, prePoint, curPoint);
            // If there is no slide or no Board ancestor, no undo entry is recorded.
            _slide?.VisualAncestor<Board>()?.UndoRedoProvider.Insert(operation);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // Corners are repositioned on each arrange pass, but only when at most one element is
            // selected.
            if (_slide != null && _slide.GetSelectedElements().Count <= 1)
            {
                UpdateCorner();
            }

            return base.ArrangeOverride(arrangeBounds);
        }
    }
}
