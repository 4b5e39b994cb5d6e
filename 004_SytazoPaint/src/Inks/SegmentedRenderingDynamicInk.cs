/*
 * Dynamic ink that renders its stroke across one or more StrokeVisual children, starting with one
 * and adding another each time CreateNewVisual runs. When writing ends, the pieces are joined back
 * into a single static Ink. Drawing attributes come either directly or from the board state, and
 * the ink never takes hit tests. AsStatic walks the children in order, combines their strokes, and
 * turns on FitToCurve only when post-optimization is enabled.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Ink;

namespace Sytazo.Paint.Inks
{
    public abstract class SegmentedRenderingDynamicInk : DynamicInk
    {
        protected SegmentedRenderingDynamicInk(UIElement adornedElement, BoardState state)
            : this(adornedElement, CreateDrawingAttributes(state))
        {
        }

        protected SegmentedRenderingDynamicInk(UIElement adornedElement, DrawingAttributes drawingAttributes)
            : base(adornedElement, drawingAttributes)
        {
            IsHitTestVisible = false;
            CurrentStrokeVisual = new StrokeVisual(DrawingAttributes);
            AddVisual(CurrentStrokeVisual);
            // Default segment size of 500 points.
            SegmentPointCount = 500;
        }

        protected virtual void CreateNewVisual()
        {
            CurrentStrokeVisual = new StrokeVisual(DrawingAttributes);
            AddVisual(CurrentStrokeVisual);
        }

        protected StrokeVisual CurrentStrokeVisual { get; set; }

        public int SegmentPointCount { get; set; }

        public override Element AsStatic()
        {
            var strokes = new List<Stroke>();
            for (int i = 0; i < VisualChildrenCount; i++)
            {
                // Children that are not StrokeVisual are skipped, so only stroke segments reach
                // the combined stroke.
                var visual = GetVisualChild(i) as StrokeVisual;
                if (visual != null)
                {
                    if (IsPostOptimizationEnabled)
                    {
                        // FitToCurve 会拟合出一些贝塞尔控制点外的点，导致出现「写字的时候看见一半间距不太大的断开的线，写完之后连上了」的诡异现象
                        visual.Stroke.DrawingAttributes.FitToCurve = true;
                    }

                    strokes.Add(visual.Stroke);
                }
            }
            var stroke = new CombinedStroke(strokes);
            if (IsPostOptimizationEnabled)
            {
                // FitToCurve 会拟合出一些贝塞尔控制点外的点，导致出现「写字的时候看见一半间距不太大的断开的线，写完之后连上了」的诡异现象
                stroke.DrawingAttributes.FitToCurve = true;
            }
            return new Ink(stroke);
        }
    }
}
