/*
 * Erase mode that immediately removes tapped or drag-selected elements from the current slide,
 * recording each tap or drag as one undo step. ErasingFilter can veto single elements; a null
 * filter lets every element be erased. Clearing the selection does nothing here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sytazo.Documents;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Operations;

namespace Sytazo.Paint
{
    public sealed class SelectionEraseModeOperation : SelectionForBoardModeOperationBase
    {
        // 绑定	
        [CanBeNull]
        public Predicate<Element> ErasingFilter { get; set; }

        // 选择	
        protected override void ClearSelection()
        {

        }

        // 覆写	
        protected override void TapSelect(Element element)
        {
            if (!CanErase(element))
            {
                return;
            }

            // 推入撤销器	
            Board.GetUndoRedoProvider(CurrentSlide).Insert(new RemoveElementsOperation(CurrentSlide, element));
            CurrentSlide.Remove(element);
        }

        protected override void DragSelect(ICollection<Element> elements)
        {
            // Elements rejected by the filter are dropped first, so a drag over nothing erasable
            // records no undo step.
            elements = elements.Where(CanErase).ToArray();
            if (!elements.Any())
            {
                return;
            }

            // 推入撤销	
            Board.GetUndoRedoProvider(CurrentSlide).Insert(new RemoveElementsOperation(CurrentSlide, elements));
            CurrentSlide.Remove(elements);
        }

        // 检查可否删除	
        private bool CanErase(Element element)
        {
            // With no filter set, the result is true.
            return ErasingFilter?.Invoke(element) ?? true;
        }
    }
}
