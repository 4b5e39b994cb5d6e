/*
 * Draws a soft-pen stroke live in segments. Each incoming point goes both into the current stroke
 * visual and into a SoftPenStrokeBuilder, whose pressure-adjusted points are then synced back into
 * the visual. Once a segment reaches SegmentPointCount plus 8 points, a new visual is started that
 * shares one point with the old one.
 */
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Settings;

namespace Sytazo.Paint.Inks
{
    public class SoftPenDynamicInk : SegmentedRenderingDynamicInk
    {
        public SoftPenStrokeBuilder SoftPenStrokeBuilder { get; private set; }

        /// <summary>
        /// Width and height both come from thickness times scale, so the tip is round until the
        /// constructor below applies its transform.
        /// </summary>
        public SoftPenDynamicInk(UIElement adornedElement, InkBoardSettings state)
            : this(adornedElement,
                   new DrawingAttributes
                   {
                       Color = state.InkColor,
                       Width = state.InkThickness * state.InkScale,
                       Height = state.InkThickness * state.InkScale,
                       FitToCurve = false
                   })
        {
        }

        public SoftPenDynamicInk(UIElement adornedElement, DrawingAttributes drawingAttributes) : base(adornedElement, drawingAttributes)
        {
            IsHitTestVisible = false;   // 提高渲染速度
            SegmentPointCount = 20;     // 分段渲染（经过测试，时间对笔迹的形状影响较大，请勿轻易改动这个值）

            // The DrawingAttributes instance passed in is changed itself, so the caller's object
            // also ends up with FitToCurve off and this tip transform.
            drawingAttributes.FitToCurve = false;

            // Scale is applied before Rotate, so the tip is first narrowed to 0.6 of its width and
            // then turned by -52.5 degrees.
            var matrix = new Matrix();
            matrix.Scale(0.6, 1);
            matrix.Rotate(-52.5);
            drawingAttributes.StylusTipTransform = matrix;

            this.SoftPenStrokeBuilder = new SoftPenStrokeBuilder()
            {
                StrokeThickness = drawingAttributes.Width,
                StrokeColor = drawingAttributes.Color,
                DrawingAttributes = drawingAttributes
            };
        }

        protected override void OnAppendPoint(StylusPoint point, bool isLastPoint)
        {
            // With SegmentPointCount at 20, this splits at 28 points; the extra 8 equal the
            // builder's RearPointCount, the trailing points whose pressure it rewrites on every
            // add.
            if (CurrentStrokeVisual.PointCount == SegmentPointCount + 8)
            {
                CreateNewVisual();
            }

            Points.Add(point);
            CurrentStrokeVisual.Add(point);

            SoftPenStrokeBuilder.FitToCurve = !IsBezierInterpolationEnabled;
            SoftPenStrokeBuilder.AddPoint(point);
            // The builder changes the pressure of up to its last 8 points on each add, so the
            // visual is synced from the builder's stroke after every point.
            CurrentStrokeVisual.SyncPoints(SoftPenStrokeBuilder.BuildingStroke, 8, 0);

            if (isLastPoint)
            {
                CurrentStrokeVisual.Redraw();
            }

            base.OnAppendPoint(point, isLastPoint);
        }

        protected override void CreateNewVisual()
        {
            // With 28 points in the current stroke, the new stroke takes indices 19 to 27. The
            // loop below then cuts the old stroke to indices 0 to 19, so index 19 is shared and
            // the two segments meet without a gap.
            var newStroke = new Stroke(new StylusPointCollection(CurrentStrokeVisual.Stroke.StylusPoints.Skip(SegmentPointCount - 1)), DrawingAttributes);

            for (int _ = 0; _ < 8; _++)
            {
                CurrentStrokeVisual.Stroke.StylusPoints.RemoveAt(CurrentStrokeVisual.Stroke.StylusPoints.Count - 1);
            }
            CurrentStrokeVisual.Redraw();

            CurrentStrokeVisual = new StrokeVisual(DrawingAttributes) { Stroke = newStroke };
            AddVisual(CurrentStrokeVisual);

            CurrentStrokeVisual.Redraw();
        }
    }
}
