/*
 * Deletes inner elements from a group on a slide and returns an undoable operation for the change.
 * It snapshots the group's save info before anything is removed, lets DeleteElementsFromSlide
 * change the slide, and then picks the operation from the element it gets back. A different object
 * means the group was replaced and needs a scatter operation. The same object means the group
 * shrank in place and needs a before/after delta. Null means the group itself must be removed.
 */
namespace Sytazo.Paint.Features.Elements
{
    using System.Collections.Generic;
    using System.Linq;
    using Sytazo.Documents;
    using Sytazo.Paint.Features.Storage.SaveInfo;
    using Sytazo.Paint.Framework;
    using Sytazo.Paint.Framework.Operations;

    public static class GroupElementExtension
    {
        public static IOperation DeleteGroupInnerElements([Sytazo.Diagnostics.Annotations.NotNull] this Slide slide,
            GroupElement groupElement, IEnumerable<Element>? elements = null)
        {
            // With no explicit elements, the group's current inner selection is what gets deleted.
            elements ??= groupElement.InnerSelections;

            // Materialized once so the exact set passed to deletion is the one recorded in the
            // scatter info for undo.
            var list = elements.ToList();
            // Must be taken before deletion, because afterwards the group no longer holds the
            // removed children.
            var originSaveInfo = groupElement.GetSaveInfo();
            var newGroupElement = groupElement.DeleteElementsFromSlide(slide, list);

            if (newGroupElement != null)
            {
                // 新旧元素是不同对象，说明GroupElement数量大于等于2
                if (!ReferenceEquals(newGroupElement, groupElement))
                {
                    // 这种情况有些特殊，删除元素后groupElement被拆解了，因此undo时应当要把以前的元素重建，且将现有的元素remove掉

                    return new GroupElementScatterOperation(slide, groupElement,
                        new GroupElementScatterInfo(list, newGroupElement, originSaveInfo));
                }

                // 新旧元素是同一对象，说明GroupElement数量大于等于3
                var newSaveInfo = groupElement.GetSaveInfo();
                // In-place case: the delta runs from the pre-deletion snapshot to the group's
                // state after deletion.
                return new ElementsDeltaOperation(slide, groupElement, originSaveInfo, newSaveInfo);
            }

            // Null case: the delta's before and after are both the original snapshot, and it is
            // paired with removing the group from the slide.
            var elementsDeltaOperation = new ElementsDeltaOperation(slide, groupElement, originSaveInfo, originSaveInfo);

            var removeElementsOperation = new RemoveElementsOperation(slide, groupElement);
            return new ElementCombinationOperation(slide, elementsDeltaOperation, removeElementsOperation);
        }
    }
}
