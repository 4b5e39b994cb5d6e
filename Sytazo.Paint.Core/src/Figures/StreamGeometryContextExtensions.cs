/*
 * Adds drawing helpers to StreamGeometryContext. The circle and ellipse helpers build closed
 * figures from two half arcs, and a chaining helper opens an unclosed figure at a point. The
 * helper then appends lines and arcs given either as absolute points or as vectors relative to the
 * last point. The pseudo-3D figures describe their outlines through this chain, and the ellipse
 * figure draws its circle case with the circle helper.
 */
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Figures
{
    /// <summary>
    /// <see cref="StreamGeometryContext"/> 的扩展方法集
    /// </summary>
    internal static class StreamGeometryContextExtensions
    {
        /// <summary>
        /// 在当前Context中绘制一个圆
        /// </summary>
        public static void DrawCircle(this StreamGeometryContext context, SlidePoint center, double radius,
            SweepDirection sweepDirection = SweepDirection.Clockwise)
        {
            // A single arc cannot end where it starts, so the circle is drawn as two half arcs
            // between its leftmost and rightmost points.
            var left = new SlidePoint(center.X - radius, center.Y);
            var right = new SlidePoint(center.X + radius, center.Y);
            context.BeginFigure(left, true, true);
            // Both halves use the same sweep direction, so together they go all the way around:
            // left to right on one side, right to left on the other.
            context.ArcTo(right, new SlideSize(radius, radius), 0, true, sweepDirection, true, true);
            context.ArcTo(left, new SlideSize(radius, radius), 0, true, sweepDirection, true, true);
        }

        public static void DrawEllipse(this StreamGeometryContext context, SlidePoint center, double radiusX, double radiusY,
            SweepDirection sweepDirection = SweepDirection.Clockwise)
        {
            var left = new SlidePoint(center.X - radiusX, center.Y);
            var right = new SlidePoint(center.X + radiusX, center.Y);
            context.BeginFigure(left, true, true);
            context.ArcTo(right, new SlideSize(radiusX, radiusY), 0, true, sweepDirection, true, true);
            context.ArcTo(left, new SlideSize(radiusX, radiusY), 0, true, sweepDirection, true, true);
        }

        /// <summary>
        /// The figure is filled but not closed, so its last segment must come back to the start for
        /// a closed outline.
        /// </summary>
        public static StreamGeometryContextHelper From(this StreamGeometryContext context, Point startPoint)
        {
            var helper = new StreamGeometryContextHelper(startPoint, context);
            context.BeginFigure(startPoint, true, false);
            return helper;
        }

        /// <summary>
        /// Tracks the current point so that vector overloads can add relative moves. Every call
        /// returns the same helper for chaining.
        /// </summary>
        public class StreamGeometryContextHelper
        {
            private readonly StreamGeometryContext _context;
            /// <summary>
            /// Updated by every call, including the absolute-point ones, so a later relative move
            /// starts from the right place.
            /// </summary>
            private Point _currentPoint;

            public StreamGeometryContextHelper(Point currentPoint, StreamGeometryContext context)
            {
                _currentPoint = currentPoint;
                _context = context;
            }

            public StreamGeometryContextHelper Line(Point point)
            {
                _context.LineTo(point, true, true);
                _currentPoint = point;
                return this;
            }

            /// <summary>
            /// Relative move: the segment ends at the current point plus the vector.
            /// </summary>
            public StreamGeometryContextHelper Line(Vector vector)
            {
                _currentPoint += vector;
                _context.LineTo(_currentPoint, true, true);
                return this;
            }

            /// <summary>
            /// The large-arc flag is always set and the rotation is 0. Callers pass radii that make
            /// the arc exactly half an ellipse.
            /// </summary>
            public StreamGeometryContextHelper Arc(Point point, Size size, SweepDirection direction = SweepDirection.Clockwise)
            {
                _currentPoint = point;
                _context.ArcTo(point, size, 0, true, direction, true, true);
                return this;
            }

            public StreamGeometryContextHelper Arc(Vector vector, Size size, SweepDirection direction = SweepDirection.Clockwise)
            {
                _currentPoint += vector;
                _context.ArcTo(_currentPoint, size, 0, true, direction, true, true);
                return this;
            }
        }
    }
}
