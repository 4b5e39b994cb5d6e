/*
 * Decides whether a multi-finger gesture is a pinch/spread. It takes per-finger traces keyed by an
 * int id, keeps only the points that pass the RecentTime filter, and pairs every two remaining
 * traces. The gesture counts as scaling if any pair has both traces straight, long enough and
 * pointing far enough apart. Velocity limits are checked in IsScaleGesture, and they differ
 * between exactly two manipulators and more than two.
 */
using System.Windows;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features;

/// <summary>
/// 一个缩放的手势判断器。
/// </summary>
internal static class ScaleGestureTester
{
    // 阈值以内的点，时间上认为是上一阶段的轨迹点，不考虑。
    private const double RecentTime = 500;

    // 最大直线夹角度数。
    private const int MaxAngle2 = 90;

    // 最大直线夹角度数。
    private const int MaxAngle3 = 145;

    // 判断轨迹是否笔直时允许的最大偏角度数。
    private const double MaxLinearAngle = 30;

    // 最小点数。
    private const int MinPointCount2 = 4;

    // 最小点数。
    private const int MinPointCount3 = 6;

    /// <summary>
    /// 判断当前的手势是否是一个合法缩放手势。
    /// </summary>
    /// <param name="tracePoints">将要判断的手势的触控轨迹。</param>
    /// <param name="manipulatorCount">触控点的个数。</param>
    /// <param name="scaleVelocity">缩放的速度。</param>
    /// <param name="translateVelocity">平移的速度。</param>
    /// <returns>是否是一个合法的缩放手势。</returns>
    public static bool IsScaleGesture(Dictionary<int, List<TouchPoint>> tracePoints, int manipulatorCount, double scaleVelocity, double translateVelocity)
    {
        // With two manipulators only the translation speed is limited (below 0.5). The scale speed
        // is not checked.
        if(manipulatorCount == 2 && IsScalingGestureInternal(tracePoints) && translateVelocity < 0.5)
        {
            return true;
        }

        // With three or more manipulators the checks are stricter: nearly no translation, a real
        // scale speed that exceeds translation, and the cheap velocity tests run before the trace
        // analysis because && short-circuits.
        if(manipulatorCount > 2 && translateVelocity < 0.1 && scaleVelocity > 0.1 && scaleVelocity > translateVelocity && IsScalingGestureInternal(tracePoints))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 入参必须是最近的点组成的轨迹记录，用来判断其是否是一个缩放手势。
    /// 两根直线的轨迹夹角不小于<see cref="MaxAngle2"/>，同时直线上的点数不小于最小点数，则是一个缩放手势。
    /// </summary>
    /// <param name="touchPoints"></param>
    /// <returns>是否是一个合法的缩放手势。</returns>
    private static bool IsScalingGestureInternal(Dictionary<int, List<TouchPoint>> touchPoints)
    {
        var recentPoints = GetRecentTouchPoints(touchPoints);
        var points = GetEachPair(recentPoints.Values.ToArray());
        // Exactly two recent traces use 90° and 4 points. Any other count uses 145° and 6. With
        // zero or one recent trace, GetEachPair yields no pairs, so the result is false.
        var angle = MaxAngle2;
        var minPointCount = MinPointCount2;
        if (recentPoints.Count != 2)
        {
            angle = MaxAngle3;
            minPointCount = MinPointCount3;
        }
        // One passing pair is enough. For example, with three fingers where only fingers 0 and 2
        // spread apart, the pair (0,2) makes the count 1 and the result true.
        var count = points.Count(x => IsTwoPointsScalingGesture(x.Item1, x.Item2, minPointCount, angle));
        return count > 0;
    }

    /// <summary>
    /// 获取当前存储的轨迹记录中的所有的近期的操作，最长不超过<see cref="RecentTime"/>。
    /// </summary>
    /// <param name="touchPoints">将要被判断是否是缩放的轨迹记录。</param>
    /// <returns>近期的轨迹。</returns>
    private static Dictionary<int, List<TouchPoint>> GetRecentTouchPoints(Dictionary<int, List<TouchPoint>> touchPoints)
    {
        var ret = new Dictionary<int, List<TouchPoint>>();
        foreach (var points in touchPoints)
        {
            // A finger with no recent points is dropped entirely, so it affects neither the
            // pairing nor the two-versus-more threshold choice. This also guarantees that every
            // list passed on is non-empty.
            var recentPoints = points.Value.Where(x => x.Timestamp.IsWithin(RecentTime)).ToList();
            if (recentPoints.Any())
            {
                ret.Add(points.Key, recentPoints );
            }
        }

        return ret;
    }

    /// <summary>
    /// 将所有的触控轨迹记录中的点两两进行配对。
    /// </summary>
    /// <param name="source">触控点轨迹记录。</param>
    /// <returns>一个轨迹记录的配对。</returns>
    private static List<Tuple<List<TouchPoint>, List<TouchPoint>>> GetEachPair(List<TouchPoint>[] source)
    {
        var ret = new List<Tuple<List<TouchPoint>, List<TouchPoint>>>();
        // This yields n(n−1)/2 unordered pairs. For example, three traces give (0,1), (0,2) and
        // (1,2).
        for (var i = 0; i < source.Length - 1; i++)
        {
            for (var j = i + 1; j < source.Length; j++)
            {
                ret.Add(new Tuple<List<TouchPoint>, List<TouchPoint>>(source[i], source[j]));
            }
        }

        return ret;
    }

    /// <summary>
    /// 判断两根线是否是一个合法的缩放手势。
    /// </summary>
    /// <param name="trace1">手指1划出的轨迹。</param>
    /// <param name="trace2">手指2划出的轨迹。</param>
    /// <param name="minPointCount">最小记录的点数量。</param>
    /// <param name="angle">最小夹角。</param>
    /// <returns>一个bool.</returns>
    private static bool IsTwoPointsScalingGesture(List<TouchPoint> trace1, List<TouchPoint> trace2, int minPointCount, double angle)
    {
        // Rejects the pair when either trace is curved; both fingers must move in a straight
        // line to continue.
        if (!IsLinearTrace(trace1) || !IsLinearTrace(trace2)) return false;

        // Linearity is tested first. A single-point trace passes it, because its loop never runs,
        // and is then rejected here by the point count.
        if (trace1.Count < minPointCount || trace2.Count < minPointCount) return false;
        var vector1 = GetDirectionVector(trace1);
        var vector2 = GetDirectionVector(trace2);
        // Vector.AngleBetween returns a signed angle in degrees, so Abs makes the test
        // direction-free. Fingers moving along (10,0) and (−10,0) are 180° apart and pass. Two
        // fingers moving the same way are 0° apart and fail, which is a pan rather than a pinch.
        if (Math.Abs(Vector.AngleBetween(vector1, vector2)) < angle) return false;
        return true;
    }

    /// <summary>
    /// 判断当前的轨迹点是否笔直。
    /// </summary>
    /// <param name="trace">轨迹点。</param>
    /// <returns>是一根直线则返回true，否则为false。</returns>
    private static bool IsLinearTrace(List<TouchPoint> trace)
    {
        // Every step is compared with the overall start-to-end direction. For the points
        // (0,0),(10,0),(20,10), the overall angle is about 26.6°. The step (10,0) is 26.6° off and
        // the step (10,10) is 18.4° off, both within 30°, so the trace counts as straight.
        var vector = GetDirectionVector(trace);
        for (var i = 0; i < trace.Count - 1; i++)
        {
            var currentVector = trace[i + 1].Position - trace[i].Position;
            if (Math.Abs(Vector.AngleBetween(vector, currentVector)) > MaxLinearAngle) return false;
        }

        return true;
    }

    /// <summary>
    /// 首尾相减得到一个方向向量。
    /// </summary>
    /// <param name="trace">轨迹点。</param>
    /// <returns>添加方向向量。</returns>
    private static Vector GetDirectionVector(List<TouchPoint> trace)
    {
        // Intermediate points are ignored. Only the first and last positions define the direction,
        // and a trace that returns to its start gives a zero vector.
        return trace.Last().Position - trace.First().Position;
    }
}
