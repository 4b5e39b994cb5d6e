/*
 * Draws the current alignment lines as a dashed overlay on the board's event-source element. A
 * single adorner lives in static fields. The first Draw creates it and adds it to that element's
 * adorner layer; later Draw calls only swap its lines and ask for a repaint. Clear removes it, so
 * the next Draw starts fresh. Until Clear runs, a Draw for a slide on another board still paints
 * on the first board.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Sytazo.Windows.Annotations;

namespace Sytazo.Paint
{
    public static class AlignmentPen
    {
        private static AlignmentPenAdorner _currentAdorner;
        private static AdornerLayer _currentLayer;

        public static void Draw(Slide slide, ElementAlignments alignments)
        {
            // Only the first Draw after a Clear reads the slide's board; later calls use just the
            // alignments argument.
            if (_currentAdorner == null)
            {
                _currentAdorner = new AlignmentPenAdorner(slide.ParentBoard.EventSource, slide.ParentBoard.State);
                _currentLayer = AdornerLayer.GetAdornerLayer(slide.ParentBoard.EventSource);
                _currentLayer.Add(_currentAdorner);
            }
            _currentAdorner.Alignments = alignments;
            // Makes OnRender run again so the new lines show.
            _currentAdorner.InvalidateVisual();
        }

        public static void Clear()
        {
            // Clear before any Draw, or a second Clear in a row, does nothing.
            if (_currentLayer == null)
                return;

            _currentLayer.Remove(_currentAdorner);
            _currentAdorner = null;
            _currentLayer = null;
        }

        private class AlignmentPenAdorner : Adorner
        {
            internal ElementAlignments Alignments;
            private readonly BoardState _boardState;

            /// <summary>
            /// The lines extend this far past each end of their range in slide coordinates, before
            /// ToPoint converts them.
            /// </summary>
            private const double LineOutOffset = 20;
            private readonly Pen _linePen = new Pen(Brushes.Tomato, 1)
            {
                DashStyle = new DashStyle(new double[] { 5, 5 }, 0)
            };

            public AlignmentPenAdorner([NotNull] UIElement adornedElement, BoardState state)
                : base(adornedElement)
            {
                _boardState = state;
            }

            protected override void OnRender(DrawingContext context)
            {
                base.OnRender(context);

                // Nothing is drawn until Draw has assigned lines.
                if (Alignments == null)
                    return;

                foreach (var horizontalLine in Alignments.HorizontalLineArray)
                {
                    context.DrawLine(_linePen,
                        new SlidePoint(horizontalLine.RangeMin - LineOutOffset, horizontalLine.Position).ToPoint(_boardState),
                        new SlidePoint(horizontalLine.RangeMax + LineOutOffset, horizontalLine.Position).ToPoint(_boardState));
                }

                foreach (var verticalLine in Alignments.VerticalLineArray)
                {
                    context.DrawLine(_linePen,
                        new SlidePoint(verticalLine.Position, verticalLine.RangeMin - LineOutOffset).ToPoint(_boardState),
                        new SlidePoint(verticalLine.Position, verticalLine.RangeMax + LineOutOffset).ToPoint(_boardState));
                }
            }
        }
    }
}
