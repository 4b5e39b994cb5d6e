/*
 * Snaps the width and height of a rectangle to the sizes of other elements, and reports how far to
 * move the edge lying near point, along with the edges to highlight. Align compares targetBounds
 * with each rect in ElementBoundsList in integer units and keeps the closest widths and heights
 * within AlignThreshold. Point then picks the edge to move: left or right for width, top or bottom
 * for height. An axis whose matching edges are all too far from point reports no change and no
 * guides.
 */
using System;
using System.Linq;
using System.Windows;
using Sytazo.ComponentModel;
using Sytazo.Paint.Features.Mathematics;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features;

public class ElementSizeAligner : LengthAligner
{

    public override AlignResult Align(Rect targetBounds, Point point)
    {
        IntegerPreciseRect currentAlignBounds = PreciseFactory.Convert(targetBounds); // 用于对齐的矩阵
        IntegerPrecisePoint startPoint = PreciseFactory.Convert(point);

        // Each axis narrows its own copy as closer matches appear; currentThreshold keeps the
        // original limit for ties and for the edge test.
        int currentThreshold = (int)PreciseFactory.Convert(AlignThreshold); // 阈值，允许扩大
        int currentHorizontalThreshold = currentThreshold;
        int currentVerticalThreshold = currentThreshold;

        int horizontalTargetLength = currentAlignBounds.Width; // 横向对齐到的位置
        int verticalTargetLength = currentAlignBounds.Height; // 竖向对齐到的位置

        var aligned_widths = new System.Collections.Generic.List<AlignmentLength>();
        var aligned_heights = new System.Collections.Generic.List<AlignmentLength>();

        foreach (IntegerPreciseRect integerPreciseRect in ElementBoundsList)
        {
            // Rects whose top corners or bottom corners coincide are skipped for width matching,
            // and raise an exception when DebuggingProperties.IsDebug is set.
            if (integerPreciseRect.TopLeft.Equals(integerPreciseRect.TopRight) ||
                    integerPreciseRect.BottomLeft.Equals(integerPreciseRect.BottomRight))
            {
                if (DebuggingProperties.IsDebug)
                {
                    throw new InvalidOperationException("仅Debug下抛出，检测到当前画布存在宽或高为0的元素");
                }

                continue;
            }

            // With threshold 8 and a target 105 wide, a rect 100 wide (distance 5) and then one
            // 110 wide (distance 5) both become guides, and 100 stays the target width.
            int offsetWidth = Math.Abs(currentAlignBounds.Width - integerPreciseRect.Width);
            // A strictly closer width replaces the matches. An equal distance adds another guide,
            // but only when that distance is below the threshold and so is a real match.
            if (offsetWidth < currentHorizontalThreshold)
            {
                currentHorizontalThreshold = offsetWidth;
                horizontalTargetLength = integerPreciseRect.Width;
                aligned_widths.Clear(); // 清除之前的横向对齐线
                // Each matched width is marked by that rect's top edge.
                aligned_widths.Add(
                        new AlignmentLength(integerPreciseRect.TopLeft, integerPreciseRect.TopRight,
                                            AlignmentLength.BoundsDirection.Top));
            }
            else if (offsetWidth == currentHorizontalThreshold && offsetWidth < currentThreshold)
            {
                aligned_widths.Add(
                        new AlignmentLength(integerPreciseRect.TopLeft, integerPreciseRect.TopRight,
                                            AlignmentLength.BoundsDirection.Top));
            }
        }

        // Heights follow the same rules, and each match is marked by the rect's left edge.
        foreach (IntegerPreciseRect integerPreciseRect in ElementBoundsList)
        {
            int offsetHeight = Math.Abs(currentAlignBounds.Height - integerPreciseRect.Height);
            if (offsetHeight < currentVerticalThreshold)
            {
                currentVerticalThreshold = offsetHeight;
                verticalTargetLength = integerPreciseRect.Height;
                aligned_heights.Clear(); // 清除之前的纵向对齐线
                aligned_heights.Add(
                        new AlignmentLength(integerPreciseRect.TopLeft, integerPreciseRect.BottomLeft,
                                            AlignmentLength.BoundsDirection.Left));
            }
            else if (offsetHeight == currentVerticalThreshold && offsetHeight < currentThreshold)
            {
                aligned_heights.Add(
                        new AlignmentLength(integerPreciseRect.TopLeft, integerPreciseRect.BottomLeft,
                                            AlignmentLength.BoundsDirection.Left));
            }
        }

        int xLength = 0;
        int yLength = 0;

        // The edge within the original threshold of point decides the sign; the left edge is
        // tested first, so it wins when both are that close.
        if (aligned_widths.Any())
        {
            if (Math.Abs(currentAlignBounds.Left - startPoint.X) < currentThreshold)
            {
                // Moving the left edge by Width minus target gives the target width: width 105 and
                // target 100 give +5.
                xLength = currentAlignBounds.Width - horizontalTargetLength;
                // The rect's own top edge joins the guides next to the matched edges.
                aligned_widths.Add(new AlignmentLength(currentAlignBounds.TopLeft,
                                                       currentAlignBounds.TopRight,
                                                       AlignmentLength.BoundsDirection.Top));
            }
            else if (Math.Abs(currentAlignBounds.Right - startPoint.X) < currentThreshold)
            {
                // For the right edge the sign flips: width 105 and target 100 give -5.
                xLength = horizontalTargetLength - currentAlignBounds.Width;
                aligned_widths.Add(new AlignmentLength(currentAlignBounds.TopLeft,
                                                       currentAlignBounds.TopRight,
                                                       AlignmentLength.BoundsDirection.Top));
            }
            else
            {
                // Neither edge is near point, so the width match is dropped and xLength stays 0.
                aligned_widths.Clear();
            }
        }

        // Heights repeat this with the top and bottom edges, using the rect's left edge as the
        // guide.
        if (aligned_heights.Any())

        {
            if (Math.Abs(currentAlignBounds.Top - startPoint.Y) < currentThreshold)
            {
                yLength = currentAlignBounds.Height - verticalTargetLength;
                aligned_heights.Add(new AlignmentLength(currentAlignBounds.TopLeft,
                                                        currentAlignBounds.BottomLeft,
                                                        AlignmentLength.BoundsDirection.Left));
            }
            else if (Math.Abs(currentAlignBounds.Bottom - startPoint.Y) < currentThreshold)
            {
                yLength = verticalTargetLength - currentAlignBounds.Height;
                aligned_heights.Add(new AlignmentLength(currentAlignBounds.TopLeft,
                                                        currentAlignBounds.BottomLeft,
                                                        AlignmentLength.BoundsDirection.Left));
            }
            else
            {
                aligned_heights.Clear();
            }
        }

        // Lengths go back from integer units to double; widths form the horizontal result and
        // heights the vertical one.
        IntegerPreciseDouble dX = PreciseFactory.Create(xLength);
        IntegerPreciseDouble dY = PreciseFactory.Create(yLength);

        var result = new AlignResult(
            horizontal: new SingleAlignResult(
                dX.ToDouble(),
                data: aligned_widths as System.Collections.Generic.IEnumerable<AlignmentData>),
            vertical: new SingleAlignResult(
                dY.ToDouble(),
                aligned_heights as System.Collections.Generic.IEnumerable<AlignmentData>));

        return result;
    }
}
