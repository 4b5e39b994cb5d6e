/*
 * Draws overlay visuals above an adorned WPF element. Visuals are kept in a VisualCollection and
 * handed to WPF through VisualChildrenCount and GetVisualChild, so anything added is rendered over
 * the element. DrawBoundsPreview replaces the contents with one semi-transparent rectangle with a
 * green outline, and AddVisual appends a visual.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Sytazo.Paint.Table
{
    public class ElementAdorner : Adorner
    {
        private readonly VisualCollection _visualCollection;

        public ElementAdorner(UIElement adornedElement) : base(adornedElement)
        {
            // Creating the collection with this as parent attaches each added visual to the
            // adorner's visual tree.
            _visualCollection = new VisualCollection(this);
        }

        public void DrawBoundsPreview(Size size)
        {
            ClearValue();

            var visual = new DrawingVisual();
            using (var dc = visual.RenderOpen())
            {
                var pen = new Pen(Brushes.LimeGreen, 2);
                var brush = new SolidColorBrush(Colors.Azure) { Opacity = 0.4 };
                // The rectangle starts at the adorner's origin, so size is the only input that
                // shapes it.
                dc.DrawRectangle(brush, pen, new Rect(new Point(0, 0), size));
            }
            _visualCollection.Add(visual);
        }

        public void ClearValue()
        {
            _visualCollection.Clear();
        }

        public void AddVisual(Visual visual)
        {
            _visualCollection.Add(visual);
        }

        protected override int VisualChildrenCount => _visualCollection.Count;

        protected override Visual GetVisualChild(int index)
        {
            if (index < 0 || index >= _visualCollection.Count)
                throw new ArgumentOutOfRangeException();

            return _visualCollection[index];
        }
    }

}
