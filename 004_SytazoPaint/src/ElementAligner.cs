/*
 * Produces edge and center alignment for element positions by running two sub-aligners over the
 * same stationary elements and choosing which result to report on each axis.
 * ComputeAlignmentsOverride must run first, through PrepairCore, because Align(Rect) reads the two
 * line groups it stores.
 */
using System.Linq;
using System.Windows;
using Sytazo.Windows;

namespace Sytazo.Paint
{
    /// <summary>
    /// 以 <see cref="Element"/> 为对齐目标的基准共存在修改时的辅助线获取器。
    /// </summary>
    public class ElementAligner : PositionAligner
    {
        /// <summary>
        /// 贴边对齐使用的辅助线生成器。
        /// </summary>
        private readonly ElementBoundsAligner _boundsAligner;

        /// <summary>
        /// 中心线对齐使用的辅助线生成器。
        /// </summary>
        private readonly ElementCenterAligner _centerAligner;

        /// <summary>
        /// This field is filled by ComputeAlignmentsOverride and read by Align(Rect), and it stays
        /// null until the first preparation.
        /// </summary>
        private AlignmentLineGroup _boundsGroup;

        private AlignmentLineGroup _centerGroup;

        /// <summary>
        /// 初始化 <see cref="ElementAligner"/> 类的新实例。
        /// </summary>
        public ElementAligner()
        {
            this._boundsAligner = new ElementBoundsAligner();
            this._centerAligner = new ElementCenterAligner();
        }

        /// <summary>
        /// 参考当前页面修改时状态容器中的所有元素的位置信息和几何形状生成定位辅助线。
        /// </summary>
        ///
        /// <param name="slide">
        /// 当前正在编辑的页面。
        /// </param>
        /// <param name="leftElements">
        /// 定位后将保持原位置的元素列表。
        /// </param>
        /// 
        /// <returns>
        /// 生成辅助线的数据对象 <see cref="AlignmentLineGroup"/>。
        /// </returns>
        protected override AlignmentLineGroup ComputeAlignmentsOverride(Slide slide, System.Collections.Generic.IEnumerable<Element> leftElements)
        {
            // The elements are materialized once so both sub-aligners see the same set without the
            // filtered sequence being enumerated twice.
            var elements = leftElements as Element[] ?? leftElements.ToArray();

            // Both sub-aligners receive an empty set of moving elements, so their guides come only
            // from the stationary elements.
            this._boundsAligner.Prepair(slide, elements, new Element[0]);
            this._centerAligner.Prepair(slide, elements, new Element[0]);

            this._boundsGroup = this._boundsAligner.AlignmentLineGroup;
            this._centerGroup = this._centerAligner.AlignmentLineGroup;

            // Only the edge group becomes this aligner's AlignmentLineGroup, so the inherited
            // point Align snaps to edge lines alone.
            return this._boundsGroup;
        }

        /// <summary>
        /// 参考由 <see cref="PositionAligner.PrepairCore(Sytazo.Paint.Slide,System.Collections.Generic.ICollection{Sytazo.Paint.Element},System.Collections.Generic.ICollection{Sytazo.Paint.Element})"/> 准备的辅助线定位指定的矩形
        /// 区域，然后产生平移这个矩形区域的对齐辅助线数据。
        /// </summary>
        ///
        /// <param name="bounds">
        /// 用于计算的坐标范围，不能为空。
        /// </param>
        /// <returns>
        /// <see cref="AlignResult"/> 的一个实例，该实例用于指定对齐后元素相对于原尺寸的偏移量并包含了产生的辅助线信息。如果无法进行对
        /// 齐，指定的矩形将保持不动；如果此时发生了平移，仍然不能确定任意一个方向进行了对齐。
        /// </returns>
        public override AlignResult Align(Rect bounds)
        {
            var boundAlign = ElementBoundsAligner.Align(this._boundsGroup, AlignThreshold, bounds);
            var centerAlign = ElementCenterAligner.Align(this._centerGroup, AlignThreshold, bounds);

            var horizontalResult = boundAlign.Horizontal;
            var verticalResult = boundAlign.Vertical;

            // On each axis the center result replaces the edge result when only the center
            // aligned, or when both aligned and the center produced at least as many data items,
            // so a tie goes to center. Example: edge with 1 item and center with 2 gives center;
            // edge with 2 and center with 1 keeps edge.
            if (((boundAlign.Horizontal.IsAligned && centerAlign.Horizontal.IsAligned &&
                  boundAlign.Horizontal.AlignmentData.Count <= centerAlign.Horizontal.AlignmentData.Count) ||
                 (!boundAlign.Horizontal.IsAligned && centerAlign.Horizontal.IsAligned)))
            {
                horizontalResult = centerAlign.Horizontal;
            }

            if (((boundAlign.Vertical.IsAligned && centerAlign.Vertical.IsAligned &&
                  boundAlign.Vertical.AlignmentData.Count <= centerAlign.Vertical.AlignmentData.Count) ||
                 (!boundAlign.Vertical.IsAligned && centerAlign.Vertical.IsAligned)))
            {
                verticalResult = centerAlign.Vertical;
            }

            return new AlignResult(horizontalResult, verticalResult);
        }
    }
}
