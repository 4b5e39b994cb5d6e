/*
 * Snaps a moved rectangle's center onto the center lines of other elements, and reports the shift
 * and the guide lines to show. ComputeAlignmentsOverride turns each element's transformed bounds
 * into a horizontal and a vertical line through its center, or a single line for a flat element.
 * It merges lines that share an integer position into one span. Align(Rect) passes
 * AlignmentLineGroup to the static Align. That method compares the rectangle's center with every
 * line in integer units and keeps the nearest lines within the threshold. It then shifts the
 * bounds and widens the kept lines over the moved rectangle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Sytazo.Paint.Features.Mathematics;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features;

public class ElementCenterAligner : PositionAligner
{

    /// <summary>
    /// Exposes the base group inside the assembly; the instance Align below snaps against this same
    /// group.
    /// </summary>
    internal AlignmentLineGroup AlignmentLineGroup => base.AlignmentLineGroup;

    /// <summary>
    /// Builds the snap targets from leftElements; slide is not read here. Lines of one orientation
    /// with the same truncated Position collapse into one line covering the union of their spans,
    /// so spans 0..40 and 60..100 at position 50 become a single line from 0 to 100.
    /// </summary>
    protected override AlignmentLineGroup ComputeAlignmentsOverride(Slide slide,
                                                                    IEnumerable<Element> leftElements)
    {
        IEnumerable<AlignmentLine> allLines = leftElements.SelectMany(GetElementAlignmentLines);
        // 存储垂直线和水平线的范围
        Dictionary<int, (int Start, int End)> verticalLinesMap = new();
        Dictionary<int, (int Start, int End)> horizontalLinesMap = new();

        foreach (AlignmentLine line in allLines)
        {
            // Truncation makes positions such as 10.2 and 10.9 share the key 10.
            int position = (int)line.Position;

            if (line.Orientation == Orientation.Horizontal)
            {
                // Horizontal lines run along X, so the entry keeps the smallest PointMin.X and the
                // largest PointMax.X seen at this position.
                if (verticalLinesMap.TryGetValue(position, out var range))
                {
                    int newStart = Math.Min(line.PointMin.X, range.Start);
                    int newEnd = Math.Max(line.PointMax.X, range.End);
                    verticalLinesMap[position] = (newStart, newEnd);
                }
                else
                {
                    verticalLinesMap[position] = (line.PointMin.X, line.PointMax.X);
                }
            }
            else
            {
                if (horizontalLinesMap.TryGetValue(position, out var range))
                {
                    int newStart = Math.Min(line.PointMin.Y, range.Start);
                    int newEnd = Math.Max(line.PointMax.Y, range.End);
                    horizontalLinesMap[position] = (newStart, newEnd);
                }
                else
                {
                    horizontalLinesMap[position] = (line.PointMin.Y, line.PointMax.Y);
                }
            }
        }

        // 生成最终的垂直线和水平线
        IEnumerable<AlignmentLine> verticalLines = verticalLinesMap
                                                   .Where(x => x.Value.Start != x.Value.End)
                                                   .Select(pair => new AlignmentLine(
                                                               PreciseFactory.Create(pair.Value.Start, pair.Key),
                                                               PreciseFactory.Create(pair.Value.End, pair.Key)));


        IEnumerable<AlignmentLine> horizontalLines =
                horizontalLinesMap
                    .Where(x => x.Value.Start != x.Value.End)
                    .Select(pair => new AlignmentLine(
                                PreciseFactory.Create(pair.Key, pair.Value.Start),
                                PreciseFactory.Create(pair.Key, pair.Value.End)));

        // Entries whose span shrank to one point are dropped before the two sets are joined. The
        // horizontal-orientation map yields lines from (Start, key) to (End, key), the other map
        // from (key, Start) to (key, End).
        return new AlignmentLineGroup(verticalLines.Union(horizontalLines));
    }

    /// <summary>
    /// Yields nothing for invalid or zero-size bounds, one line along a zero-width or zero-height
    /// element, and otherwise its two center lines.
    /// </summary>
    private static IEnumerable<AlignmentLine> GetElementAlignmentLines(Element element)
    {
        Rect bounds = element.GetTransformedAlignmentBounds();

        // 校验 bounds 是否合法
        if (double.IsNaN(bounds.X) || double.IsNaN(bounds.Y) || double.IsNaN(bounds.Width) || double.IsNaN(bounds.Height)
                || double.IsInfinity(bounds.X) || double.IsInfinity(bounds.Y) || double.IsInfinity(bounds.Width)
                || double.IsInfinity(bounds.Height))
        {
            // NaN or infinite bounds would give meaningless integers below, so such an element
            // contributes no lines.
            yield break;
        }

        // Edges are converted to integer precision units and truncated, so every later comparison
        // is exact integer math.
        int left = (int)PreciseFactory.Convert(bounds.Left);
        int top = (int)PreciseFactory.Convert(bounds.Top);
        int right = (int)PreciseFactory.Convert(bounds.Right);
        int bottom = (int)PreciseFactory.Convert(bounds.Bottom);

        int width = right - left;
        int height = bottom - top;

        // 校验 width 和 height 是否为 0
        if (width == 0 && height == 0)
        {
            yield break;
        }

        // A zero-width element is itself a vertical segment and is offered as that segment instead
        // of center lines.
        if (width == 0)
        {
            // 竖直线
            yield return new AlignmentLine(PreciseFactory.Create(left, top), PreciseFactory.Create(left, bottom));
            yield break;
        }

        if (height == 0)
        {
            // 水平线
            yield return new AlignmentLine(PreciseFactory.Create(left, top), PreciseFactory.Create(right, top));
            yield break;
        }

        // Integer division truncates: left 0 and right 101 give xCenter 50.
        int xCenter = (left + right) / 2;
        int yCenter = (top + bottom) / 2;

        // 横线从左到右
        yield return new AlignmentLine(PreciseFactory.Create(left, yCenter), PreciseFactory.Create(right, yCenter));

        // 竖线从上到下
        yield return new AlignmentLine(PreciseFactory.Create(xCenter, top), PreciseFactory.Create(xCenter, bottom));
    }

    public override AlignResult Align(Rect bounds)
    {
        return Align(AlignmentLineGroup, AlignThreshold, bounds);
    }

    /// <summary>
    /// 对齐
    /// </summary>
    public static AlignResult Align(AlignmentLineGroup lineGroup, double threshold, Rect alignBounds)
    {
        // The threshold shrinks to the best distance found, so a later line replaces the match
        // only if it is strictly closer. Example with threshold 10 and center Y 100: a line at 104
        // is taken with shift 4, then a line at 97 replaces it with shift -3.
        IntegerPreciseRect currentAlignBounds = PreciseFactory.Convert(alignBounds); // 用于对齐的矩阵

        // 阈值，允许扩大
        int convertedThreshold = (int)PreciseFactory.Convert(threshold);
        // Each axis narrows its own copy, while convertedThreshold keeps the original limit for
        // the tie check.
        int currentHorizontalThreshold = convertedThreshold;
        int currentVerticalThreshold = currentHorizontalThreshold;

        // 横向对齐到的位置
        int alignToOffset = 0;

        // 竖向对齐到的位置
        int alignToOffsetY = 0;

        // 对齐后，中心点位置
        IntegerPrecisePoint centerPoint = PreciseFactory.Create(
            (currentAlignBounds.Left + currentAlignBounds.Right) / 2,
            (currentAlignBounds.Top + currentAlignBounds.Bottom) / 2);

        // Horizontal lines decide the Y shift and vertical lines the X shift; each list holds only
        // the lines at the current best distance.
        List<AlignmentLine> alignedHorizontalLines = new();
        List<AlignmentLine> alignedVerticalLines = new();

        // 判断水平线
        foreach (AlignmentLine horizontalLine in lineGroup.HorizontalLines)
        {
            int positionY = (int)horizontalLine.Position;
            int offsetY = Math.Abs(positionY - centerPoint.Y); // 计算偏移量
            // A strictly closer line resets the list, which discards the lines gathered for a
            // farther distance.
            if (offsetY < currentVerticalThreshold)
            {
                currentVerticalThreshold = offsetY;
                alignToOffsetY = positionY - centerPoint.Y;
                alignedHorizontalLines.Clear(); // 清除之前的横向对齐线
            }

            // Lines farther than the best are skipped, and so are lines whose distance is not
            // below the original threshold; a line exactly at the threshold never snaps.
            if (offsetY != currentVerticalThreshold || !(offsetY < convertedThreshold))
            {
                continue;
            }

            // A new AlignmentLine is built from the same end points, so widening it below leaves
            // lineGroup's line as it was.
            alignedHorizontalLines.Add(new AlignmentLine(horizontalLine.PointMin, horizontalLine.PointMax));
        }

        // 判断垂直线
        foreach (AlignmentLine verticalLine in lineGroup.VerticalLines)
        {
            int positionX = (int)verticalLine.Position;
            int offsetX = Math.Abs(positionX - centerPoint.X); // 计算偏移量
            if (offsetX < currentHorizontalThreshold)
            {
                currentHorizontalThreshold = offsetX;
                alignToOffset = positionX - centerPoint.X;
                alignedVerticalLines.Clear(); // 清除之前的垂直对齐线
            }

            if (offsetX != currentHorizontalThreshold
                    || !(offsetX < convertedThreshold))
            {
                continue;
            }

            alignedVerticalLines.Add(new AlignmentLine(verticalLine.PointMin, verticalLine.PointMax));
        }

        // With no match both shifts stay 0 and the bounds do not move.
        currentAlignBounds.Offset(alignToOffset, alignToOffsetY);
        centerPoint = PreciseFactory.Create(
            (currentAlignBounds.Left + currentAlignBounds.Right) / 2,
            (currentAlignBounds.Top + currentAlignBounds.Bottom) / 2);

        for (int index = 0; index < alignedHorizontalLines.Count; index++)
        {
            AlignmentLine alignedLine = alignedHorizontalLines[index];
            // Only lines through the moved center are joined with a span across the moved bounds,
            // so the guide reaches the snapped rectangle as well as its targets.
            if ((int)alignedLine.Position == centerPoint.Y)
            {
                alignedLine.Union(new AlignmentLine(PreciseFactory.Create(currentAlignBounds.Left, centerPoint.Y),
                                                    PreciseFactory.Create(currentAlignBounds.Right, centerPoint.Y)));
            }
        }

        for (int index = 0; index < alignedVerticalLines.Count; index++)
        {
            AlignmentLine alignedLine = alignedVerticalLines[index];
            if ((int)alignedLine.Position == centerPoint.X)
            {
                alignedLine.Union(new AlignmentLine(PreciseFactory.Create(centerPoint.X, currentAlignBounds.Top),
                                                    PreciseFactory.Create(centerPoint.X, currentAlignBounds.Bottom)));
            }
        }

        IntegerPreciseDouble dX = PreciseFactory.Create(alignToOffset);
        IntegerPreciseDouble dY = PreciseFactory.Create(alignToOffsetY);

        // The X shift pairs with the vertical guides and the Y shift with the horizontal ones;
        // both are converted back from integer units to double.
        var result = new AlignResult(
            horizontal: new SingleAlignResult(dX.ToDouble(),
                                           alignedVerticalLines as IEnumerable<AlignmentData>),
            vertical: new SingleAlignResult(dY.ToDouble(),
                                           alignedHorizontalLines as IEnumerable<AlignmentData>));

        return result;
    }
}
