/*
 * Turns pointer input into stroke outlines whose width depends on pen speed. It keeps one
 * WidthBeautifierUnit per stroke id, so several strokes can be tracked at once. A down point
 * creates the unit, move points feed it, and an up point feeds it one last time after removing it.
 * Points for an unknown id return empty results. Each unit records accepted points with time,
 * smoothed speed and width, maps speed to width with an exponential falloff, and from the third
 * point on interpolates with Bezier curves and asks PolygonGenerator for the outline.
 */
using System.Collections.Immutable;
using System.Windows;
using Sytazo.Paint.Inks.Shapes;
using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Paint.Inks;

/// <summary>
/// 宽度美化器
/// </summary>
internal class WidthBeautifier
{
    /// <summary>
    /// Keyed by InkPoint.StrokeId.
    /// </summary>
    private readonly Dictionary<int, WidthBeautifierUnit> _unitDictionary = new();

    /// <summary>
    /// 2点滤波器
    /// <para>ref: perfect-freehand</para>
    /// </summary>
    private static ImmutableArray<double> Filter2 { get; } = ImmutableArray.Create(0.15, 0.85);

    /// <summary>
    /// 3点滤波器
    /// <para>ref: perfect-freehand</para>
    /// </summary>
    private static ImmutableArray<double> Filter3 { get; } = ImmutableArray.Create(0.05, 0.10, 0.85);

    /// <summary>
    /// 4点滤波器
    /// <para>ref: perfect-freehand</para>
    /// </summary>
    private static ImmutableArray<double> Filter4 { get; } = ImmutableArray.Create(0.05, 0.05, 0.10, 0.8);

    /// <summary>
    /// 增加一个点，如果触发阈值会返回新的需要显示的点
    /// </summary>
    /// <param name="thickness">整体笔迹粗细</param>
    /// <param name="inputPoint">输入点</param>
    /// <param name="pointWithWidth">输入点对应的PointWithWidth</param>
    /// <returns>要添加的点或空的集合，是否为临时点</returns>
    public (OutPoint[] normalInkPoints, OutPoint[] tempInkPoints, bool isFullUpdate) AddPoint(double thickness,
        InkPoint inputPoint, out PointWithWidth? pointWithWidth)
    {
        switch (inputPoint.Status)
        {
            case PointerStatus.PointerStatusDown:
            {
                // The first history point starts with width and speed 0 until the second accepted
                // point copies its values over. A repeated down for an id that is already tracked
                // keeps the old unit, but pointWithWidth is still taken from the new point.
                var value = new WidthBeautifierUnit(inputPoint);
                pointWithWidth = new PointWithWidth(value[0]);
                if (!_unitDictionary.ContainsKey(inputPoint.StrokeId)) _unitDictionary.Add(inputPoint.StrokeId, value);
                return (Array.Empty<OutPoint>(), Array.Empty<OutPoint>(), false);
            }
            case PointerStatus.PointerStatusMove:
            {
                var unitExist = _unitDictionary.TryGetValue(inputPoint.StrokeId, out var unit);
                if (!unitExist)
                {
                    pointWithWidth = default;
                    return (Array.Empty<OutPoint>(), Array.Empty<OutPoint>(), false);
                }

                return unit!.add_point(thickness, inputPoint, out pointWithWidth);
            }
            case PointerStatus.PointerStatusUp:
            {
                // The unit is removed before its final point is processed, so any later points for
                // this id are ignored until the next down.
                var unitExist = _unitDictionary.TryGetValue(inputPoint.StrokeId, out var unit) && _unitDictionary.Remove(inputPoint.StrokeId);
                if (!unitExist)
                {
                    pointWithWidth = default;
                    return (Array.Empty<OutPoint>(), Array.Empty<OutPoint>(), false);
                }

                return unit!.add_point(thickness, inputPoint, out pointWithWidth);
            }
            default:
                pointWithWidth = default;
                return (Array.Empty<OutPoint>(), Array.Empty<OutPoint>(), false);
        }
    }

    /// <summary>
    /// 清除所有数据
    /// </summary>
    public void Clear()
    {
        _unitDictionary.Clear();
    }

    /// <summary>
    /// 获取满足最短强制比的宽度，是宽度的百分比
    /// </summary>
    /// <param name="newSmoothSpeed">使用当前速度结果计算，公式如下：Exp(-1.8 * CurrentResult.SmoothSpeed)</param>
    /// <param name="maxWidth">最大宽度</param>
    /// <param name="isTail">是否为笔尖</param>
    /// <returns></returns>
    private static double get_raw_width(double newSmoothSpeed, double maxWidth, bool isTail)
    {
        // Speed 0 gives the full width. At smoothed speed 1 and maxWidth 10, a normal point gets
        // about 1.65 and a tail gets about 0.22. Normal points never drop below 5% of maxWidth: at
        // speed 2, e^-3.6 ≈ 0.027 is raised to 0.05, giving 0.5. Tails have no such floor.
        if (newSmoothSpeed < 0)
            throw new ArgumentOutOfRangeException(nameof(newSmoothSpeed));

        if (isTail)
        {
            return maxWidth * Math.Exp(-3.8 * newSmoothSpeed);
        }
        else
        {
            return maxWidth * Math.Max(Math.Exp(-1.8 * newSmoothSpeed), 0.05);
        }
    }

    private class WidthBeautifierUnit
    {
        /// <summary>
        /// _history holds accepted points only. _lastRawPoint carries the last interpolated point
        /// into the next interpolation. _mergePoly accumulates the whole outline through the ref
        /// parameter.
        /// </summary>
        private readonly List<BasicPoint> _history = new();
        private PointWithWidth _lastRawPoint;
        private PolygonGenerator.MergePoly _mergePoly = new PolygonGenerator.MergePoly();

        public WidthBeautifierUnit(InkPoint firstPoint)
        {
            _history.Add(new BasicPoint(firstPoint, 0, 0, 0));
        }

        public BasicPoint this[int index]
        {
            get => _history[index];
            set => _history[index] = value;
        }

        /// <summary>
        /// 获取屏幕上的线条数据，若没有可用数据则返回空数组。
        /// </summary>
        /// <param name="penWidth">笔画的粗细</param>
        /// <param name="inputPoint">输入点</param>
        /// <returns>要添加的点或空的集合，是否为临时点</returns>
        public (OutPoint[] normalInkPoints, OutPoint[] tempInkPoints, bool isFullUpdate) add_point(double penWidth,
            InkPoint inputPoint, out PointWithWidth? lastRawPoint)
        {
            var last = _history.Last();
            lastRawPoint = default;
            var deltaS = last.Point.Distance(inputPoint.Point);
            var deltaT = inputPoint.Timestamp - last.Timestamp;
            // A repeated timestamp reuses the previous interval. If there is none yet (right after
            // the down point), the point is dropped.
            if (deltaT == 0)
            {
                if (last.DeltaT != 0)
                {
                    deltaT = last.DeltaT;
                }
                else
                {
                    return (Array.Empty<OutPoint>(), Array.Empty<OutPoint>(), false);
                }
            }

            var degreeAngle = inputPoint.Point.GetDegreeAngleFrom(last.Point);
            // The point counts as a tail only when the pointer is lifting and GetDegreeAngleFrom
            // gives an angle strictly between -155 and -35 degrees.
            var isTailDownPoint = degreeAngle is > -155 and < -35;
            var isTail = inputPoint.Status == PointerStatus.PointerStatusUp && isTailDownPoint;

            // Points closer than 2 units or under 9 time units apart are dropped, unless they are
            // the tail, which takes the previous interval instead. Dropped points are never added
            // to _history, so the next point is measured from the last accepted one.
            if (deltaS < 2 || deltaT < 9)
            {
                if (isTail)
                {
                    deltaT = last.DeltaT;
                }
                else
                {
                    return (Array.Empty<OutPoint>(), Array.Empty<OutPoint>(), false);
                }
            }

            // For example, 20 units over 10 time units gives a speed of 2. Tails use this raw
            // speed without smoothing.
            var newSpeed = deltaS / deltaT;
            var newSmoothSpeed = isTail ? newSpeed : get_smooth_speed(newSpeed);

            var newRawWidth = get_raw_width(newSmoothSpeed, penWidth, isTail);


            _history.Add(new BasicPoint(inputPoint, newRawWidth, deltaT, newSmoothSpeed));
            lastRawPoint = new PointWithWidth(_history[^1]);
            switch (_history.Count)
            {
                case <= 2:
                {
                    // Nothing is output until three points are recorded. At two points, the first
                    // copies the second's interval, speed and width, so the stroke does not start
                    // at width 0.
                    if (_history.Count == 2)
                    {
                        var h1 = _history[1];
                        _history[0] = _history[0] with
                            { DeltaT = h1.DeltaT, SmoothSpeed = h1.SmoothSpeed, Width = h1.Width };
                        return (Array.Empty<OutPoint>(), Array.Empty<OutPoint>(), false);
                    }
                    else
                    {
                        return (Array.Empty<OutPoint>(), Array.Empty<OutPoint>(), false);
                    }
                }

                default:
                {
                    // The whole history is rebuilt and passed to interpolation on every accepted
                    // point after the second.
                    var convertedPoints = _history.Select(x => new PointWithWidth(x)).ToList();

                    var interpolatedPoints =
                        BezierPointInterpolation.bezier_interpolation(isTail, convertedPoints, _lastRawPoint);

                    _lastRawPoint = interpolatedPoints[^1];
                    var polygon = PolygonGenerator.get_stroke_polygon(interpolatedPoints, ref _mergePoly,
                        out var isFullUpdate);

                    // The first array holds this update's polygon, and the second the whole merged
                    // polygon. OutPoint Width is 0 because the width is already baked into the
                    // outline.
                    return (format_output(polygon, inputPoint.StrokeId), format_output(_mergePoly.WholePoly, inputPoint.StrokeId), isFullUpdate);
                }
            }
        }

        private double get_smooth_speed(double newSpeed)
        {
            if (newSpeed < 0)
                throw new ArgumentOutOfRangeException(nameof(newSpeed));

            // The count is taken before the new point is appended. The filter weights each sum to
            // 1, and the newest speed weighs most. With one recorded point, whose SmoothSpeed is
            // 0, a new speed of 10 smooths to 8.5.
            return _history.Count switch
            {
                1 => Filter2[0] * _history[0].SmoothSpeed + Filter2[1] * newSpeed,
                2 => Filter3[0] * _history[0].SmoothSpeed + Filter3[1] * _history[1].SmoothSpeed +
                     Filter3[2] * newSpeed,
                _ => Filter4[0] * _history[^3].SmoothSpeed + Filter4[1] * _history[^2].SmoothSpeed +
                     Filter4[2] * _history[^1].SmoothSpeed + Filter4[3] * newSpeed
            };
        }
    }

    /// <summary>
    /// Tags each outline point with the stroke id. Width is left at 0.
    /// </summary>
    private static OutPoint[] format_output(List<Point> capPoints, int strokeId) =>
        capPoints.Select((point) =>
        {
            return new OutPoint()
            {
                Point = point,
                InkId = strokeId,
                Width = 0,
            };
        }).ToArray();
}
