/*
 * Live inking layer that keeps the stroke being drawn as one or more StrokeVisual children.
 * CreateNewVisual adds another visual that shares the same DrawingAttributes. AsStatic gathers
 * every child's stroke into one CombinedStroke, along with the recorded input details, and turns
 * it into a finished element through ToInk.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Ink;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Settings;

namespace Sytazo.Paint.Inks
{
    public abstract class SegmentedRenderingDynamicInk : DynamicInk
    {
        private StrokeVisual _currentStrokeVisual;
        private int _segmentPointCount;

        protected SegmentedRenderingDynamicInk(UIElement adornedElement, InkBoardSettings state)
            : this(adornedElement, CreateDrawingAttributes(state))
        {
        }

        protected SegmentedRenderingDynamicInk(UIElement adornedElement, DrawingAttributes drawingAttributes)
            : base(adornedElement, drawingAttributes)
        {
            // The layer does not take part in hit testing.
            IsHitTestVisible = false;
            // A first visual exists from the start, so AsStatic has at least one stroke to combine
            // in the normal case.
            CurrentStrokeVisual = new StrokeVisual(DrawingAttributes);
            AddVisual(CurrentStrokeVisual);
            SegmentPointCount = 500;
        }

        protected virtual void CreateNewVisual()
        {
            CurrentStrokeVisual = new StrokeVisual(DrawingAttributes);
            AddVisual(CurrentStrokeVisual);
        }

        protected StrokeVisual CurrentStrokeVisual
        {
            get => _currentStrokeVisual;
            set => _currentStrokeVisual = value;
        }

        public int SegmentPointCount
        {
            get => _segmentPointCount;
            set => _segmentPointCount = value;
        }

        public override Element AsStatic()
        {
            var list = new List<Stroke>(); //直接ToList会导致笔迹闪烁，所以这里饶一个弯
            for (var i = 0; i < VisualChildrenCount; i++)
            {
                // The cast throws InvalidCastException if a child is not a StrokeVisual.
                var stroke = (StrokeVisual)GetVisualChild(i);
                if (stroke == null)
                {
                    continue;
                }

                if (IsPostOptimizationEnabled)
                {
                    // Smoothing is switched on for each part before combining, because the parts
                    // draw with their own attributes on the first render.
                    stroke.Stroke.DrawingAttributes.FitToCurve = true;
                }

                list.Add(stroke.Stroke);
            }

            // This constructor takes the first part's attributes object itself, and it throws if
            // no strokes were collected.
            CombinedStroke combinedStroke = new CombinedStroke(list){ StrokePointDetailsList = StrokePointDetailsList };
            if (IsPostOptimizationEnabled)
            {
                // This is the same attributes object as the first part's, so the flag is shared
                // with that part.
                combinedStroke.DrawingAttributes.FitToCurve = true;
            }
            return ToInk(combinedStroke);
        }

        /// <summary>
        /// 可派生DynamicInk，但是必须继承自 <see cref="StrokeBase"/>
        /// </summary>
        /// <param name="stroke"></param>
        /// <returns></returns>
        protected virtual Element ToInk(CombinedStroke stroke)
        {
            // Overrides can return another element type; the comment above says the stroke handed
            // over must derive from StrokeBase.
            return new Ink(stroke);
        }
    }
}
