/*
 * Replays a WPF PathGeometry as a sequence of visitor calls: Start, the fill rule, then for each
 * figure its start point, one call per supported segment and Z when the figure is closed, and
 * finally Complete. This lets a decorator such as GeometryScalingVisitorDecorator pass transformed
 * points on to an inner visitor.
 */
using System;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Features.Elements.Shapes.Utils
{
    /// <summary>
    ///     路径几何图形枚举器
    /// </summary>
    public static class PathGeometryEnumerator
    {
        /// <summary>
        ///     访问指定的路径几何图形
        /// </summary>
        /// <param name="pathGeometry">路径几何图形</param>
        /// <param name="decorator">装饰者</param>
        public static void Visit([NotNull] PathGeometry pathGeometry, [NotNull] IPathGeometryVisitor decorator)
        {
            // Both arguments are checked before any visitor call, so a failure leaves the visitor
            // unstarted.
            if (pathGeometry == null)
            {
                throw new ArgumentNullException($@"传入的 {nameof(pathGeometry)} 为 null, 无法解析");
            }

            if (decorator == null)
            {
                throw new ArgumentNullException($@"传入的 {nameof(decorator)} 为 null, 无法解析");
            }

            decorator.Start();
            // True means FillRule.EvenOdd, and Nonzero passes false.
            decorator.F(pathGeometry.FillRule == FillRule.EvenOdd);

            foreach (var figure in pathGeometry.Figures)
            {
                decorator.M(figure.StartPoint);

                foreach (var pathSegment in figure.Segments)
                {
                    // Only these four segment types produce a call. Any other segment kind falls
                    // through the switch and is left out of the output.
                    switch (pathSegment)
                    {
                        case LineSegment line:
                            // ReSharper disable once PossibleNullReferenceException
                            decorator.L(line.Point);
                            break;

                        case BezierSegment bezier:
                            // ReSharper disable once PossibleNullReferenceException
                            decorator.C(bezier.Point1, bezier.Point2, bezier.Point3);
                            break;

                        case QuadraticBezierSegment quadraticBezier:
                            // ReSharper disable once PossibleNullReferenceException
                            decorator.Q(quadraticBezier.Point1, quadraticBezier.Point2);
                            break;

                        // The sweep becomes a flag that is true only for SweepDirection.Clockwise.
                        case ArcSegment arc:
                            // ReSharper disable once PossibleNullReferenceException
                            decorator.A(arc.Size, arc.RotationAngle, arc.IsLargeArc, arc.SweepDirection == SweepDirection.Clockwise, arc.Point);
                            break;
                    }
                }

                // Closing is signalled after the figure's segments and before the next figure's M.
                if (figure.IsClosed)
                {
                    decorator.Z();
                }
            }

            decorator.Complete();
        }
    }
}
