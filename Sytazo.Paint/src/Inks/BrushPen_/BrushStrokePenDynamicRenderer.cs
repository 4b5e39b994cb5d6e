/*
 * Draws a brush-style stroke live while the pen moves. Each incoming point takes the shared
 * current pressure and is collected into InkPoints; the second point creates a
 * BrushStrokeOptimizer. Each later point passes through the optimizer, and only the newest segment
 * is turned into geometry and added as a DrawingVisual to the canvas's touch container. OnMove
 * drops every fifth point, and OnUp clears the optimizer so the next stroke builds a new one.
 */
using System;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Linq;


namespace Sytazo.Paint.Inks.BrushPen_
{
    [Obsolete("En3的软笔，没有完全实现")]
    internal class BrushStrokePenDynamicRenderer : DynamicRenderer
    {
        public BrushStrokePenDynamicRenderer(InkCanvas inkCanvas) : base(inkCanvas)
        {

        }

        protected StylusPointCollection InkPoints { get; private set; }

        /// <summary>
        /// Not reset in OnDown, so the skip phase carries over from one stroke to the next.
        /// </summary>
        private int _index;


        protected override void OnDown(StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            InkPoints = new StylusPointCollection(stylusPointCollectionInfo.StylusPlugInCollection.Description);

            foreach (StylusPoint stylusPoint in stylusPointCollectionInfo.StylusPlugInCollection)
            {
                OnAppendInkPoint(stylusPoint, stylusPointCollectionInfo.StrokeInfo.FillSolidColorBrush, stylusPointCollectionInfo.StrokeInfo.DrawingAttributes);
            }
        }

        protected override void OnMove(StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            foreach (StylusPoint stylusPoint in stylusPointCollectionInfo.StylusPlugInCollection)
            {
                _index++;
                // Every fifth moved point is dropped and never reaches the optimizer.
                if (_index == 5)
                {
                    _index = 0;
                }
                else
                {
                    OnAppendInkPoint(stylusPoint, stylusPointCollectionInfo.StrokeInfo.FillSolidColorBrush, stylusPointCollectionInfo.StrokeInfo.DrawingAttributes);
                }


            }

        }

        protected override void OnUp(StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            foreach (StylusPoint stylusPoint in stylusPointCollectionInfo.StylusPlugInCollection)
            {
                OnAppendInkPoint(stylusPoint, stylusPointCollectionInfo.StrokeInfo.FillSolidColorBrush, stylusPointCollectionInfo.StrokeInfo.DrawingAttributes);
            }

            // InkPoints is replaced only in OnDown.
            Optimizer = null;
        }
        public BrushStrokeOptimizer Optimizer { get; set; }
        protected void OnAppendInkPoint(StylusPoint point, SolidColorBrush strokeInfoFillSolidColorBrush, DrawingAttributes strokeInfoDrawingAttributes)
        {
            // StylusPoint is a struct, so only this local copy is changed.
            point.PressureFactor = PressureFactor.Current;
            InkPoints.Add(point);

            if (InkPoints.Count < 2)
            {
                return;
            }

            // The second point only creates the optimizer and is not drawn.
            if (Optimizer == null)
            {
                Stroke newStroke = new Stroke(new StylusPointCollection(InkPoints))
                {
                    DrawingAttributes = strokeInfoDrawingAttributes
                };
                Optimizer = new BrushStrokeOptimizer(newStroke);
                return;
            }

            DrawingVisual visual = new DrawingVisual();
            DrawingContext dc = visual.RenderOpen();

            // Skip(j - 1) keeps the previous last point together with the new one, so each drawn
            // segment joins the last.
            int j = Optimizer.Stroke.StylusPoints.Count;
            // The point is rebuilt without pressure, so it enters the optimizer at the default
            // pressure.
            var p = Optimizer.Add(new StylusPoint(point.X, point.Y));

            Stroke stroke = new Stroke(new StylusPointCollection(Optimizer.Stroke.StylusPoints.Skip(j - 1)), Optimizer.Stroke.DrawingAttributes);
            var geo = stroke.GetGeometry();

            dc.DrawGeometry(strokeInfoFillSolidColorBrush, null, geo);
            // The context must be closed before the visual holds its drawing.
            dc.Close();
            AddVisual(visual);
        }

        private void AddVisual(DrawingVisual visual)
        {
            this.InkCanvas.InkFromTouchContainerVisual.Children.Add(visual);
        }
    }
}
