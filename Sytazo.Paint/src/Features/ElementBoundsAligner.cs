/*
 * Builds horizontal and vertical guide lines from the transformed alignment bounds of static
 * elements and snaps a rectangle's edges onto them. Corner points are converted to integer-precise
 * coordinates through the shared factory and grouped by row and column. Each row or column holding
 * more than one distinct coordinate becomes a line from its minimum to its maximum. Align then
 * checks horizontal lines against the rectangle's top and bottom and vertical lines against its
 * left and right, keeping the smallest distance under the threshold on each axis. The static Align
 * takes the line group as an argument, so a composite aligner can run it on a cached group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Paint.Features.Mathematics;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Mathematics;

namespace Sytazo.Paint.Features;

public class ElementBoundsAligner : PositionAligner
{
    /// <summary>
    /// Re-exposes the base class's group as internal so a composite aligner can read it after
    /// preparation.
    /// </summary>
    internal new AlignmentLineGroup AlignmentLineGroup => base.AlignmentLineGroup;

    /// <inheritdoc/>
    protected override AlignmentLineGroup ComputeAlignmentsOverride(Slide slide,
        IEnumerable<Element> leftElements)
    {
        // Distinct drops points shared by several elements before grouping.
        var points = leftElements.SelectMany(x => GetElementAlignmentPoints(x)).Distinct();
        // Keyed by Y, holding the X range of the points on that row; verticalDic does the same
        // keyed by X.
        var horizontalDic = new Dictionary<int, (int min, int max)>();
        var verticalDic = new Dictionary<int, (int min, int max)>();
        foreach (var point in points)
        {
            if (horizontalDic.TryGetValue(point.Y, out var m))
            {
                var min = Math.Min(point.X, m.min);
                var max = Math.Max(point.X, m.max);
                horizontalDic[point.Y] = (min, max);
            }
            else
            {
                horizontalDic[point.Y] = (point.X, point.X);
            }

            if (verticalDic.TryGetValue(point.X, out var n))
            {
                var min = Math.Min(point.Y, n.min);
                var max = Math.Max(point.Y, n.max);
                verticalDic[point.X] = (min, max);
            }
            else
            {
                verticalDic[point.X] = (point.Y, point.Y);
            }
        }

        // A row or column whose min equals its max yields no line. For example, points (0,10),
        // (50,10), (80,10) and (120,10) give one horizontal line at Y 10 running from X 0 to 120.
        var horizontalAlignmentLines = horizontalDic.Where(x => x.Value.min != x.Value.max).Select(pair =>
            new AlignmentLine(PreciseFactory.Create(pair.Value.min, pair.Key),
                PreciseFactory.Create(pair.Value.max, pair.Key)));

        var verticalAlignmentLines = verticalDic.Where(x => x.Value.min != x.Value.max).Select(pair =>
            new AlignmentLine(PreciseFactory.Create(pair.Key, pair.Value.min),
                PreciseFactory.Create(pair.Key, pair.Value.max)));

        return new AlignmentLineGroup(horizontalAlignmentLines.Union(verticalAlignmentLines));
    }

    private static IEnumerable<IntegerPrecisePoint> GetElementAlignmentPoints(Element element)
    {
        var unreliableBounds = element.GetTransformedAlignmentBounds();
        // Bounds with any NaN or infinite part yield no points, so such elements add no guides.
        if (double.IsNaN(unreliableBounds.X)
            || double.IsNaN(unreliableBounds.Y)
            || double.IsNaN(unreliableBounds.Width)
            || double.IsNaN(unreliableBounds.Height)
            || double.IsInfinity(unreliableBounds.X)
            || double.IsInfinity(unreliableBounds.Y)
            || double.IsInfinity(unreliableBounds.Width)
            || double.IsInfinity(unreliableBounds.Height)) yield break;
        var bounds = PreciseFactory.Convert(unreliableBounds);

        // A zero-size bounds gives a single point, which forms a line only together with other
        // elements' points in the same row or column.
        if (bounds is { Width: 0, Height: 0 })
        {
            yield return PreciseFactory.Create(bounds.Left, bounds.Top);
            yield break;
        }

        if (bounds.Width == 0)
        {
            yield return PreciseFactory.Create(bounds.Left, bounds.Top);
            yield return PreciseFactory.Create(bounds.Left, bounds.Bottom);
            yield break;
        }

        // Height counts as zero when Nearly.Equals accepts it against 0 with tolerance 1 in
        // precise units, giving only the top two corners; width gets only the exact zero check
        // above.
        if (Nearly.Equals((double)bounds.Height, 0d, 1d))
        {
            yield return PreciseFactory.Create(bounds.Left, bounds.Top);
            yield return PreciseFactory.Create(bounds.Right, bounds.Top);
            yield break;
        }

        yield return PreciseFactory.Create(bounds.Left, bounds.Top);
        yield return PreciseFactory.Create(bounds.Right, bounds.Top);
        yield return PreciseFactory.Create(bounds.Right, bounds.Bottom);
        yield return PreciseFactory.Create(bounds.Left, bounds.Bottom);
    }

    /// <inheritdoc />
    public override AlignResult Align(Rect bounds)
    {
        return Align(AlignmentLineGroup, AlignThreshold, bounds);
    }

    /// <summary>
    /// 对给定的矩形对齐到最近的对齐线。
    /// </summary>
    /// <param name="lineGroup">对齐线集。</param>
    /// <param name="threshold">对齐阈值。</param>
    /// <param name="alignBounds">应对齐的矩形。</param>
    /// <returns>对齐结果。</returns>
    public static AlignResult Align(AlignmentLineGroup lineGroup, double threshold, Rect alignBounds)
    {
        var preciseBounds = PreciseFactory.Convert(alignBounds);
        // Both min trackers start at the threshold, so only a distance strictly below it is
        // recorded; with no match, dX and dY stay 0.
        var preciseThreshold = (int)PreciseFactory.Convert(threshold);
        var minX = preciseThreshold;
        var minY = preciseThreshold;
        var dX = 0;
        var dY = 0;
        var linesX = new List<AlignmentLine>();
        var linesY = new List<AlignmentLine>();
        foreach (var alignmentLine in lineGroup.HorizontalLines)
        {
            var position = (int)alignmentLine.Position;
            var dTop = Math.Abs(position - preciseBounds.Top);
            if (dTop < minY)
            {
                minY = dTop;
                dY = position - preciseBounds.Top;
                linesX.Clear();
            }
            if (dTop == minY && dTop < preciseThreshold)
            {
                linesX.Add(new AlignmentLine(alignmentLine.PointMin, alignmentLine.PointMax));
            }
            var dBottom = Math.Abs(position - preciseBounds.Bottom);
            if (dBottom < minY)
            {
                minY = dBottom;
                dY = position - preciseBounds.Bottom;
                linesX.Clear();
            }
            if (dBottom == minY && dBottom < preciseThreshold)
            {
                linesX.Add(new AlignmentLine(alignmentLine.PointMin, alignmentLine.PointMax));
            }
        }
        // Vertical lines are matched against left and right in the same way, filling minX, dX and
        // linesY.
        foreach (var alignmentLine in lineGroup.VerticalLines)
        {
            var position = (int)alignmentLine.Position;
            var dLeft = Math.Abs(position - preciseBounds.Left);
            if (dLeft < minX)
            {
                minX = dLeft;
                dX = position - preciseBounds.Left;
                linesY.Clear();
            }
            if (dLeft == minX && dLeft < preciseThreshold)
            {
                linesY.Add(new AlignmentLine(alignmentLine.PointMin, alignmentLine.PointMax));
            }
            var dRight = Math.Abs(position - preciseBounds.Right);
            if (dRight < minX)
            {
                minX = dRight;
                dX = position - preciseBounds.Right;
                linesY.Clear();
            }
            if (dRight == minX && dRight < preciseThreshold)
            {
                linesY.Add(new AlignmentLine(alignmentLine.PointMin, alignmentLine.PointMax));
            }
        }

        // Shifting first lets the loops below compare each matched line with the snapped edges
        // directly.
        preciseBounds = preciseBounds.Offset(dX, dY);

        // Each matched line is passed to Union together with the edge segment of the shifted
        // bounds that lies on it; top is tested before bottom.
        for (var i = 0; i < linesX.Count; i++)
        {
            var item = linesX[i];
            var position = (int)item.Position;
            if (position == preciseBounds.Top)
            {
                item.Union(new AlignmentLine(PreciseFactory.Create(preciseBounds.Left, preciseBounds.Top), PreciseFactory.Create(preciseBounds.Right, preciseBounds.Top)));
            }
            else if (position == preciseBounds.Bottom)
            {
                item.Union(new AlignmentLine(PreciseFactory.Create(preciseBounds.Left, preciseBounds.Bottom), PreciseFactory.Create(preciseBounds.Right, preciseBounds.Bottom)));
            }
        }

        for (var i = 0; i < linesY.Count; i++)
        {
            var item = linesY[i];
            var position = (int)item.Position;
            if (position == preciseBounds.Left)
            {
                item.Union(new AlignmentLine(PreciseFactory.Create(preciseBounds.Left, preciseBounds.Top), PreciseFactory.Create(preciseBounds.Left, preciseBounds.Bottom)));
            }
            else if (position == preciseBounds.Right)
            {
                item.Union(new AlignmentLine(PreciseFactory.Create(preciseBounds.Right, preciseBounds.Top), PreciseFactory.Create(preciseBounds.Right, preciseBounds.Bottom)));
            }
        }

        // Offsets are converted back to doubles. The X result carries the vertical lines and the Y
        // result the horizontal ones, since those are the lines that fix each coordinate.
        var xOffset = PreciseFactory.Create(dX);
        var yOffset = PreciseFactory.Create(dY);
        return new AlignResult(new SingleAlignResult(xOffset.ToDouble(), linesY), new SingleAlignResult(yOffset.ToDouble(), linesX));
    }
}
