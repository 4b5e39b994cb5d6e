/*
 * Decides whether a freehand stroke is close enough to a straight segment and, if so, returns that
 * segment. TryRecognizeLine first rejects non-finite input and merges jittery consecutive points.
 * It then fits an axis through the centroid using a 2D principal-component angle. The stroke is
 * measured against that axis by its extent along it, its distance from it, its path length and its
 * backward travel, with tolerances that loosen linearly as the stroke gets longer. The returned
 * endpoints are the extreme projections onto the axis, ordered from the stroke's start toward its
 * end.
 */
using System.Windows;

namespace Sytazo.Paint.Inks.InkRecognizerWinRT;

internal readonly record struct RecognizedLine(Point Start, Point End);

internal static class CurveRecognizer
{
    /// <summary>
    /// Compared against a squared length, so points within 0.5 units of the last kept point count
    /// as duplicates.
    /// </summary>
    private const double DuplicatePointDistance = 0.25;
    /// <summary>
    /// Strokes shorter than this along the axis, or between their endpoints, are rejected. Between
    /// this and MaxAcceptedLength the tolerances are interpolated, and beyond it they stay at their
    /// loosest.
    /// </summary>
    private const double MinAcceptedLength = 20;
    private const double MaxAcceptedLength = 500;

    /// <summary>
    /// 识别接近直线的笔画。
    /// 使用主轴方向上的偏离误差作为直线度量，并以线段长度自适应放宽噪声容忍度。
    /// </summary>
    internal static bool TryRecognizeLine(
        IReadOnlyList<Point> strokePoints,
        out RecognizedLine line)
    {
        line = default;
        if (strokePoints.Count < 2)
        {
            return false;
        }

        // Returns an empty list when any coordinate is NaN or infinite, which the count check
        // below turns into false.
        List<Point> points = RemoveDuplicatePoints(strokePoints);
        if (points.Count < 2)
        {
            return false;
        }

        Point centroid = GetCentroid(points);
        Vector direction = GetPrincipalDirection(points, centroid);
        if (direction.LengthSquared < double.Epsilon)
        {
            return false;
        }

        // The principal axis has no inherent sign. Pointing it from the first toward the last
        // point makes projections grow in the drawing direction, which the backtrack measure and
        // the Start/End order depend on.
        if (Vector.Multiply(points[^1] - points[0], direction) < 0)
        {
            direction = -direction;
        }

        double minProjection = double.PositiveInfinity;
        double maxProjection = double.NegativeInfinity;
        double reversal = 0;
        double maximumReversal = 0;
        double perpendicularErrorSquaredSum = 0;
        double maximumPerpendicularError = 0;
        double pathLength = 0;
        double projection = 0;

        for (int i = 0; i < points.Count; i++)
        {
            Vector offset = points[i] - centroid;
            double pointProjection = Vector.Multiply(offset, direction);
            minProjection = Math.Min(minProjection, pointProjection);
            maxProjection = Math.Max(maxProjection, pointProjection);

            // Because direction is a unit vector, the absolute cross product is the point's
            // distance from the axis through the centroid.
            double perpendicularError = Math.Abs(Vector.CrossProduct(offset, direction));
            perpendicularErrorSquaredSum += perpendicularError * perpendicularError;
            maximumPerpendicularError = Math.Max(maximumPerpendicularError, perpendicularError);

            if (i == 0)
            {
                projection = pointProjection;
                continue;
            }

            double step = (points[i] - points[i - 1]).Length;
            pathLength += step;

            // Any decrease in projection since the previous point counts as backward travel; both
            // the total and the largest single step are limited below.
            double backtrack = projection - pointProjection;
            if (backtrack > 0)
            {
                reversal += backtrack;
                maximumReversal = Math.Max(maximumReversal, backtrack);
            }

            projection = pointProjection;
        }

        double projectedLength = maxProjection - minProjection;
        double endpointDistance = (points[^1] - points[0]).Length;
        if (projectedLength < MinAcceptedLength || endpointDistance < MinAcceptedLength)
        {
            return false;
        }

        // Maps the projected length from 20..500 onto 0..1 and clamps it. Example: a length of 260
        // gives 0.5, so the limits become max deviation 8.75, RMS 4.5, path ratio 1.185, reversal
        // ratio 0.07 and single reversal 7.5.
        double strokeProgress = Math.Max(0, Math.Min(1, (projectedLength - MinAcceptedLength) / (MaxAcceptedLength - MinAcceptedLength)));
        double maximumAllowedPerpendicularError = Lerp(3.5, 14, strokeProgress);
        double maximumAllowedRmsPerpendicularError = Lerp(2, 7, strokeProgress);
        double maximumPathLengthRatio = Lerp(1.12, 1.25, strokeProgress);
        double maximumReversalRatio = Lerp(0.04, 0.10, strokeProgress);
        double maximumAllowedReversal = Lerp(3, 12, strokeProgress);
        double rmsPerpendicularError = Math.Sqrt(perpendicularErrorSquaredSum / points.Count);

        // Comparing path length with both the endpoint distance and the axis extent catches
        // wiggles and hooks that stay near the axis; exceeding any one limit rejects the stroke.
        if (maximumPerpendicularError > maximumAllowedPerpendicularError ||
            rmsPerpendicularError > maximumAllowedRmsPerpendicularError ||
            pathLength / endpointDistance > maximumPathLengthRatio ||
            pathLength / projectedLength > maximumPathLengthRatio ||
            reversal / projectedLength > maximumReversalRatio ||
            maximumReversal > maximumAllowedReversal)
        {
            return false;
        }

        // The endpoints are rebuilt on the fitted axis rather than taken from the raw stroke, so
        // the result is exactly straight and spans the whole projected extent.
        line = new RecognizedLine(
            centroid + direction * minProjection,
            centroid + direction * maxProjection);
        return true;

        static double Lerp(double start, double end, double progress) => start + (end - start) * progress;
    }

    /// <summary>
    /// 合并连续静止输入点，避免过近点影响方差和方向向量。
    /// </summary>
    private static List<Point> RemoveDuplicatePoints(IReadOnlyList<Point> strokePoints)
    {
        List<Point> points = new(strokePoints.Count);
        Point anchor = default;
        // anchor stays at the first point of the current cluster. Later nearby points overwrite
        // the last entry but don't move the anchor, so drift is measured from where the cluster
        // began while the list keeps the latest position.
        foreach (Point point in strokePoints)
        {
            if (double.IsNaN(point.X) || double.IsInfinity(point.X) || double.IsNaN(point.Y) || double.IsInfinity(point.Y))
            {
                return new List<Point>();
            }

            if (points.Count == 0 ||
                (point - anchor).LengthSquared >= DuplicatePointDistance)
            {
                points.Add(point);
                anchor = point;
            }
            else
            {
                points[^1] = point;
            }
        }

        return points;
    }

    private static Point GetCentroid(IReadOnlyList<Point> points)
    {
        double x = 0;
        double y = 0;
        foreach (Point point in points)
        {
            x += point.X;
            y += point.Y;
        }

        // The only caller passes at least two points, so the count is never zero here.
        return new Point(x / points.Count, y / points.Count);
    }

    /// <summary>
    /// 对二维散点图做主成分分析，返回贡献率最高的方向。
    /// </summary>
    private static Vector GetPrincipalDirection(IReadOnlyList<Point> points, Point centroid)
    {
        double xx = 0;
        double xy = 0;
        double yy = 0;

        foreach (Point point in points)
        {
            double dx = point.X - centroid.X;
            double dy = point.Y - centroid.Y;
            xx += dx * dx;
            xy += dx * dy;
            yy += dy * dy;
        }

        // 协方差矩阵 2x2 对称矩阵，特征值为 (xx + yy ± sqrt((xx − yy)² + 4·xy²)) / 2。
        double angle = 0.5 * Math.Atan2(2 * xy, xx - yy);
        // Half of atan2(2xy, xx − yy) is the orientation of the eigenvector with the larger
        // eigenvalue. For example, points on y = x give xx = yy and xy > 0, so the angle is π/4.
        // The result is a unit vector with an arbitrary sign.
        return new Vector(Math.Cos(angle), Math.Sin(angle));
    }
}
