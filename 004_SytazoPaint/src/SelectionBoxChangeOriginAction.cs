/*
 * Behavior for the handle that shows and moves a selected element's rotation origin. On load it
 * places the handle at the element's origin, in the selection operator's coordinates, and moves it
 * again whenever the operator's size changes. A drag moves the handle, snapped to special points.
 * When the drag completes, the point is converted back to the element's bounds-relative logical
 * origin, assigned to the element, and pushed onto the board's undo stack as a
 * ChangeOriginOperation. Only the first selected element is used, and when several are selected
 * the handle is collapsed. The drag handlers rely on OnLoaded having set _operator.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Documents;
using Sytazo.Paint.DeltaHelper;
using Sytazo.Windows;
using Sytazo.Windows.Input;

namespace Sytazo.Paint
{
    /// <summary>
    /// 修改图元原点图标的行为
    /// </summary>
    internal class SelectionBoxChangeOriginAction : SelectionBoxAction
    {
        public SelectionBoxChangeOriginAction()
        {
            DragStarted += OnDragStarted;
            DragDelta += OnDragDelta;
            DragCompleted += OnDragCompleted;
        }

        private FrameworkElement _originCorner;
        private Point _oldValue;
        /// <summary>
        /// The selection operator as a FrameworkElement, set in OnLoaded. It is the coordinate
        /// space for the handle's RenderTransform.
        /// </summary>
        private FrameworkElement _operator;

        protected override void OnAttached()
        {
            base.OnAttached();
            _originCorner = (FrameworkElement)AssociatedObject;
            _originCorner.Loaded += OnLoaded;
            _originCorner.Cursor = CursorCreator.Create(CursorStyle.Origin);
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // With nothing selected, the handle keeps its current visibility and _operator stays
            // unset.
            if (SelectedElements.Count == 0)
            { 
                    return; 
            }

            if (!SelectedElements.First().ShowRotateOrigin)
            {
                // 图元本身有需求说不显示
                _originCorner.Visibility = Visibility.Collapsed; 
                return;
            }

            _operator = GetOperator();

            // 设置图标位置
            SetOriginLocation();

            // 窗口大小改变，图标的位置也应相应改变
            _operator.SizeChanged -= OnSizeChanged;
            // Removing the handler before adding it keeps a single subscription when Loaded fires
            // more than once, as it can when the element is added to the tree again.
            _operator.SizeChanged += OnSizeChanged;
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetOriginLocation();
        }

        private void SetOriginLocation()
        {
            // 1.多选不显示
            if (SelectedElements.Count > 1) 
            { 
                _originCorner.Visibility = Visibility.Collapsed; 
                return;
            }

            // 2.元素旋转中心
            Element element = SelectedElements.First();

            if (! element.ShowRotateOrigin)
            {
                // 图元本身有需求说不显示
                return;
            }


            if (_originCorner.Visibility != Visibility.Visible)
            {
                _originCorner.Visibility = Visibility.Visible;
            }

            // The visual origin comes back as a fraction of the bounds. For example, (0.5, 0.5) on
            // a 200×100 element gives (100, 50) in element coordinates.
            Point temp = ElementExtensions.GetVisualOriginPoint(element.Bounds, element.Rotation, element.LogicalOriginPoint);
            double x = temp.X * element.Bounds.Width;
            double y = temp.Y * element.Bounds.Height;

            // 3.算出选择框的旋转中心
            Point pt = element.TranslatePoint(new Point(x, y), _operator);

            // 4.设置图标位置
            SetOriginCornerLocation(pt);
        }

        private void SetOriginCornerLocation(Point pt)
        {
            _originCorner.RenderTransform = new TranslateTransform(pt.X, pt.Y);
        }

        private FrameworkElement GetOperator()
        {
            var fe = SelectionOperator as FrameworkElement;
            if (fe == null)
            {
                throw new InvalidOperationException("实现的ISelectionOperator必须继承自FrameWorkElement");
            }
            return fe;
        }

        private void OnDragStarted(object sender, DeviceInputDragEventArgs e)
        { 
             // Recorded so the undo operation can restore the origin that was in effect before the
             // drag.
             _oldValue = SelectedElements.First().LogicalOriginPoint;
        }

        private void OnDragDelta(object sender, DeviceInputDragEventArgs e)
        {
            // e.Position is taken in CurrentSlide coordinates. During the drag only the handle
            // moves; the element's origin is left unchanged until the drag completes.
            Point pt = CurrentSlide.TranslatePoint(e.Position, _operator);
            pt = GetCorrectPoint(pt);
            SetOriginCornerLocation(pt);
        }

        private void OnDragCompleted(object sender, DeviceInputDragEventArgs e)
        { 
            Point pt = CurrentSlide.TranslatePoint(e.Position, _operator);

            pt = GetCorrectPoint(pt);
            SetOriginCornerLocation(pt);


            var element = SelectedElements.First();
            Point origin = _operator.TranslatePoint(pt, element);

            // Converts to fractions of the bounds. For example, (50, 25) in a 200×100 element
            // gives (0.25, 0.25). A zero width or height gives an infinite or NaN coordinate.
            var newValue = new Point(origin.X / element.Bounds.Width,
                                     origin.Y / element.Bounds.Height);

            // Converts using the element's bounds and rotation before storing, so the value has
            // the same form as the one OnDragStarted recorded.
            newValue = ElementExtensions.GetLogicalOriginPoint(element.Bounds, element.Rotation, newValue);
            element.LogicalOriginPoint = newValue;


            // 放入撤销栈
            InsertOperation(element, _oldValue, newValue);


        }

        /// <summary>
        /// 放入撤销栈
        /// </summary>
        private void InsertOperation(Element element, Point oldValue, Point newValue)
        {
            var op = new ChangeOriginOperation(element, oldValue, newValue);
            Board.GetUndoRedoProvider(element).Insert(op);
        }

        /// <summary>
        /// 确保拖点后，主旋转中心出现在特殊位置（与DV逻辑相同）
        /// </summary>
        private Point GetCorrectPoint(Point point)
        { 
            Element element = SelectedElements.First();

            // 先尝试自定义点
            var sensitive = element as IRotateOriginSensitive;

            // An element implementing IRotateOriginSensitive can supply its own snap point in
            // element coordinates. When it declines, the default snapping applies.
            if (sensitive != null)
            {
                Point center = _operator.TranslatePoint(point, element);
                var tup = sensitive.TryGetSensitivePoint(center);
                if (tup.Item1)
                {
                    return element.TranslatePoint(tup.Item2, _operator);
                }
             }

            return GetCorrectPointOfDefault(point);
        }

        /// <summary>
        /// 默认的校正逻辑
        /// </summary>
        private Point GetCorrectPointOfDefault(Point point)
        {

            // Each axis snaps to 0, half the operator's bound or the full bound when within 5
            // units, tested in that order. For example, with width 200, X = 97 gives 100 and X =
            // -3 gives 0.
            double X = point.X;
            double Y = point.Y;
            //X
            if (Math.Abs(X) < 5)
            {
                X = 0;
            }
            else if (Math.Abs(X - (SelectionOperator.Bounds.Width / 2)) < 5)
            {
                X = SelectionOperator.Bounds.Width / 2;
            }
            else if (Math.Abs(X - SelectionOperator.Bounds.Width) < 5)
            {
                X = SelectionOperator.Bounds.Width;
            }
            //Y
            if (Math.Abs(Y) < 5)
            {
                Y = 0;
            }
            else if (Math.Abs(Y - (SelectionOperator.Bounds.Height / 2)) < 5)
            {
                Y = SelectionOperator.Bounds.Height / 2;
            }
            else if (Math.Abs(Y - SelectionOperator.Bounds.Height) < 5)
            {
                Y = SelectionOperator.Bounds.Height;
            }


            return new Point(X, Y);
        }
    }
}
