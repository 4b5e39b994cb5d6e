/*
 * Draws a hard-pen stroke in segments of SegmentPointCount points, redrawing only the current
 * segment so long strokes do not repaint every earlier point.
 */
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 硬笔落笔中的笔迹.
    /// </summary>
    public class HardPenDynamicInk : SegmentedRenderingDynamicInk
    {
        public HardPenDynamicInk(UIElement adornedElement, BoardState state) : this(adornedElement, CreateDrawingAttributes(state))
        {
        }

        /// <summary>
        /// 创建硬笔笔迹.
        /// </summary>
        public HardPenDynamicInk(UIElement adornedElement, DrawingAttributes drawingAttributes) : base(adornedElement, drawingAttributes)
        {
            SegmentPointCount = 20;
        }

        protected override void OnAppendPoint(StylusPoint point, bool isLastPoint)
        {
            // With 20 points, the 21st point closes the full segment before CreateNewVisual runs
            // and is added again below, so neighbouring segments share it and join without a gap.
            if (CurrentStrokeVisual.PointCount == SegmentPointCount)
            {
                CurrentStrokeVisual.Add(point);
                CurrentStrokeVisual.Redraw();
                CreateNewVisual();
            }

            Points.Add(point);
            CurrentStrokeVisual.Add(point);
            if (isLastPoint)
            {
                CurrentStrokeVisual.Redraw();
            }
        }
    }
}
