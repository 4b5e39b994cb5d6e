/*
 * Supplies the slide's two center lines as the fixed group for the PositionAligner prepare step.
 * Bounds-based alignment against that group is handed to ElementCenterAligner.Align with the
 * current threshold.
 */
using System.Collections.Generic;
using System.Windows;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
    /// <summary>
    ///     与当前画板的中心进行对齐
    /// </summary>
    public class SlideCenterAligner : PositionAligner
    {
        /// <inheritdoc />
        protected override AlignmentLineGroup ComputeAlignmentsOverride(Slide slide,
            IEnumerable<Element> leftElements)
        {
            //中心线的终点坐标计算
            var actualWidth = (int) PreciseFactory.Convert(slide.ActualWidth);
            var actualHeight = (int) PreciseFactory.Convert(slide.ActualHeight);

            //画板中心的坐标
            //水平中线的位置
            var centerY = actualHeight / 2;

            //垂直中线的位置
            var centerX = actualWidth / 2;

            // Integer division truncates odd sizes: a converted width of 1921 puts the vertical
            // center line at 960. Each line spans the full converted width or height of the slide.
            var alignmentLines = new[]
            {
                new AlignmentLine(PreciseFactory.Create(0, centerY), PreciseFactory.Create(actualWidth, centerY)),
                new AlignmentLine(PreciseFactory.Create(centerX, 0), PreciseFactory.Create(centerX, actualHeight))
            };

            return new AlignmentLineGroup(alignmentLines);
        }

        /// <inheritdoc />
        public override AlignResult Align(Rect bounds)
        {
            // This uses the group built in the latest prepare, so prepare must run before this
            // call.
            return ElementCenterAligner.Align(AlignmentLineGroup, AlignThreshold, bounds);
        }
    }
}
