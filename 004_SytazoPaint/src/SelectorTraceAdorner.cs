/*
 * Draws selection feedback over an element in one of two forms. One is a dashed blue rectangle
 * with a faint fill spanning the corner points given to AddRectPoint. The other is a dotted trail
 * that AddTracePoint builds from one DrawingVisual per segment. Visual children are the border
 * first, then the trail segments in order. Once any segment exists, measure and arrange stop
 * laying out the border. Each instance carries an Id, taken from the constructor or a new GUID.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Sytazo.Paint
{
    /// <summary>
    /// 选择器的轨迹 Adorner
    /// </summary>
    public class SelectorTraceAdorner : Adorner
    {
        /// <summary>
        /// Spacing between trail dots; it equals the pen thickness used below.
        /// </summary>
        private const double DotSize = 5;
        private readonly System.Windows.Controls.UIElementCollection _children;
        private readonly VisualCollection _renders;
        private readonly Rectangle _border;
        private Point _leftTopPoint;
        private Point _rightBottomPoint;

        public string Id { get; private set; }

        #region Private Fields

        private readonly System.Collections.Generic.List<Point> _tracePoints = new System.Collections.Generic.List<Point>();
        
        /// <summary>
        /// Phase of the dash pattern, in pen-thickness units, carried from one segment to the next
        /// so dots keep their spacing across joins.
        /// </summary>
        private double _dashStyleOffset = -0.5;

        #endregion

        #region 构造方法

        private SelectorTraceAdorner(UIElement adornedElement) : base(adornedElement)
        {
            _border = new Rectangle {
                SnapsToDevicePixels = true,
                Stroke = new SolidColorBrush(Color.FromRgb(0, 133, 205)),
                StrokeThickness = 1.2,
                Fill = new SolidColorBrush(Color.FromRgb(0, 133, 205))
                {
                    Opacity = 0.2
                },
                StrokeDashArray = new DoubleCollection(new []
                {
                    4d,
                    2d
                })
            };
            _children = new System.Windows.Controls.UIElementCollection(this, this){ _border };
            RenderOptions.SetEdgeMode(_border, EdgeMode.Aliased);

            _renders = new VisualCollection(this);
        }

        /// <summary>
        /// 创建选择器轨迹的 Adorner
        /// </summary>
        /// <param name="adornedElement">依附的元素</param>
        /// <param name="id">轨迹的 ID</param>
        public SelectorTraceAdorner(UIElement adornedElement, string id) : this(adornedElement)
        {
            if (string.IsNullOrWhiteSpace(id))
            {
                Id = Guid.NewGuid().ToString();
            }
            else
            {
                Id = id;
            }
        }

        #endregion

        public void AddTracePoint(Point point)
        {
            // The first point only seeds the trail. Nothing is drawn until a point at least 4
            // units from the last stored one arrives, and closer points are dropped without being
            // stored.
            if (!_tracePoints.Any())
            {
                _tracePoints.Add(point);
                return;
            }
            var lastPoint = _tracePoints.Last();
            double length = (point - lastPoint).Length;
            if (length < 4d)
            {
                return;
            }
            _tracePoints.Add(point);
            var visual = new DrawingVisual();
            using (var renderOpen = visual.RenderOpen())
            {
                // A zero-length dash with round caps draws a dot 5 wide, and the gap of 1 is
                // measured in pen thicknesses, so dots repeat every 5 units, matching DotSize.
                var pen = new Pen
                {
                    Brush = new SolidColorBrush(Color.FromRgb(0, 133, 205)),
                    DashStyle = new DashStyle(new[] {0d, 1}, _dashStyleOffset),
                    Thickness = 5,
                    DashCap = PenLineCap.Round
                };
                pen.Freeze();
                var vector = point - lastPoint;
                vector = vector / vector.Length * (vector.Length + 1.25);
                point = lastPoint + vector;
                renderOpen.DrawLine(pen, lastPoint, point);
                // Advances the phase by the remainder after whole dot periods; for example, a
                // length of 7 adds 7 % 5 / 5 = 0.4.
                _dashStyleOffset += length % DotSize / DotSize;
            }
            _renders.Add(visual);

        }
        
        public void AddRectPoint(Point point, bool isFirstPoint)
        {
            // The first call fixes one corner; each later call moves the opposite corner and
            // requests a new layout. Rect(Point, Point) spans both points in any order, so a
            // second point above or left of the first still gives a positive size.
            if (isFirstPoint)
            {
                _leftTopPoint = point;
            }
            else
            {
                _rightBottomPoint = point;
                InvalidateMeasure();
            }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // In trail mode the border is left where it was; either way the adorner reports its
            // current RenderSize.
            if (_renders.Count > 0)
            {
                return RenderSize;
            }
            _border.Arrange(new Rect(_leftTopPoint, _rightBottomPoint));
            return RenderSize;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            if (_renders.Count > 0)
            {
                return RenderSize;
            }
            _border.Measure(new Rect(_leftTopPoint, _rightBottomPoint).Size);
            return RenderSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            if (index < _children.Count)
            {
                return _children[index];
            }
            return _renders[index - _children.Count];
        }

        protected override int VisualChildrenCount
        {
            get { return _children.Count + _renders.Count; }
        }
    }
}
