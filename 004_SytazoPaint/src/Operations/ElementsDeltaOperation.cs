/*
 * Undoable change of element state on a slide, where each delta holds an element's save info
 * before and after. Undo and Redo write one side back onto every element, raise the slide's
 * element-changed event for all of them at once, and refresh the selection boxes.
 */
using System.Collections.Generic;
using System.Linq;
using Sytazo.Documents;

namespace Sytazo.Paint.Operations
{
    public class ElementsDeltaOperation : IOperation
    {
        private readonly Slide _slide;
        private readonly IEnumerable<ElementDelta> _deltas;

        public ElementsDeltaOperation(Slide slide,
            IEnumerable<ElementDelta> deltas)
        {
            _slide = slide;
            // The sequence is kept as given and enumerated again on every Undo and Redo, once to
            // apply and once for the event.
            _deltas = deltas;
        }

        public ElementsDeltaOperation(Slide slide, Element element,
            ElementSaveInfo oldData, ElementSaveInfo newData)
            : this(slide, new ElementDelta(element, oldData, newData))
        {
        }

        public ElementsDeltaOperation(Slide slide, ElementDelta delta)
            : this(slide, new[] {delta})
        {
        }

        public void Undo()
        {
            foreach (var delta in _deltas)
            {
                delta.Element.SetElementSaveInfo(delta.Before);
            }
            _slide.RaiseElementChangedEventFinally(_deltas.Select(x => x.Element));
            _slide.RefreshSelectionBoxes();
        }

        public void Redo()
        {
            foreach (var delta in _deltas)
            {
                delta.Element.SetElementSaveInfo(delta.After);
            }
            _slide.RaiseElementChangedEventFinally(_deltas.Select(x => x.Element));
            _slide.RefreshSelectionBoxes();
        }
    }
}
