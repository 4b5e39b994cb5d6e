/*
 * Snaps a resized element's width or height to the aspect ratio the element reports about itself.
 * Prepare keeps the element only when exactly one is selected and its rotation is close to a
 * multiple of 90 degrees, then reads the ratio through IAlignmentSelfAspectRatio. Align computes
 * the size that ratio implies and accepts it when it is near enough. It turns the change into an
 * offset only for the edge the point is on, and returns one guide per axis when anything changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Mathematics;

namespace Sytazo.Paint.Features
{
    /// <summary>
    ///     根据元素自身的对齐边线进行元素间的对齐
    /// </summary>
    public sealed class SelfSizeAligner : AlignerBase
    {
        // 用于对齐的Element需要实现 <see cref="IAlignmentSelfAspectRatio"/> 接口
        private Element _element;
        /// <summary>
        /// This is default(Size) when the element supplies no ratio. A 0 by 0 ratio then makes
        /// the divisions in Align give NaN, and NaN fails every comparison, so nothing snaps.
        /// </summary>
        private Size _selfWhRatio;

        protected override void PrepairCore(Slide slide, ICollection<Element> staticElements,
            ICollection<Element> operatingElements)
        {
            // 暂时仅对选中1个元素时才进行对齐处理
            _element = operatingElements.Count == 1 ? operatingElements.First() : null;

            // 当前的选择的元素为空，则不需要继续进行对齐处理
            if (_element == null)
            {
                return;
            }

            // 旋转角度不为90的倍数，则不需要继续进行对齐处理
            if (Math.Abs(_element.Rotation % 90) > 0.1 && Math.Abs(_element.Rotation % 90) < 90 - 0.1)
            {
                // Rotation % 90 keeps the sign of the rotation, so Abs is needed. Remainders
                // within 0.1 of 0 or of 90 count as aligned. Example: 180.05 leaves 0.05 and is
                // kept, while 45 leaves 45 and is dropped.
                _element = null;
                return;
            }

            // 元素提供自身比例时，向自身比例进行对齐
            _selfWhRatio = (_element as IAlignmentSelfAspectRatio)?.SelfAspectRatio ?? default(Size);
        }

        public override AlignResult Align(Rect bounds, Point point)
        {
            if (_element == null)
            {
                return new AlignResult(new SingleAlignResult(), new SingleAlignResult());
            }

            var xThreshold = AlignThreshold;
            var yThreshold = AlignThreshold;

            var width = bounds.Width;
            var height = bounds.Height;

            var adjustWidth = false;
            var adjustHeight = false;

            // Only the correction that enlarges the box is tried. If the ratio asks for more
            // height than the box has, height grows; otherwise width grows from height. Example:
            // ratio 4 by 3 on bounds 100 by 70 gives 75, which exceeds 70, so height becomes 75
            // when the gap of 5 fits within AlignThreshold minus AlignTolerance.
            var adjustHeightByWidth = bounds.Width * _selfWhRatio.Height / _selfWhRatio.Width;
            if (adjustHeightByWidth > bounds.Height)
            {
                if (Math.Abs(bounds.Height - adjustHeightByWidth) <= xThreshold - AlignTolerance)
                {
                    height = adjustHeightByWidth;
                    adjustHeight = true;
                }
            }
            else
            {
                var adjustWidthByHeight = bounds.Height * _selfWhRatio.Width / _selfWhRatio.Height;
                if (Math.Abs(bounds.Width - adjustWidthByHeight) < yThreshold - AlignTolerance)
                {
                    width = adjustWidthByHeight;
                    adjustWidth = true;
                }
            }

            // 计算 X 和 Y 方向的偏移量
            var xOffset = 0d;
            var yOffset = 0d;
            // An adjustment only takes effect on an edge the point is near. At the left or top
            // edge the offset is negative (70 to 75 at the top gives -5). At the right or bottom
            // edge it is positive. Anywhere else the flag is cleared.
            if (Nearly.Equals(bounds.Left, point.X, AlignThreshold))
            {
                if (adjustWidth) xOffset = bounds.Width - width;
            }
            else if (Nearly.Equals(bounds.Right, point.X, AlignThreshold))
            {
                if (adjustWidth) xOffset = width - bounds.Width;
            }
            else
            {
                adjustWidth = false;
            }

            if (Nearly.Equals(bounds.Top, point.Y, AlignThreshold))
            {
                if (adjustHeight) yOffset = bounds.Height - height;
            }
            else if (Nearly.Equals(bounds.Bottom, point.Y, AlignThreshold))
            {
                if (adjustHeight) yOffset = height - bounds.Height;
            }
            else
            {
                adjustHeight = false;
            }

            // 生成对齐线段内容
            var xAlignmentLines = new AlignmentLength[1];
            var yAlignmentLines = new AlignmentLength[1];

            //对尺寸进行调整后，需要生成调整过后的对齐辅助线的外框，后续视图需要使用该外框来套出选框
            var changed = adjustWidth || adjustHeight;
            if (changed)
            {
                // Both guides are built from the incoming bounds, one along the right edge and one
                // along the top edge, not from the adjusted size.
                xAlignmentLines[0] =
                    new AlignmentLength(bounds.TopRight, bounds.BottomRight, AlignmentLength.BoundsDirection.Right);
                yAlignmentLines[0] = new AlignmentLength(bounds.TopLeft, bounds.TopRight, AlignmentLength.BoundsDirection.Top);
            }

            // When changed is set, both slots have just been filled, so the arrays are kept.
            // Otherwise both become empty.
            xAlignmentLines = xAlignmentLines.Any(x => x == null) || !changed ? new AlignmentLength[0] : xAlignmentLines;
            yAlignmentLines = yAlignmentLines.Any(x => x == null) || !changed ? new AlignmentLength[0] : yAlignmentLines;

            // 返回对齐结果
            return new AlignResult(new SingleAlignResult(xOffset, xAlignmentLines),
                new SingleAlignResult(yOffset, yAlignmentLines));
        }
    }
}
