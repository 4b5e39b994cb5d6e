/*
 * A plain UIElement that draws a StrokeCollection itself in OnRender. It redraws when strokes are
 * added to or removed from that collection. The parameterless constructor starts with an empty
 * collection.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;

namespace Sytazo.Paint.Inks
{
    [Obsolete("在maxhub完成合并，删除这个类")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class TempInkContainer : UIElement
    {
        private readonly StrokeCollection _strokes;

        public TempInkContainer(StrokeCollection strokes)
        {
            _strokes = strokes;
            _strokes.StrokesChanged += Strokes_StrokesChanged;
        }

        public TempInkContainer() : this(new StrokeCollection())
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
