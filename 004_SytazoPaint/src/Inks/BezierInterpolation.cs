/*
 * Smooths stylus input for the drawing preview by inserting extra points along quadratic Bezier
 * curves. Interpolate takes the newest raw points and the points already collected. It drops new
 * points that lie within pointMinDistance of the last kept one, then hands the rest to
 * InterpolateInner, using the last two collected points as the starting window. InterpolateInner
 * slides a three-point window p0, p1, new point along the input. When the gap from p1 reaches the
 * threshold, it fits a curve through all three points and samples extra points on the part between
 * p1 and the new point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using Sytazo.Diagnostics.Annotations;
using Sytazo.Mathematics;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 绘制时用于预览的Bezier插值
    /// </summary>
    public static class BezierInterpolation
    {
        /// <summary>
        /// Each new point is measured against p1, and the number of extra points is that gap
        /// divided by the threshold, rounded down. With threshold 5, a gap of 12 yields 2 extra
        /// points and a gap under 5 yields none.
        /// </summary>
        private static StylusPointCollection
            InterpolateInner(StylusPoint p0, StylusPoint p1, StylusPointCollection newPoints,
                double bezierInterpolationThreshold = 5.0)
        {
            var results = new StylusPointCollection(newPoints.Description);

            foreach (var item in newPoints)
            {
                int j = (int) ((V(item) - V(p1)).Length/bezierInterpolationThreshold);

                if (j == 0)
                {
                    results.Add(item);
                    // With no interpolation, the window simply slides forward by one point.
                    p0 = p1;
                    p1 = item;
                    continue;
                }

                List<StylusPoint> qts = GetQuadraticBezierPoints(p0, p1, item, j);

                foreach (var qt in qts)
                {
                    results.Add(qt);
                }

                // GetQuadraticBezierPoints always ends its list with the new point itself, so
                // index Count - 2 is the last sampled point, and it becomes p0 for the next
                // window.
                p0 = qts[qts.Count - 2];
                p1 = item;
            }

            if (!results.Any())
            {
                results.Add(newPoints.Last());
            }

            return results;
        }

        /// <summary>
        /// Evaluates B(t) = (1-t)²P0 + 2(1-t)tP1 + t²P2. The result starts as a copy of p0
        /// (StylusPoint is a struct), so only X, Y and the pressure, blended linearly from p0 to p2
        /// by t, differ from p0.
        /// </summary>
        private static StylusPoint GetQuadraticBezierPoint(StylusPoint p0, StylusPoint p1, StylusPoint p2, double t)
        {
            var res = p0;
            var v0 = V(p0);
            var v1 = V(p1);
            var v2 = V(p2);

            var vector = (1 - t)*(1 - t)*v0 + 2*(1 - t)*t*v1 + t*t*v2;
            res.X = vector.X;
            res.Y = vector.Y;
            res.PressureFactor = p0.PressureFactor + (float) t*(p2.PressureFactor - p0.PressureFactor);

            return res;
        }

        /// <summary>
        /// Solves B(t) = pt for the control point, P1 = (pt − t²P2 − (1−t)²P0) / (2(1−t)t), so the
        /// curve from p0 to p2 passes through pt exactly at parameter t. t must lie strictly
        /// between 0 and 1, or the divisor is zero.
        /// </summary>
        private static StylusPoint GetQuadraticBezierP1(StylusPoint p0, StylusPoint pt, StylusPoint p2, double t)
        {
            var res = p0;
            var vp0 = V(p0);
            var vpt = V(pt);
            var vp2 = V(p2);

            var vector = (vpt - t*t*vp2 - (1 - t)*(1 - t)*vp0)/(2*(1 - t)*t);
            res.X = vector.X;
            res.Y = vector.Y;
            res.PressureFactor = p0.PressureFactor + (float) t*(res.PressureFactor - p0.PressureFactor);

            return res;
        }

        private static Vector V(StylusPoint p)
        {
            return new Vector(p.X, p.Y);
        }

        /// <summary>
        /// Samples steps points at parameters spread evenly over the open interval (t, 1), which is
        /// the stretch between pt and p2, then appends p2, giving steps + 1 entries. With t = 0.44
        /// and steps = 2, the parameters are about 0.627 and 0.813.
        /// </summary>
        private static List<StylusPoint> GetQuadraticBezierPoints(StylusPoint p0, StylusPoint pt, StylusPoint p2,
            int steps)
        {
            var result = new List<StylusPoint>();

            var t = GetQuadraticBezierT(p0, pt, p2);
            var p1 = GetQuadraticBezierP1(p0, pt, p2, t);

            for (int i = 1; i <= steps; ++i)
            {
                var tt = t + ((double) i/(steps + 1))*(1 - t);
                StylusPoint newP = GetQuadraticBezierPoint(p0, p1, p2, tt);
                result.Add(newP);
            }

            result.Add(p2);

            return result;
        }

        /// <summary>
        /// Starts from pt's share of the path length p0→pt→p2, then pushes it toward 1. It adds 20%
        /// of the remainder when the turn at pt is under 4 degrees and 5% otherwise. Example: legs
        /// of 3 and 7 give 0.3, and a nearly straight path gives 0.3 + 0.7 × 0.2 = 0.44.
        /// </summary>
        private static double GetQuadraticBezierT(StylusPoint p0, StylusPoint pt, StylusPoint p2)
        {
            double t = (V(pt) - V(p0)).Length/((V(pt) - V(p0)).Length + (V(p2) - V(pt)).Length);
            double angle = Vector.AngleBetween(V(pt) - V(p0), V(p2) - V(pt));
            if (Math.Abs(angle) < 4)
            {
                t += (1 - t)*0.2;
            }
            else
            {
                t += (1 - t)*0.05;
            }

            return t;
        }

        /// <summary>
        /// Lazily yields the points that Nearly.Equals does not treat as equal, within tolerance,
        /// to the last yielded point, starting from firstPoint. A skipped point does not move the
        /// reference, so several small moves still pass once they add up.
        /// </summary>
        private static IEnumerable<StylusPoint> FilterClosedPoints(StylusPointCollection points, StylusPoint firstPoint, double tolerance)
        {
            var current = firstPoint;

            foreach (var point in points)
            {
                if (Nearly.Equals(point.ToPoint(), current.ToPoint(), tolerance))
                {
                    continue;
                }

                current = point;
                yield return point;
            }
        }

        /// <summary>
        /// 使用Bezier插值进行墨迹平滑化
        /// </summary>
        /// <param name="newPoints"></param>
        /// <param name="collectedStylusPoints"></param>
        /// <param name="bezierInterpolationThreshold">插值点密度门限，大于这个门限进行插值</param>
        /// <param name="pointMinDistance"></param>
        /// <returns></returns>
        public static StylusPointCollection Interpolate(StylusPointCollection newPoints,
            IList<StylusPoint> collectedStylusPoints, double bezierInterpolationThreshold = 5.0,
            double pointMinDistance = 0.5)
        {
            // With no history there is no window to interpolate from, so the raw points pass
            // through untouched.
            if (collectedStylusPoints.Count == 0)
            {
                return newPoints;
            }

            var fitstStylusPoint = collectedStylusPoints[collectedStylusPoints.Count - 1];

            // The last collected point is the reference for the distance filter and also p1 of the
            // first window.
            var noClosedPoints = FilterClosedPoints(newPoints, fitstStylusPoint, pointMinDistance).ToArray();

            StylusPointCollection cache = noClosedPoints.Any()
                ? new StylusPointCollection(noClosedPoints)
                : new StylusPointCollection(newPoints.Description);

            if (!cache.Any())
            {
                return cache;
            }

            // One collected point is not enough for a three-point window, so the filtered points
            // are returned without interpolation.
            if (collectedStylusPoints.Count == 1)
            {
                return cache;
            }

            var startPoint = collectedStylusPoints[collectedStylusPoints.Count - 2];

            return InterpolateInner(startPoint, fitstStylusPoint, cache, bezierInterpolationThreshold);
        }
    }
}
