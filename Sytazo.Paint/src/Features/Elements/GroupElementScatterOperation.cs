using System.Collections.Generic;
using System.Windows;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Features.Elements
{
    /// <summary>
    /// Undoable ungrouping of a group element on a slide; the group instance is kept so undo can
    /// put it back.
    /// </summary>
    public class GroupElementScatterOperation : ElementOperationBase
    {
        private readonly GroupElementScatterInfo groupElementScatterInfo;
        private readonly Slide slide;
        private readonly GroupElement groupElement;

        public GroupElementScatterOperation(Slide slide, GroupElement groupElement, GroupElementScatterInfo groupElementScatterInfo) : base(slide.Id)
        {
            this.groupElementScatterInfo = groupElementScatterInfo;
            this.slide = slide;
            this.groupElement = groupElement;
        }

        protected override void OnRedo()
        {
            // When undo rebuilt the group from the same live elements, the target is inside the
            // group again and the delete runs through the group, which returns that target.
            if (groupElementScatterInfo.TargetElement.IsGroupInnerElement())
            {
                groupElement.DeleteElementsFromSlide(slide, groupElementScatterInfo.DeleteElements);
                return;
            }

            // Otherwise the group holds new elements: it is taken off the slide and the recorded
            // target element is put in its place.
            slide.Remove(groupElement);
            slide.Add(groupElementScatterInfo.TargetElement);
        }

        protected override void OnUndo()
        {
            // Undo takes the target element off the slide before re-adding the group, then
            // restores the group's saved state.
            slide.Remove(groupElementScatterInfo.TargetElement);
            slide.Add(groupElement);
            groupElement.SetSaveInfo(groupElementScatterInfo.GroupSaveInfo);
        }
    }

    /// <summary>
    /// Captures what an ungroup needs to be reversed: the elements to delete, the element standing
    /// in for them, and the group's state before ungrouping.
    /// </summary>
    public class GroupElementScatterInfo
    {
        private readonly IEnumerable<Element> deleteElements;
        private readonly GroupSaveInfo groupSaveInfo;
        private readonly Element targetElement;

        public GroupElementScatterInfo(
            IEnumerable<Element> deleteElements,
            Element targetElement,
            GroupSaveInfo oldGroupSaveInfo)
        {
            // The sequence is stored as given, not copied.
            this.deleteElements = deleteElements;
            this.targetElement = targetElement;
            this.groupSaveInfo = oldGroupSaveInfo;
        }

        public IEnumerable<Element> DeleteElements => deleteElements;

        public GroupSaveInfo GroupSaveInfo => groupSaveInfo;

        public Element TargetElement => targetElement;
    }
}
