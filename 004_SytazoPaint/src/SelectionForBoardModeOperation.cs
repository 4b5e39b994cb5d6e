/*
 * Supplies the selection hooks of the shared board-mode selection operation: clearing and tapping
 * both call ClearAndSelect with no arguments, while a drag selects the dragged elements.
 */
using System.Collections.Generic;
using Sytazo.Paint.Operations;

namespace Sytazo.Paint
{
    public sealed class SelectionForBoardModeOperation : SelectionForBoardModeOperationBase
    {
        protected override void ClearSelection() => CurrentSlide.ClearAndSelect();

        protected override void TapSelect(Element element) => CurrentSlide.ClearAndSelect();

        protected override void DragSelect(ICollection<Element> elements) => CurrentSlide.Select(elements);
    }
}
