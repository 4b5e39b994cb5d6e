/*
 * Erases text elements from a slide during one eraser gesture and returns the removals as a single
 * operation. OnErasingStarted must run first, because it records each text element with its bounds
 * and creates both lists. EraseCore removes any element whose recorded bounds contain an eraser
 * point, and OnErasingCompleted wraps the removed elements in a RemoveElementsOperation.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Documents;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Paint.Inks;

namespace Sytazo.Paint.Shell
{
    internal class TextBlockElementEraserHandler : EraserHandler
    {
        private readonly Slide _currentSlide;
        private List<(Rect, TextBlockElement)> _elements;
        private List<TextBlockElement> _erasedElements;
        public TextBlockElementEraserHandler(Slide slide)
        {
            _currentSlide = slide;
        }
        public override void OnErasingStarted()
        {
            // Bounds are taken once here, so hit tests use each element's bounds as they were when
            // erasing began.
            _elements = _currentSlide.Elements.OfType<TextBlockElement>().Select(e => (e.Bounds, e)).ToList();
            _erasedElements = new List<TextBlockElement>();
        }

        public override void EraseCore(IList<Point> points)
        {
            // A copy is iterated because matching entries are removed from the list inside the
            // loop.
            foreach (var (eraseRect, element) in _elements.ToArray())
            {
                if (points.Any(p => eraseRect.Contains(p)))
                {
                    _erasedElements.Add(element);
                    // Removing the entry stops later EraseCore calls from erasing or recording the
                    // same element again.
                    _elements.Remove((eraseRect, element));
                    _currentSlide.Remove(element);
                }
            }
        }

        public override IOperation OnErasingCompleted()
        {
            // If nothing was hit, the operation is built with an empty list.
            return new RemoveElementsOperation(_currentSlide, _erasedElements);
        }
    }
}
