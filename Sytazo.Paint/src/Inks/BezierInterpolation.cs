/*
 * Smooths a stroke as new stylus points arrive. Interpolate drops points that lie within a minimum
 * distance of the previously kept point. Once the stroke holds at least two points,
 * InterpolateInner turns each long gap into a quadratic Bézier curve fitted through the two
 * preceding points and the new point. It emits extra points only along the part of that curve
 * after the middle point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Sytazo.Windows.Mathematics;

namespace Sytazo.Paint.Inks;

/// <summary>
/// 书法笔画尽快生成的算法实现类
/// </summary>
public static class BezierInterpolation
{
    /// <summary>
    /// Keeps a sliding pair (last, p1) of the two points before the current one. Each step appends
    /// either the point alone or the curve run that ends at it, then moves the pair forward.
    /// </summary>
    private static StylusPointCollection InterpolateInner(StylusPoint p0, StylusPoint p1,
        StylusPointCollection newPoints, double bezierInterpolationThreshold = 5)
    {
        // 上一条
        var last = p0;
        var result = new StylusPointCollection(newPoints.Description);
        foreach (var stylusPoint in newPoints)
        {
            // Number of points to insert: the distance from p1 to the new point divided by the
            // threshold, truncated. A distance of 12 with threshold 5 gives 2.
            var count = (int) ((V(stylusPoint) - V(p1)).Length / bezierInterpolationThreshold);
            if (count == 0)
            {
                result.Add(stylusPoint);
                last = p1;
                p1 = stylusPoint;
            }
            else
            {
                var quadraticBezierPoints = GetQuadraticBezierPoints(last, p1, stylusPoint, count);
                foreach (var point in quadraticBezierPoints)
                {
                    result.Add(point);
                }

                // The run holds at least one curve point before the appended endpoint, so [^2] is
                // the last inserted curve point, and it becomes the first point of the next fit.
                last = quadraticBezierPoints[^2];
                p1 = stylusPoint;
            }
        }

        if (!result.Any())
        {
            result.Add(newPoints.Last());
        }

        return result;
    }


    /// <summary>
    /// Copying p0 keeps its other stylus properties, while pressure is blended linearly from p0 to
    /// p2 by t rather than along the curve.
    /// </summary>
    private static StylusPoint GetQuadraticBezierPoint(StylusPoint p0, StylusPoint p1, StylusPoint p2, double t)
    {
        var point = p0;
        var v0 = V(p0);
        var v1 = V(p1);
        var v2 = V(p2);
        var v = (1 - t) * (1 - t) * v0 + 2 * (1 - t) * t * v1 + t * t * v2;
        point.X = v.X;
        point.Y = v.Y;
        point.PressureFactor = p0.PressureFactor + (float) t * (p2.PressureFactor - p0.PressureFactor);

        return point;
    }

    /// <summary>
    /// Inverts the Bernstein form to find the control point that makes the curve pass through pt at
    /// parameter t. t must lie strictly between 0 and 1, or the divisor is zero.
    /// </summary>
    private static StylusPoint GetQuadraticBezierP1(StylusPoint p0, StylusPoint pt, StylusPoint p2, double t)
    {
        var point = p0;
        var v0 = V(p0);
        var vt = V(pt);
        var v2 = V(p2);
        var v = (vt - t * t * v2 - (1 - t) * (1 - t) * v0) / (2 * (1 - t) * t);
        var a = p0;
        point.X = v.X;
        point.Y = v.Y;
        point.PressureFactor = p0.PressureFactor + (float) t * (a.PressureFactor - p0.PressureFactor);

        return point;
    }

    private static Vector V(StylusPoint p)
    {
        return new Vector(p.X, p.Y);
    }

    /// <summary>
    /// Samples only the curve after pt: steps parameters evenly spaced strictly between t and 1,
    /// then p2 itself, giving steps + 1 points. With t = 0.4 and steps = 2, ti is 0.6 and 0.8.
    /// </summary>
    private static List<StylusPoint> GetQuadraticBezierPoints(StylusPoint p0, StylusPoint pt, StylusPoint p2, int steps)
    {
        var points = new List<StylusPoint>();
        var t = GetQuadraticBezierT(p0, pt, p2);
        var p1 = GetQuadraticBezierP1(p0, pt, p2, t);
        for (var i = 1; i <= steps; i++)
        {
            var ti = t + i / (steps + 1.0d) * (1.0d - t);
            var point = GetQuadraticBezierPoint(p0, p1, p2, ti);
            points.Add(point);
        }

        points.Add(p2);
        return points;
    }

    /// <summary>
    /// Takes pt's share of the chord length p0→pt→p2 and nudges it toward 1. Lengths 3 and 9 give
    /// 0.25. A turn under 4 degrees then adds 20% of the remainder (0.4), and a sharper turn adds
    /// 5% (0.2875).
    /// </summary>
    private static double GetQuadraticBezierT(StylusPoint p0, StylusPoint pt, StylusPoint p2)
    {
        var d = (V(pt) - V(p0)).Length / ((V(pt) - V(p0)).Length + (V(p2) - V(pt)).Length);
        if (Math.Abs(Vector.AngleBetween(V(pt) - V(p0), V(p2) - V(pt))) < 4)
            d += (1 - d) * 0.2;
        else
            d += (1 - d) * 0.05;

        return d;
    }

    /// <summary>
    /// Lazily compares each point with the last yielded one, starting from firstPoint, so a run of
    /// near-identical points collapses to its first.
    /// </summary>
    private static IEnumerable<StylusPoint> FilterClosedPoints(StylusPointCollection points,
        StylusPoint firstPoint, double tolerance)
    {
        var current = firstPoint;
        foreach (var point in points)
        {
            if (Nearly.Equals(point.ToPoint(), current.ToPoint(), tolerance))
                continue;

            current = point;
            yield return point;
        }
    }

    /// <summary>
    /// Interpolate new stylus points
    /// </summary>
    /// <param name="newPoints">new points that belong to one input</param>
    /// <param name="collectedStylusPoints">all previous points of the stroke</param>
    /// <param name="bezierInterpolationThreshold">Threshold for Interpolation - the higher the less points will be created.</param>
    /// <param name="pointMinDistance"></param>
    /// <returns>The interpolated stylus points</returns>
    public static StylusPointCollection Interpolate(StylusPointCollection newPoints,
        IList<StylusPoint> collectedStylusPoints, double bezierInterpolationThreshold = 5,
        double pointMinDistance = 0.5)
    {
        // With no earlier points there is nothing to join to, so the input is returned unfiltered.
        if (collectedStylusPoints.Count == 0)
        {
            return newPoints;
        }

        var last = collectedStylusPoints[collectedStylusPoints.Count - 1];
        var filtered = FilterClosedPoints(newPoints, last, pointMinDistance).ToArray();
        var result = filtered.Any()
            ? new StylusPointCollection(filtered)
            : new StylusPointCollection(newPoints.Description);

        if (!result.Any())
            return result;

        if (collectedStylusPoints.Count == 1)
            return result;

        var last2 = collectedStylusPoints[collectedStylusPoints.Count - 2];
        return InterpolateInner(last2, last, result, bezierInterpolationThreshold);
    }
}
