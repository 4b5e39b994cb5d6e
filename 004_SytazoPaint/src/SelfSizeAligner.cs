/*
 * Snaps a single element's resize so its width and height match the element's own aspect ratio.
 * PrepairCore records the element and its ratio only when exactly one element is being operated on
 * and it sits at a right angle. Align(Rect, Point) then nudges whichever dimension is close to the
 * ratio and reports the nudge as an offset for the dragged edge, along with dimension markers.
 */
using System;
using System.Linq;
using System.Windows;
using Sytazo.Mathematics;
using Sytazo.Windows;

namespace Sytazo.Paint
{
    /// <summary>
    /// 参考自身的长宽比来生成定位辅助线的获取器。
    /// </summary>
    public sealed class SelfSizeAligner : AlignerBase
    {
        private Element _element;

        private Size _aspectRatio;

        /// <summary>
        /// 参考当前页面修改时状态容器中的所有元素的位置信息和几何形状生成定位辅助线。
        /// </summary>
        ///
        /// <param name="slide">
        /// 当前正在编辑的页面。
        /// </param>
        /// <param name="staticElements">
        /// 定位后将保持原位置的元素列表。
        /// </param>
        /// <param name="operatingElements">
        /// 即将参与定位操作并移动的元素列表。
        /// </param>
        protected override void PrepairCore(Slide slide, System.Collections.Generic.ICollection<Element> staticElements, System.Collections.Generic.ICollection<Element> operatingElements)
        {
            // Zero or several operated elements leave _element null, which makes Align return
            // empty results.
            this._element = operatingElements.Count == 1 ? operatingElements.First() : null;
            if (this._element == null) return;

            // 仅当目标元素正交（角度不存在小数）时执行自身尺寸比对齐计算
            if (Math.Abs(this._element.Rotation % 90) > 0.1)
            {
                // Worked values: a rotation of 180 or -90.05 passes, while 45 is cleared. A
                // rotation of 89.95 leaves a remainder of 89.95 and is cleared as well.
                this._element = null;
                return;
            }

            var obj = (this._element as IAlignmentSelfAspectRatio)?.SelfAspectRatio;
            this._aspectRatio = obj ?? default(Size);
        }

        /// <summary>
        /// 参考由 <see cref="SelfSizeAligner.PrepairCore(Slide,System.Collections.Generic.ICollection{Element},System.Collections.Generic.ICollection{Element})"/> 准备的数据定位指定的矩形
        /// 区域，然后进行缩放并产生使该区域与辅助线重合所需要的偏移量。
        /// </summary>
        ///
        /// <param name="bounds">
        /// 用于计算的坐标范围。如果无法进行固定，该范围将保持空值传递。
        /// </param>
        /// <param name="point">
        /// 用于计算的基准位置点，一般指向鼠标动作的最近坐标点。
        /// </param>
        /// <returns>
        /// <see cref="AlignResult"/> 的一个实例，该实例用于指定对齐后元素相对于原尺寸的偏移量并包含了产生的辅助线信息。如果无法进行对
        /// 齐，指定的矩形将保持不动；如果此时发生了平移，仍然不能确定任意一个方向进行了对齐。
        /// </returns>
        public override AlignResult Align(Rect bounds, Point point)
        {
            if (this._element == null)
            {
                // Both results are empty SingleAlignResults with zero offsets and no data, so
                // IsAligned is false.
                return new AlignResult(new SingleAlignResult(), new SingleAlignResult());
            }

            var horizontalThreshold = AlignThreshold;
            var verticalThreshold = AlignThreshold;

            var w = bounds.Width;
            var h = bounds.Height;

            var resizeWidth = false;
            var resizeHeight = false;

            // 以宽度为基础按比例计算得到的高度
            var ww = bounds.Width * _aspectRatio.Height / _aspectRatio.Width;
            // Only one dimension is ever adjusted. When the width implies a taller shape the
            // height is fitted; otherwise the width is fitted to the height. With a 4:3 ratio,
            // bounds 100 by 74 give ww 75, so a gap of 1 inside AlignThreshold minus
            // AlignTolerance sets h to 75. Bounds 100 by 76 give hh = 76 * 4 / 3 = 101.33, so w
            // becomes 101.33.
            if (ww > bounds.Height)
            {
                // 高度调整值在设定范围内，则进行高度调整
                if (Math.Abs(bounds.Height - ww) <= horizontalThreshold - AlignTolerance)
                {
                    h = ww;
                    resizeHeight = true;
                }
            }
            else
            {
                // 根据高度计算得到的宽度
                var hh = bounds.Height * _aspectRatio.Width / _aspectRatio.Height;
                // 宽度调整值在设定范围内，则进行宽度调整
                if (Math.Abs(bounds.Width - hh) < verticalThreshold - AlignTolerance)
                {
                    w = hh;
                    resizeWidth = true;
                }
            }

            double horizontalOffset = 0;
            double verticalOffset = 0;

            // 水平方向
            if (Nearly.Equals(bounds.Left, point.X, AlignThreshold))
            {
                // 左侧为起点
                if (resizeWidth)
                {
                    // The offset applies to the dragged edge. Fitting a 100-wide rectangle to
                    // 101.33 while dragging its left edge moves that edge by -1.33, widening it
                    // leftward; on the right edge the sign flips to +1.33.
                    horizontalOffset = bounds.Width - w;
                }
            }
            else if (Nearly.Equals(bounds.Right, point.X, AlignThreshold))
            {
                // 右侧为起点
                if (resizeWidth)
                {
                    horizontalOffset = w - bounds.Width;
                }
            }
            else
            {
                // 中心位置
                resizeWidth = false;
            }

            // 垂直方向
            if (Nearly.Equals(bounds.Top, point.Y, AlignThreshold))
            {
                // 上侧为起点
                if (resizeHeight)
                {
                    verticalOffset = bounds.Height - h;
                }
            }
            else if (Nearly.Equals(bounds.Bottom, point.Y, AlignThreshold))
            {
                // 下侧为起点
                if (resizeHeight)
                {
                    verticalOffset = h - bounds.Height;
                }
            }
            else
            {
                // 中心位置
                resizeHeight = false;
            }

            var horizontalLines = new AlignmentLength[1];
            var verticalLines = new AlignmentLength[1];
            // Markers appear when either flag survived the edge checks. Both are placed on the
            // original bounds, one along the right edge and one along the top edge.
            var resized = resizeWidth | resizeHeight;

            if (resized)
            {
                horizontalLines[0] = new AlignmentLength(bounds.TopRight, bounds.BottomRight,
                    AlignmentLength.BoundsDirection.Right);
                verticalLines[0] = new AlignmentLength(bounds.TopLeft, bounds.TopRight,
                    AlignmentLength.BoundsDirection.Top);
            }

            // Without a resize both arrays become empty, and both offsets have stayed 0.
            horizontalLines = horizontalLines.Any(x => x == null) || !resized
                ? new AlignmentLength[0]
                : horizontalLines;
            verticalLines = verticalLines.Any(x => x == null) || !resized ? new AlignmentLength[0] : verticalLines;

            // No apply method is set on this result, so ApplyOffset returns its argument
            // unchanged.
            return new AlignResult(new SingleAlignResult(horizontalOffset, horizontalLines),
                new SingleAlignResult(verticalOffset, verticalLines));
        }
    }
}
