/*
 * Lightweight element that draws a StrokeCollection and invalidates itself whenever the collection
 * raises StrokesChanged, so it redraws. The collection can be passed in and shared, or a new empty
 * one is created.
 */
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;

namespace Sytazo.Paint.Inks
{
    internal class TempInkContainer : UIElement
    {
        private readonly StrokeCollection _strokes;

        public TempInkContainer(StrokeCollection strokes)
        {
            _strokes = strokes;
            _strokes.StrokesChanged += Strokes_StrokesChanged;
        }

        public TempInkContainer()
            : this(new StrokeCollection())
        {
        }

        private void Strokes_StrokesChanged(object sender, StrokeCollectionChangedEventArgs e)
        {
            InvalidateVisual();
        }

        public StrokeCollection Strokes => _strokes;

        protected override void OnRender(DrawingContext drawingContext)
        {
            Strokes.Draw(drawingContext);
        }
    }
}
