/*
 * Snaps a rectangle's width and height, while one of its edges is dragged, to the sizes of the
 * rectangles in ElementBoundsList. Each axis is scanned on its own for the closest size within
 * AlignThreshold. Every tying rectangle's top edge (for width) or left edge (for height) is
 * collected. The dragged edge, found from point, decides the sign of the offset, and the target's
 * own edge is added to the reported lengths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Sytazo.Mathematics;

namespace Sytazo.Paint
{
    /// <summary>
    /// 使指定的元素和其他元素的大小（尺寸）对齐。
    /// </summary>
    public class ElementSizeAligner : LengthAligner
    {
        public override AlignResult Align(Rect targetBounds, Point point)
        {
            // 新的补偿阈值
            var horThreshold = AlignThreshold;
            var verThreshold = AlignThreshold;

            // 最小偏移量
            var offsetWidth = targetBounds.Width;
            // The matched sizes start as the current ones; without a match the lists stay empty
            // and the offsets stay 0.
            var offsetHeight = targetBounds.Height;

            var horLength = new List<AlignmentLength>();
            var verLength = new List<AlignmentLength>();

            foreach (var bounds in ElementBoundsList)
            {
                double d = RoundAbs(targetBounds.Width, bounds.Width);
                // A size wins only if it beats the best by more than AlignTolerance, and the list
                // then restarts with that rectangle's top edge. Sizes within AlignTolerance of the
                // best join the list.
                if (d < horThreshold - AlignTolerance)
                {
                    horThreshold = d;
                    offsetWidth = bounds.Width;

                    horLength.Clear();
                    horLength.Add(new AlignmentLength(bounds.TopLeft, bounds.TopRight, AlignmentLength.BoundsDirection.Top));
                }
                else if (Math.Abs(d - horThreshold) <= AlignTolerance)
                {
                    horLength.Add(new AlignmentLength(bounds.TopLeft, bounds.TopRight, AlignmentLength.BoundsDirection.Top));
                }
            }

            foreach (var bounds in ElementBoundsList)
            {
                double d = RoundAbs(targetBounds.Height, bounds.Height);
                if (d < verThreshold - AlignTolerance)
                {
                    verThreshold = d;
                    offsetHeight = bounds.Height;

                    verLength.Clear();
                    verLength.Add(new AlignmentLength(bounds.TopLeft, bounds.BottomLeft, AlignmentLength.BoundsDirection.Left));
                }
                else if (Math.Abs(d - verThreshold) <= AlignTolerance)
                {
                    verLength.Add(new AlignmentLength(bounds.TopLeft, bounds.BottomLeft, AlignmentLength.BoundsDirection.Left));
                }
            }

            double offsetX = 0, offsetY = 0;

            // 补偿偏移量

            if (horLength.Any())
            {
                // 移动的是左或右边
                var left = Sytazo.Mathematics.Nearly.Equals(targetBounds.Left, point.X, AlignThreshold);
                // Left is tested first, so when point is near both edges the left edge wins. When
                // point is near neither edge, the width match is dropped.
                var right = Sytazo.Mathematics.Nearly.Equals(targetBounds.Right, point.X, AlignThreshold);
                if (left)
                {
                    // A width of 97 matched to 100 gives offsetX = -3 when the left edge is
                    // dragged and +3 for the right edge. Either way, adding the offset to the
                    // dragged edge's X yields a width of 100.
                    offsetX = targetBounds.Width - offsetWidth;
                    // The target's own top edge is reported along with the matches.
                    horLength.Add(new AlignmentLength(targetBounds.TopLeft, targetBounds.TopRight, AlignmentLength.BoundsDirection.Top));
                }
                else if (right)
                {
                    offsetX = offsetWidth - targetBounds.Width;
                    horLength.Add(new AlignmentLength(targetBounds.TopLeft, targetBounds.TopRight, AlignmentLength.BoundsDirection.Top));
                }
                else
                {
                    horLength.Clear();
                }
            }

            if (verLength.Any())
            {
                // 移动的是上或下边
                var top = Sytazo.Mathematics.Nearly.Equals(targetBounds.Top, point.Y, AlignThreshold);
                // Heights follow the same rule with top tested before bottom: a top-edge drag
                // gives the height minus the matched height, and a bottom-edge drag gives the
                // reverse.
                var bottom = Sytazo.Mathematics.Nearly.Equals(targetBounds.Bottom, point.Y, AlignThreshold);
                if (top)
                {
                    offsetY = (targetBounds.Height - offsetHeight);
                    verLength.Add(new AlignmentLength(targetBounds.TopLeft, targetBounds.BottomLeft, AlignmentLength.BoundsDirection.Left));
                }
                else if (bottom)
                {
                    offsetY = (offsetHeight - targetBounds.Height);
                    verLength.Add(new AlignmentLength(targetBounds.TopLeft, targetBounds.BottomLeft, AlignmentLength.BoundsDirection.Left));
                }
                else
                {
                    verLength.Clear();
                }
            }

            return new AlignResult(new SingleAlignResult((offsetX), horLength),
                                   new SingleAlignResult((offsetY), verLength));
        }
    }
}
