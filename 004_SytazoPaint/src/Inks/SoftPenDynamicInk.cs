/*
 * Draws a soft-pen stroke with a flat, angled tip in segments, while SoftPenStrokeBuilder reshapes
 * the pressure of the newest points. Each visual holds SegmentPointCount settled points plus the
 * builder's RearPointCount trailing points whose pressure may still change, and after each point
 * the visual's copies are refreshed from the builder's stroke.
 */
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    ///     软笔的落笔时的笔迹。
    /// </summary>
    public class SoftPenDynamicInk : SegmentedRenderingDynamicInk
    {
        public SoftPenStrokeBuilder SoftPenStrokeBuilder { get; private set; }

        public SoftPenDynamicInk(UIElement adornedElement, BoardState state) : this(adornedElement, new DrawingAttributes
        {
            Color = state.InkColor,
            Width = state.InkThickness,
            Height = state.InkThickness,
            FitToCurve = false
        })
        {
        }

        /// <summary>
        ///     创建一个软笔的笔迹实例。
        /// </summary>
        /// <param name="adornedElement"></param>
        public SoftPenDynamicInk(UIElement adornedElement, DrawingAttributes drawingAttributes) : base(adornedElement, drawingAttributes)
        {
            IsHitTestVisible = false;
            SegmentPointCount = 20;

            drawingAttributes.FitToCurve = false;

            // The tip ellipse is narrowed to 0.6 of its width and then turned -52.5 degrees. These
            // settings are written into the passed DrawingAttributes, which the builder shares.
            var matrix = new Matrix();
            matrix.Scale(0.6, 1);
            matrix.Rotate(-52.5);
            drawingAttributes.StylusTipTransform = matrix;

            SoftPenStrokeBuilder = new SoftPenStrokeBuilder
            {
                StrokeThickness = drawingAttributes.Width,
                StrokeColor = drawingAttributes.Color,
                DrawingAttributes = drawingAttributes
            };
        }

        protected override void OnAppendPoint(StylusPoint point, bool isLastPoint)
        {
            // With 20 and 8, this triggers at 28 points.
            if (CurrentStrokeVisual.PointCount == SegmentPointCount + SoftPenStrokeBuilder.RearPointCount)
            {
                CreateNewVisual();
            }

            Points.Add(point);
            CurrentStrokeVisual.Add(point);
            SoftPenStrokeBuilder.FitToCurve = !IsBezierInterpolationEnabled;
            SoftPenStrokeBuilder.AddPoint(point);
            // Overwrites the visual's points, aligned from the end, with the builder's
            // pressure-adjusted versions.
            CurrentStrokeVisual.SyncPoints(SoftPenStrokeBuilder.BuildingStroke, SoftPenStrokeBuilder.RearPointCount);
            if (isLastPoint)
            {
                CurrentStrokeVisual.Redraw();
            }
        }

        protected override void CreateNewVisual()
        {
            // Of 28 points, Skip(19) carries indices 19 to 27 into the new stroke. Removing the 8
            // rear points leaves the old visual with indices 0 to 19, so both share point 19, and
            // the old segment is redrawn in its final form.
            var stroke = new Stroke(new StylusPointCollection(CurrentStrokeVisual.Stroke.StylusPoints.Skip(SegmentPointCount - 1)), DrawingAttributes);
            for (int i = 0; i < SoftPenStrokeBuilder.RearPointCount; ++i)
            {
                CurrentStrokeVisual.Stroke.StylusPoints.RemoveAt(CurrentStrokeVisual.Stroke.StylusPoints.Count - 1);
            }

            CurrentStrokeVisual.Redraw();
            CurrentStrokeVisual = new StrokeVisual(DrawingAttributes) {Stroke = stroke};

            AddVisual(CurrentStrokeVisual);
            CurrentStrokeVisual.Redraw();
        }
    }
}
