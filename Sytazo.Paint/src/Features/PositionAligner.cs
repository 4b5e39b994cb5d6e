/*
 * Snaps a dragged point onto fixed alignment lines. Prepare passes the slide and its visible,
 * hit-testable static elements to ComputeAlignmentsOverride, and keeps the returned group for
 * later Align calls. The base version returns an empty group, so nothing snaps unless a subclass
 * supplies lines. Align snaps Y to the nearest horizontal line and X to the nearest vertical line,
 * and cancels a snap when the bounds are too thin on that axis. It returns the offsets together
 * with the matched lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
    /// <summary>
    ///     位置对齐器的基类。
    /// </summary>
    public abstract class PositionAligner : AlignerBase
    {
        /// <summary>
        ///     获取一个相应 Slide 中的固定对齐线群组。
        /// </summary>
        protected AlignmentLineGroup AlignmentLineGroup { get; private set; }

        /// <inheritdoc />
        protected sealed override void PrepairCore(Slide slide, ICollection<Element> staticElements,
            ICollection<Element> operatingElements)
        {
            AlignmentLineGroup = ComputeAlignmentsOverride(slide, staticElements.Where(x => x.IsVisible && x.IsHitTestVisible));
        }

        /// <summary>
        /// 计算指定元素的对齐线群组。
        /// </summary>
        /// <param name="slide">当前Data对象</param>
        /// <param name="leftElements">剩余元素</param>
        /// <returns>对齐线群组。</returns>
        protected virtual AlignmentLineGroup ComputeAlignmentsOverride(Slide slide, IEnumerable<Element> leftElements)
        {
            return new AlignmentLineGroup(Enumerable.Empty<AlignmentLine>());
        }

        /// <inheritdoc />
        public sealed override AlignResult Align(Rect bounds, Point point)
        {
            // Every comparison below works on these truncated integers, so distances and tolerance
            // are measured in the converted scale rather than in raw doubles.
            var intLeft = (int) PreciseFactory.Convert(bounds.Left);
            var intTop = (int) PreciseFactory.Convert(bounds.Top);
            var intRight = (int) PreciseFactory.Convert(bounds.Right);
            var intBottom = (int) PreciseFactory.Convert(bounds.Bottom);
            var xPos = (int) PreciseFactory.Convert(point.X);
            var yPos = (int) PreciseFactory.Convert(point.Y);
            var tolerance = (int) PreciseFactory.Convert(AlignThreshold);

            var newX = xPos;
            var newY = yPos;

            // Because the minimum starts at the tolerance, a line counts only when it is strictly
            // closer than that. On a tie the earlier line in sorted order is kept. Example:
            // tolerance 5, lines at 97 and 103, yPos 100: 97 wins with distance 3, and 103 is not
            // taken.
            var minDisY = tolerance;
            AlignmentLine alignLine = null;
            foreach (var handle in AlignmentLineGroup.HorizontalLines)
            {
                var intPosition = (int) handle.Position;
                var dis = Math.Abs(intPosition - yPos);
                if (dis < minDisY)
                {
                    minDisY = dis;
                    newY = intPosition;
                    alignLine = new AlignmentLine(handle.PointMin, handle.PointMax);
                }
            }

            var minDisX = tolerance;
            AlignmentLine alignLine2 = null;
            foreach (var handle in AlignmentLineGroup.VerticalLines)
            {
                var intPosition = (int) handle.Position;
                var dis = Math.Abs(intPosition - xPos);
                if (dis < minDisX)
                {
                    minDisX = dis;
                    newX = intPosition;
                    alignLine2 = new AlignmentLine(handle.PointMin, handle.PointMax);
                }
            }

            //处理线段将容器分成等宽等高的几部分，该线段不需要显示
            if (Math.Abs(intTop - yPos) < tolerance && Math.Abs(intBottom - yPos) < tolerance)
            {
                // When both the top and bottom edges lie within tolerance of the point, the Y snap
                // is undone. Example: tolerance 5, top 100, bottom 103, yPos 101 gives distances 1
                // and 2, so newY returns to 101 and no line is reported.
                newY = yPos;
                alignLine = null;
            }

            if (Math.Abs(intLeft - xPos) < tolerance && Math.Abs(intRight - xPos) < tolerance)
            {
                newX = xPos;
                alignLine2 = null;
            }

            //计算出来的偏移量应该是纯位置偏移，不能受缩放等其他因素的影响
            var xOffset = PreciseFactory.Create(newX - xPos);
            var yOffset = PreciseFactory.Create(newY - yPos);

            var x = xOffset.ToDouble();
            var y = yOffset.ToDouble();
            var result = new AlignResult(
                new SingleAlignResult(x, alignLine2 == null ? Enumerable.Empty<AlignmentLine>() : new[] {alignLine2}),
                new SingleAlignResult(y, alignLine == null ? Enumerable.Empty<AlignmentLine>() : new[] {alignLine}));
            // Applying this result to a point adds the computed offset to it.
            result.SetApplyMethod<Point>((r, p) => p + r.Offset);
            return result;
        }
    }
}
