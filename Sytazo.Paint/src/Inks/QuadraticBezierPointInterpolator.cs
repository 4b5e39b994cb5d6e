/*
 * Smooths a live point stream. The first two points are only stored. Each later point closes a
 * quadratic curve that runs from the stored start, through the previous point as handle, to the
 * midpoint between the previous and new points, and that midpoint becomes the next start.
 * Consecutive curves therefore meet at midpoints, and Start and End reset the stored points
 * between strokes.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Paint.Inks;

public class QuadraticBezierPointInterpolator
{
    public bool IsEnabled { get; set; } = true;

    public int? InterpolationCount { get; set; } = 2;

    public double InterpolationDistanceThreashold { get; set; } = 40;

    private Point? _p0;
    private Point? _p1;
    private Point? _p2;

    public Point Start(Point point)
    {
        _p0 = point;
        _p1 = null;
        _p2 = null;

        return point;
    }

    public IEnumerable<Point> Next(Point point)
    {
        // When disabled, each point passes straight through and the stored points stay untouched.
        if (!IsEnabled)
        {
            yield return point;

            yield break;
        }

        if (!_p0.HasValue)
        {
            _p0 = point;
        }
        else if (!_p1.HasValue)
        {
            _p1 = point;
        }
        else
        {
            _p2 = point;

            var p0p1P2 = CalculateBezierPoints(_p0.Value, _p1.Value,
                // Follow the way of pointsmooth here
                // https://github.com/paperjs/paper.js/blob/e186e08c3b93ea847d367e604ed2f3489d2971c6/src/path/Path.js#L1076
                new Point((_p1.Value.X + _p2.Value.X) / 2, (_p1.Value.Y + _p2.Value.Y) / 2));
            foreach (var p in p0p1P2)
            {
                yield return p;
            }

            // This midpoint is where the emitted curve ends, so the next curve begins exactly
            // there.
            _p0 = new Point((_p1.Value.X + _p2.Value.X) / 2, (_p1.Value.Y + _p2.Value.Y) / 2);
            _p1 = _p2;
        }
    }

    public void End()
    {
        _p0 = null;
        _p1 = null;
        _p2 = null;
    }

    public IEnumerable<Point> End(Point point)
    {
        foreach (var p in Next(point))
        {
            yield return p;
        }

        End();
    }

    /// <summary>
    /// Emits points at t = 0, 1/n, 2/n… while i &lt; n, leaving out t = 1 because it is the next
    /// curve's start. A set InterpolationCount fixes n. Otherwise n is the begin-handle-end length
    /// over the distance threshold, at least 2. A fractional n such as 2.5 yields 3 points, at t =
    /// 0, 0.4 and 0.8.
    /// </summary>
    private IEnumerable<Point> CalculateBezierPoints(Point begin, Point handle, Point end)
    {
        double interpolationCount = 10;
        if (InterpolationCount != null)
        {
            interpolationCount = InterpolationCount.Value;
        }
        else
        {
            var x0 = begin.X;
            var y0 = begin.Y;
            var x2 = end.X;
            var y2 = end.Y;
            var x1 = handle.X;
            var y1 = handle.Y;
            var l1 = Math.Sqrt((x0 - x1) * (x0 - x1) + (y0 - y1) * (y0 - y1));
            var l2 = Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
            var l = l1 + l2;
            interpolationCount = l / InterpolationDistanceThreashold;
            if (interpolationCount < 2)
                interpolationCount = 2;
        }
        
        double interval = 1 / interpolationCount;
        double t = 0;

        for (int i = 0; i < interpolationCount; i++)
        {
            var point = GetBezierPointByT(begin, handle, end, t);
            yield return point;

            t += interval;
        }
    }

    /// <summary>
    /// 获取贝塞尔曲线上的点 https://baike.baidu.com/item/%E8%B4%9D%E5%A1%9E%E5%B0%94%E6%9B%B2%E7%BA%BF/10864034
    /// </summary>
    private Point GetBezierPointByT(Point begin, Point handle, Point end, double t)
    {
        double minusT2 = Math.Pow(1 - t, 2);

        var x = minusT2 * begin.X + 2 * t * (1 - t) * handle.X + t * t * end.X;
        var y = minusT2 * begin.Y + 2 * t * (1 - t) * handle.Y + t * t * end.Y;

        return new Point(x, y);
    }
}
