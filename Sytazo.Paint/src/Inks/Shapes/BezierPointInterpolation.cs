/*
 * Produces a sampled quadratic Bézier piece with widths from the last three points. Passing the
 * previous piece's end as lastPoint makes consecutive pieces share that endpoint and join.
 */
using System.Windows;

namespace Sytazo.Paint.Inks.Shapes;

/// <summary>
/// 用二次贝塞尔曲线平滑带宽度的点：每次取最后三个点，以中间点为控制点，
/// 从上一段的终点画到后两点的中点（笔尾画到最后一点），宽度沿曲线线性变化
/// </summary>
internal static class BezierPointInterpolation
{
    /// <summary>
    /// 曲线上相邻两个输出点的大致距离
    /// </summary>
    private const double Step = 2;

    /// <summary>
    /// Caps the output at 65 points however long the control polygon is.
    /// </summary>
    private const int MaxSegmentCount = 64;

    /// <param name="isTail">是否是笔尾，笔尾一直画到最后一个点</param>
    /// <param name="points">至今的点，只用到最后三个</param>
    /// <param name="lastPoint">上一段的终点，为空时从最后三个点的第一个开始</param>
    /// <returns>从起点到终点（都包含）的点</returns>
    public static List<PointWithWidth> bezier_interpolation(bool isTail, IReadOnlyList<PointWithWidth> points,
        PointWithWidth lastPoint)
    {
        int count = points.Count;
        if (count == 0)
        {
            return new List<PointWithWidth>();
        }

        // With one or two points there is no control point, so the piece is a straight pair. With
        // one point and a null lastPoint, that point is returned twice.
        if (count < 3)
        {
            return new List<PointWithWidth> { lastPoint ?? points[0], points[count - 1] };
        }

        PointWithWidth control = points[count - 2];
        PointWithWidth last = points[count - 1];
        PointWithWidth start = lastPoint ?? points[count - 3];
        PointWithWidth end = isTail
            ? last
            : new PointWithWidth((control.X + last.X) / 2, (control.Y + last.Y) / 2, (control.Width + last.Width) / 2);

        // The control polygon's length, start to control to end, approximates the arc length from
        // above.
        double length = (control.Point - start.Point).Length + (end.Point - control.Point).Length;
        // Example: a length of 10 with Step 2 gives 5 segments, so 6 points. A length of 0 still
        // gives 1 segment, which yields start and end only.
        int segmentCount = Math.Max(1, Math.Min(MaxSegmentCount, (int) Math.Ceiling(length / Step)));
        var result = new List<PointWithWidth>(segmentCount + 1) { start };
        for (int i = 1; i < segmentCount; i++)
        {
            double t = (double) i / segmentCount;
            double a = (1 - t) * (1 - t);
            double b = 2 * (1 - t) * t;
            double c = t * t;
            result.Add(new PointWithWidth(
                a * start.X + b * control.X + c * end.X,
                a * start.Y + b * control.Y + c * end.Y,
                start.Width + (end.Width - start.Width) * t));
        }

        result.Add(end);
        return result;
    }
}
