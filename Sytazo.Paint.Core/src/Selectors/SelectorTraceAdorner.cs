/*
 * Draws selection feedback over an adorned element through its own DrawingVisual children.
 * AddRectPoint stores a first corner, then on each later point replaces all visuals with one
 * translucent rectangle from that corner to the point. AddTracePoint instead appends a dotted
 * segment for each point at least 4 units from the last stored one. Layout returns the current
 * RenderSize, and the visual children come from _visuals, which is what WPF renders.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Sytazo.Paint.Selectors
{
    /// <summary>
    /// 选择用轨迹
    /// </summary>
    public class SelectorTraceAdorner : Adorner
    {
        /// <summary>
        /// 点的大小，即轨迹的线宽
        /// </summary>
        private const double DotSize = 5;
        /// <summary>
        /// 轨迹视觉集合
        /// </summary>
        private readonly VisualCollection _visuals;
        /// <summary>
        /// 轨迹点集合
        /// </summary>
        readonly List<Point> _tracePoints = new List<Point>();
        /// <summary>
        /// 轨迹左上角坐标
        /// </summary>
        Point _leftTopPoint;
        /// <summary>
        /// 轨迹右下角坐标
        /// </summary>
        Point _rightBottomPoint;
        /// <summary>
        /// Dash offset carried across segments so the dots continue evenly from one segment to the
        /// next.
        /// </summary>
        double _dashStyleOffset = -0.5;


        public SelectorTraceAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            // The collection's parent is this adorner, so visuals added to it join its visual
            // tree.
            _visuals = new VisualCollection(this);
        }
        /// <summary>
        /// 根据坐标点绘制Trace图案
        /// </summary>
        /// <param name="point"></param>
        public void AddTracePoint(Point point)
        {
            // The first point is only stored; a segment needs two points.
            if (!_tracePoints.Any())
            {
                _tracePoints.Add(point);
                return;
            }

            Point lastPoint = _tracePoints.Last();
            double d = (point - lastPoint).Length;
            // Closer points are dropped and not stored, so the next distance is still measured
            // from the older point. For example, a point 3 units away is ignored.
            if (d < 4)
            {
                return;
            }

            _tracePoints.Add(point);
            var drawingVisual = new DrawingVisual();
            using (DrawingContext dc = drawingVisual.RenderOpen())
            {
                // Zero-length dashes with round caps draw dots DotSize across. Since dash lengths
                // scale with thickness, they are spaced 5 units apart.
                Pen pen = new Pen
                {
                    Brush = new RadialGradientBrush(Color.FromRgb(0xFF, 0xC5, 0x00), Color.FromRgb(0xFF, 0xC5, 0x66)),
                    DashStyle = new DashStyle(new[] { 0.0, 1.0 }, _dashStyleOffset),
                    Thickness = DotSize,
                    DashCap = PenLineCap.Round
                };
                pen.Freeze();
                var v = point - lastPoint;
                // Lengthens the drawn segment by 1.25 units along its direction; a 10-unit step is
                // drawn 11.25 long.
                v = v /v.Length * (v.Length + 1.25);
                point = lastPoint + v;

                dc.DrawLine(pen, lastPoint, point);
                // Advances the offset by the part of a dot spacing left over. With d = 12, 12 % 5
                // = 2, so 0.4 is added.
                _dashStyleOffset += (d%DotSize)/DotSize;
            }
            _visuals.Add(drawingVisual);
        }
        /// <summary>
        /// 根据坐标点绘制选择矩阵
        /// </summary>
        /// <param name="point"></param>
        /// <param name="isFirstPoint"></param>
        public void AddRectPoint(Point point, bool isFirstPoint)
        {
            if (isFirstPoint)
            {
                // Only stores the anchor; nothing is drawn until a second point arrives.
                this._leftTopPoint = point;
                return;
            }
            this._rightBottomPoint = point;
            // Cleared so only one rectangle is visible at a time.
            this._visuals.Clear();

            var drawingVisual = new DrawingVisual();
            using (DrawingContext dc = drawingVisual.RenderOpen())
            {
                Pen pen = new Pen()
                {
                    Brush = new SolidColorBrush(Colors.CornflowerBlue),
                    Thickness = 2,

                };
                pen.Freeze();
                SolidColorBrush solidColorBrush = new SolidColorBrush(Colors.CornflowerBlue);
                solidColorBrush.Opacity = 0.3;
                // Rect(Point, Point) normalises its corners, so dragging in any direction yields a
                // valid rectangle.
                dc.DrawRectangle(solidColorBrush, pen, new Rect(this._leftTopPoint, this._rightBottomPoint));
            }

            _visuals.Add(drawingVisual);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Keeps whatever size the adorner already has.
            return this.RenderSize;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            return this.RenderSize;
        }

        /// <summary>
        /// Together with VisualChildrenCount, exposes _visuals to WPF so the drawn visuals render.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return this._visuals[index];
        }

        protected override int VisualChildrenCount
        {
            get
            {
                return this._visuals.Count;
            }
        }
    }
}
