/*
 * Builds filled stroke outlines from points that carry widths. get_stroke_polygon returns the
 * outline of one small piece. It also appends that piece to a running merged run kept in MergePoly
 * and recomputes the whole run's outline into WholePoly. GetOutline walks the left offsets, sweeps
 * a half circle around the end, walks back along the right offsets and closes with a half circle
 * around the start. The result is a single closed point loop in screen coordinates, where y points
 * down.
 */
using System.Windows;

namespace Sytazo.Paint.Inks.Shapes;

/// <summary>
/// 由带宽度的点生成笔画的轮廓多边形：两侧按宽度的一半偏移，两端是半圆
/// </summary>
internal static class PolygonGenerator
{
    /// <summary>
    /// 端点半圆的分段数
    /// </summary>
    private const int CapSegmentCount = 8;

    /// <summary>
    /// 合并的一段超过这么多点后另起一段，免得单个轮廓太长
    /// </summary>
    private const int MaxMergedPointCount = 32;

    /// <summary>
    /// 把连续生成的小段合并成一段，<see cref="WholePoly"/> 是合并后这一段的轮廓
    /// </summary>
    public class MergePoly
    {
        /// <summary>
        /// Holds the merged run's points. They are kept between calls on the same MergePoly.
        /// </summary>
        internal List<PointWithWidth> Points { get; } = new List<PointWithWidth>();

        public List<Point> WholePoly { get; internal set; } = new List<Point>();
    }

    /// <summary>
    /// 返回 <paramref name="points"/> 这一小段的轮廓，并把它并入 <paramref name="mergePoly"/>。
    /// 合并的一段太长时另起一段，此时 <paramref name="hasScissored"/> 为 true；第一次调用总是另起一段
    /// </summary>
    public static List<Point> get_stroke_polygon(List<PointWithWidth> points, ref MergePoly mergePoly,
        out bool hasScissored)
    {
        mergePoly ??= new MergePoly();
        List<PointWithWidth> merged = mergePoly.Points;
        // Example: 30 merged points plus a 5-point piece gives 35, which is over 32, so a new run
        // starts. The count is checked before duplicate joining points are dropped.
        hasScissored = merged.Count == 0 || merged.Count + points.Count > MaxMergedPointCount;
        if (hasScissored)
        {
            merged.Clear();
        }

        foreach (PointWithWidth point in points)
        {
            // A piece usually starts where the previous one ended; the shared point is kept once.
            if (merged.Count > 0 && merged[merged.Count - 1].Point == point.Point)
            {
                continue;
            }

            merged.Add(point);
        }

        // The whole outline is rebuilt from every merged point on each call, so the cost grows
        // with the run up to the 32-point limit.
        mergePoly.WholePoly = GetOutline(merged);
        return GetOutline(points);
    }

    /// <summary>
    /// 一条带宽度的折线的轮廓：左侧、终点半圆、右侧反向、起点半圆
    /// </summary>
    internal static List<Point> GetOutline(IReadOnlyList<PointWithWidth> points)
    {
        var outline = new List<Point>();
        if (points.Count == 0)
        {
            return outline;
        }

        if (points.Count == 1)
        {
            // A single point becomes a full circle with 16 segments. The final point lands back on
            // angle 0, which closes the loop.
            AddArc(outline, points[0].Point, points[0].Width / 2, 0, 2 * Math.PI, 2 * CapSegmentCount);
            return outline;
        }

        var left = new List<Point>(points.Count);
        var right = new List<Point>(points.Count);
        for (int i = 0; i < points.Count; i++)
        {
            Vector normal = GetNormal(points, i);
            double halfWidth = points[i].Width / 2;
            left.Add(points[i].Point + normal * halfWidth);
            right.Add(points[i].Point - normal * halfWidth);
        }

        outline.AddRange(left);
        PointWithWidth end = points[points.Count - 1];
        double endAngle = Angle(GetNormal(points, points.Count - 1));
        // The arc runs from the normal's angle through the forward direction to the opposite side.
        // It begins at the last left point, which is excluded, and ends on the last right point.
        AddArc(outline, end.Point, end.Width / 2, endAngle, endAngle + Math.PI, CapSegmentCount);
        for (int i = right.Count - 1; i >= 0; i--)
        {
            outline.Add(right[i]);
        }

        PointWithWidth start = points[0];
        // The reversed normal starts the start cap at the first right point and sweeps behind the
        // start to end back on the first left point.
        double startAngle = Angle(-GetNormal(points, 0));
        AddArc(outline, start.Point, start.Width / 2, startAngle, startAngle + Math.PI, CapSegmentCount);
        return outline;
    }

    /// <summary>
    /// 第 i 个点处的左侧单位法向量，方向取前后两个点的连线；重合的点没有方向时取 (0, -1)
    /// </summary>
    private static Vector GetNormal(IReadOnlyList<PointWithWidth> points, int i)
    {
        // At either end the neighbour is the point itself, so the direction there comes from one
        // segment only.
        Point before = points[Math.Max(i - 1, 0)].Point;
        Point after = points[Math.Min(i + 1, points.Count - 1)].Point;
        Vector direction = after - before;
        if (direction.Length < 1e-9)
        {
            return new Vector(0, -1);
        }

        direction.Normalize();
        // Rotates the direction a quarter turn. Example: moving right (1,0) gives (0,-1), which is
        // up on screen and to the left of travel.
        return new Vector(direction.Y, -direction.X);
    }

    private static double Angle(Vector vector) => Math.Atan2(vector.Y, vector.X);

    /// <summary>
    /// 加入圆弧上的点（不含起点，含终点）
    /// </summary>
    private static void AddArc(List<Point> outline, Point center, double radius, double from, double to, int segmentCount)
    {
        for (int i = 1; i <= segmentCount; i++)
        {
            // Example: from 0 to π in 8 segments places points at π/8, 2π/8 and so on up to π.
            double angle = from + (to - from) * i / segmentCount;
            outline.Add(new Point(center.X + radius * Math.Cos(angle), center.Y + radius * Math.Sin(angle)));
        }
    }
}
