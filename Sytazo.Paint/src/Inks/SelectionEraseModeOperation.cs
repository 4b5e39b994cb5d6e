/*
 * Erases by selection. A tapped element, or every dragged-over element that passes ErasingFilter,
 * is removed from the slide and recorded as one RemoveElementsOperation on the undo stack. With no
 * filter set, every element qualifies.
 */
using System.Collections.Generic;
using System.Linq;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 选择擦除
    /// </summary>
    public sealed class SelectionEraseModeOperation : SelectionForBoardModeOperationBase
    {
        private System.Predicate<Element> _predicate;

        /// <summary>
        /// 擦除元素的过滤器
        /// </summary>
        [CanBeNull]
        public System.Predicate<Element> ErasingFilter { get => _predicate; set => _predicate = value; }

        protected override void ClearSelection()
        {
        }

        protected override void TapSelect(Element element)
        {
            if (!CanErase(element))
            {
                return;
            }
            // The undo step is inserted before the element is removed. A rejected element records
            // nothing.
            CurrentSlide.GetUndoRedoProvider().Insert(new RemoveElementsOperation(CurrentSlide, element));
            CurrentSlide.Remove(element);
        }

        protected override void DragSelect(ICollection<Element> elements)
        {
            // Because filtering comes first, a drag over rejected elements only records no empty
            // undo step.
            elements = elements.Where(CanErase).ToArray();
            if (!elements.Any())
            {
                return;
            }
            CurrentSlide.GetUndoRedoProvider().Insert(new RemoveElementsOperation(CurrentSlide, elements));
            CurrentSlide.Remove(elements);
        }

        private bool CanErase(Element element)
        {
            // A null filter makes ?. yield null, which ?? turns into true.
            return ErasingFilter?.Invoke(element) ?? true;
        }
    }
}
