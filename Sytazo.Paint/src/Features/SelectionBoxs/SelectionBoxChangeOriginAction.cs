/*
 * Lets the user drag the rotation-origin handle of a single selected element, and keeps that
 * handle placed over the element's origin. On Loaded the handle resolves the selection operator as
 * a FrameworkElement and positions itself. It then repositions on every operator size change until
 * Unloaded. Points move between slide, operator and element coordinates, and the element's origin
 * is stored as a normalized LogicalOriginPoint. A drag only moves the handle; on completion the
 * snapped point is written back to the element, cached line data is refreshed and an undoable
 * ChangeOriginOperation is recorded.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Paint.Features.Elements.Shapes;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    class SelectionBoxChangeOriginAction : SelectionBoxAction
    {
        /// <summary>
        /// The handle itself, taken from AssociatedObject when the action is attached.
        /// </summary>
        private FrameworkElement m_frameworkElement;
        /// <summary>
        /// The selection operator as a FrameworkElement; it is null until OnLoaded sets it, and it
        /// serves as the reference space for the TranslatePoint calls below.
        /// </summary>
        private FrameworkElement m_selectionOperator;
        /// <summary>
        /// The element's LogicalOriginPoint captured at drag start, used as the old value in the
        /// undo record.
        /// </summary>
        private Point m_originPoint;
        private Size m_currentBoundsSize;

        /// <summary>
        /// First() throws when nothing is selected; OnLoaded checks the count, while the drag
        /// handlers rely on a selection existing.
        /// </summary>
        private Element _selectedElement => SelectedElements.First();

        public SelectionBoxChangeOriginAction()
        {
            DragStarted += OnDragStarted;
            DragDelta += OnDragDelta;
            DragCompleted += OnDragCompleted;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            m_frameworkElement = (FrameworkElement) AssociatedObject;
            m_frameworkElement.Loaded += OnLoaded;
            m_frameworkElement.Unloaded += OnUnloaded;
            m_frameworkElement.Cursor = CustomCursors.GetCursor(CursorStyle.Origin);
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (SelectedElements.Count == 0)
            {
                return;
            }

            // A hidden rotation center collapses the handle and skips the size-change
            // subscription.
            if (!_selectedElement.RotationCenter.IsVisible)
            {
                m_frameworkElement.Visibility = Visibility.Collapsed;
                return;
            }

            m_currentBoundsSize = SelectionOperator.Bounds.Size;
            // Line data is refreshed before positioning, because SetOriginLocation reads
            // IsCurrentOriginPointOnLine, OriginPointAtSlideCoordinate and
            // LineOriginPointScaleOfLength.
            HandleLineSensitive(_selectedElement);
            // Must be resolved before SetOriginLocation, which translates points into this
            // element's space.
            m_selectionOperator = GetOperator();
            SetOriginLocation();
            // Removing before adding keeps a single subscription when Loaded fires more than once.
            m_selectionOperator.SizeChanged -= OnSizeChanged;
            m_selectionOperator.SizeChanged += OnSizeChanged;
        }

        private bool IsSizeChanged(Size currentSize, Size previousSize)
        {
            return Math.Abs(currentSize.Width - previousSize.Width) > 0.001 ||
                   Math.Abs(currentSize.Height - previousSize.Height) > 0.001;
        }

        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (m_selectionOperator != null)
            {
                m_selectionOperator.SizeChanged -= OnSizeChanged;
            }
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetOriginLocation();
        }

        private void SetOriginLocation()
        {
            // Only a single selected element shows an origin handle; a multi-selection hides it.
            if (SelectedElements.Count > 1)
            {
                m_frameworkElement.Visibility = Visibility.Collapsed;
                return;
            }

            // Returns without touching Visibility; in this case OnLoaded has already collapsed the
            // handle.
            if (!_selectedElement.RotationCenter.IsVisible)
            {
                return;
            }

            if (m_frameworkElement.Visibility != Visibility.Visible)
            {
                m_frameworkElement.Visibility = Visibility.Visible;
            }

            // _selectedElement 为线图
            if (_selectedElement is ILineSensitive lineSensitive && lineSensitive.IsLine() is true)
            {
                // When the origin lies off the line, the stored slide position is used, so the
                // origin keeps its place on the slide instead of following the line.
                if (!lineSensitive.IsCurrentOriginPointOnLine)
                {
                    KeepElementOriginMotionlessToSlide(_selectedElement, lineSensitive.OriginPointAtSlideCoordinate);
                    return;
                }

                // On the line, the origin is rebuilt from its stored fraction of the line length
                // and then normalized by the element size; for example, a point (50, 20) in a 100
                // by 40 element gives a logical origin of (0.5, 0.5).
                var visualOriginPoint = lineSensitive.GetOriginPoint(lineSensitive.LineOriginPointScaleOfLength);
                SetOriginCornerLocation(visualOriginPoint);

                var logicalOriginPoint =
                    new Point(visualOriginPoint.X / _selectedElement.Width,
                        visualOriginPoint.Y / _selectedElement.Height);
                _selectedElement.LogicalOriginPoint = logicalOriginPoint;
                return;
            }

            // GetVisualOriginPoint turns the logical origin into a fraction of the bounds, taking
            // rotation into account. Scaling by the bounds size gives an element-space point, for
            // example (0.5, 0.5) on 200 by 100 bounds becomes (100, 50), which is then translated
            // into operator space.
            var pt = Sytazo.Paint.Framework.ElementExtensions.GetVisualOriginPoint(_selectedElement.Bounds, _selectedElement.Rotation,
                _selectedElement.LogicalOriginPoint);
            var xInBounds = pt.X * _selectedElement.Bounds.Width;
            var yInBounds = pt.Y * _selectedElement.Bounds.Height;
            var ptBounds = _selectedElement.TranslatePoint(new Point(xInBounds, yInBounds), m_selectionOperator);
            SetOriginCornerLocation(ptBounds);
        }

        /// <summary>
        /// 使线图在切换画布时，端点与原点始终重叠
        /// </summary>
        /// <param name="element"></param>
        /// <param name="originPointAtSlideCoordinate"></param>
        private void KeepElementOriginMotionlessToSlide(Element element, Point originPointAtSlideCoordinate)
        {
            // Converts the slide point to a snapped operator point and moves the handle there. It
            // then writes the matching logical origin back to the element so the two agree.
            var point = GetAndSetOperatorOriginPoint(originPointAtSlideCoordinate);
            SetElementLogicalByOperatorPoint(element, point);
        }

        private void SetOriginCornerLocation(Point pt)
        {
            // The handle is placed by replacing its RenderTransform, so its layout slot is
            // unaffected.
            m_frameworkElement.RenderTransform = new TranslateTransform(pt.X, pt.Y);
        }

        private FrameworkElement GetOperator()
        {
            var frameworkElement = SelectionOperator as FrameworkElement;
            if (frameworkElement == null)
            {
                throw new InvalidOperationException("实现的ISelectionOperator必须继承自FrameWorkElement");
            }

            return frameworkElement;
        }

        private void OnDragStarted(object sender, DeviceInputDragEventArgs e)
        {
            m_originPoint = _selectedElement.LogicalOriginPoint;
        }

        private void OnDragDelta(object sender, DeviceInputDragEventArgs e)
        {
            // During the drag only the handle moves; the element's origin changes once, in
            // OnDragCompleted.
            GetAndSetOperatorOriginPoint(e.Position);
        }

        private void OnDragCompleted(object sender, DeviceInputDragEventArgs e)
        {
            // The final position goes through the same snapping as each drag step before it is
            // applied to the element.
            var point = GetAndSetOperatorOriginPoint(e.Position);

            // 调节原点的渲染逻辑
            SetElementLogicalByOperatorPoint(_selectedElement, point);
            // 调节线图的逻辑
            HandleLineSensitive(_selectedElement);

            // 插入記錄操作
            InsertOperation(_selectedElement, m_originPoint, _selectedElement.LogicalOriginPoint);
        }

        private void HandleLineSensitive(Element element)
        {
            if (element is ILineSensitive lineSensitive && lineSensitive.IsLine() is true)
            {
                // Stores the origin in slide coordinates and whether it lies on the line. When it
                // does, its position is stored as a fraction of the line length; off the line the
                // fraction is 0.
                lineSensitive.OriginPointAtSlideCoordinate = GetOriginPointAtSlideCoordinate(element);
                lineSensitive.IsCurrentOriginPointOnLine = lineSensitive.IsOriginPointOnLine();
                lineSensitive.LineOriginPointScaleOfLength = lineSensitive.IsCurrentOriginPointOnLine
                    ? lineSensitive.GetOriginScale()
                    : 0;
            }
        }

        private Point GetOriginPointAtSlideCoordinate(Element element)
        {
            var originPoint = element.GetOriginPoint();
            return element.TranslatePoint(originPoint, CurrentSlide);
        }

        /// <summary>
        /// 由操作符的原点设置元素原点的逻辑位置
        /// </summary>
        /// <param name="element"></param>
        /// <param name="operatorPoint"></param>
        private void SetElementLogicalByOperatorPoint(Element element, Point operatorPoint)
        {
            // The operator-space point is moved into element space before it is normalized into a
            // logical origin.
            var point = m_selectionOperator.TranslatePoint(operatorPoint, element);
            element.LogicalOriginPoint = GetLogicalOriginPoint(point, element);
        }

        /// <summary>
        /// 設置原點的座標，并返回newValue
        /// </summary>
        /// <param name="originPointAtSlideCoordinate"></param>
        /// <returns></returns>
        private Point GetAndSetOperatorOriginPoint(Point originPointAtSlideCoordinate)
        {
            // The incoming point is in slide coordinates; it is moved into operator space and
            // snapped before the handle is placed.
            var positionInAdorner = CurrentSlide.TranslatePoint(originPointAtSlideCoordinate, m_selectionOperator);
            positionInAdorner = GetCorrectPoint(positionInAdorner);
            SetOriginCornerLocation(positionInAdorner);
            return positionInAdorner;
        }

        private Point GetLogicalOriginPoint(Point elementOrigin, Element element)
        {
            // Divides by the bounds size to get a fraction, then converts it through
            // ElementExtensions.GetLogicalOriginPoint with the element's rotation; zero-width or
            // zero-height bounds give infinite or NaN components.
            var pt = new Point(elementOrigin.X / element.Bounds.Width, elementOrigin.Y / element.Bounds.Height);
            pt = Sytazo.Paint.Framework.ElementExtensions.GetLogicalOriginPoint(element.Bounds, element.Rotation, pt);
            return pt;
        }

        private void InsertOperation(Element element, Point oldValue, Point newValue)
        {
            var operation = new ChangeOriginOperation(element, oldValue, newValue);
            // The undo provider is looked up from the element itself.
            Board.GetUndoRedoProvider(element).Insert(operation);
        }

        private Point GetCorrectPoint(Point point)
        {
            if (_selectedElement is IRotateOriginSensitive rotateOriginSensitive)
            {
                // An element implementing IRotateOriginSensitive may offer its own snap point in
                // element coordinates. When Item1 is true, that point, translated back to operator
                // space, replaces the default snapping.
                var relativePoint = m_selectionOperator.TranslatePoint(point, _selectedElement);
                var info = rotateOriginSensitive.TryGetSensitivePoint(relativePoint);
                if (info.Item1)
                {
                    return _selectedElement.TranslatePoint(info.Item2, m_selectionOperator);
                }
            }

            return GetCorrectPointOfDefault(point);
        }

        private Point GetCorrectPointOfDefault(Point point)
        {
            var x = point.X;
            var y = point.Y;

            // Each axis snaps on its own within 5 units: edges are checked first, and only when
            // that side is longer than 10, then the center. With width 200, x = 197 snaps to 200
            // and x = 103 to 100; with width 8, x = 2 skips the edge checks and snaps to the
            // center 4.
            if (Math.Abs(x) < 5 && SelectionOperator.Bounds.Width > 10)
            {
                x = 0;
            }
            else if (Math.Abs(x - SelectionOperator.Bounds.Width) < 5 && SelectionOperator.Bounds.Width > 10)
            {
                x = SelectionOperator.Bounds.Width;
            }
            else if (Math.Abs(x - SelectionOperator.Bounds.Width / 2) < 5)
            {
                x = SelectionOperator.Bounds.Width / 2;
            }

            if (Math.Abs(y) < 5 && SelectionOperator.Bounds.Height > 10)
            {
                y = 0;
            }
            else if (Math.Abs(y - SelectionOperator.Bounds.Height) < 5 && SelectionOperator.Bounds.Height > 10)
            {
                y = SelectionOperator.Bounds.Height;
            }
            else if (Math.Abs(y - SelectionOperator.Bounds.Height / 2) < 5)
            {
                y = SelectionOperator.Bounds.Height / 2;
            }

            return new Point(x, y);
        }
    }
}
