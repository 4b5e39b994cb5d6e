/*
 * Records changes to a batch of elements on one slide as a single undoable operation, where each
 * delta pairs an element with its saved state before and after the change. Redo applies every
 * After state and undo every Before state. Both then raise one change event for all the elements
 * touched and refresh the slide's selection boxes.
 */
using System.Collections.Generic;
using System.Linq;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Features.Elements
{
    public class ElementsDeltaOperation : ElementOperationBase
    {
        private readonly IReadOnlyCollection<ElementDelta> deltas;

        public ElementsDeltaOperation(Slide slide, IEnumerable<ElementDelta> deltas) : base(slide.Id)
        {
            // Materializes the sequence into a list, so a deferred query is not run again on each
            // undo or redo.
            this.deltas = deltas.ToList();
        }

        public ElementsDeltaOperation(Slide slide, IReadOnlyCollection<ElementDelta> deltas) : base(slide.Id)
        {
            this.deltas = deltas;
        }

        public ElementsDeltaOperation(
            Slide slide,
            Element element,
            ElementSaveInfo oldData,
            ElementSaveInfo newData) : this(slide, new ElementDelta(element, oldData, newData))
        { }

        public ElementsDeltaOperation(Slide slide, ElementDelta delta) :
            this(slide, new[] {delta})
        { }

        protected override void OnRedo()
        {
            Slide slide = this.GetSlide();
            foreach (var delta in deltas)
            {
                delta.Element.SetElementSaveInfo(delta.After);
            }

            // Raised only after all states are applied, so listeners see the whole batch in its
            // final state.
            slide.RaiseElementChangedEventFinally(deltas.Select(x => x.Element));
            slide.RefreshSelectionBoxes();
        }

        protected override void OnUndo(){
            Slide slide = this.GetSlide();
            foreach (var delta in deltas)
            {
                delta.Element.SetElementSaveInfo(delta.Before);
            }

            slide.RaiseElementChangedEventFinally(deltas.Select(x => x.Element));
            slide.RefreshSelectionBoxes();
        }
    }
}
