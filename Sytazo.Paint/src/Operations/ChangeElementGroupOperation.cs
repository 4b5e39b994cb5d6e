/*
 * Records the grouping or ungrouping of slide elements as one undoable step. Undo and redo run the
 * same toggle, and whether ungroupElementIds is set decides which way it goes. Each run flips that
 * state, so undo and redo must alternate. Created without ids, the group is taken to exist and the
 * first undo ungroups it; created with ids, the elements are taken as loose and the first undo
 * regroups them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sytazo.Paint.Features.Elements;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Operations
{
    /// <summary>
    /// 操作 UI 元素成组或拆组。
    /// </summary>
    public class ChangeElementGroupOperation : ElementOperation
    {
        /// <summary>
        /// Holds the ids of the loose elements while they are ungrouped, and is null while the
        /// group exists.
        /// </summary>
        private IList<string> ungroupElementIds;
        private readonly GroupElement groupElement;
        private readonly GroupSaveInfo groupSaveInfo;

        public ChangeElementGroupOperation(Slide slide, GroupElement groupElement, GroupSaveInfo groupSaveInfo) : base(slide.Id)
        {
            this.groupElement = groupElement;
            this.groupSaveInfo = groupSaveInfo;
        }

        public ChangeElementGroupOperation(Slide slide, GroupElement groupElement, GroupSaveInfo groupSaveInfo,
            IList<string> ungroupElementIds) : base(slide.Id)
        {
            this.groupElement = groupElement;
            this.groupSaveInfo = groupSaveInfo;
            this.ungroupElementIds = ungroupElementIds;
        }

        protected override void OnRedo()
        {
            GroupOrUngroup();
        }

        protected override void OnUndo()
        {
            GroupOrUngroup();
        }

        private void GroupOrUngroup()
        {
            var slide = GetSlide();
            if (ungroupElementIds != null)
            {
                // The elements are looked up by id on the slide at run time rather than kept as
                // references.
                var targetElements = slide.Elements.Where(e => ungroupElementIds.Contains(e.Id)).ToList();
                groupElement.Group(targetElements);

                slide.Add(groupElement);
                // Selection is changed only when the slide is loaded; the grouping itself happens
                // either way.
                if (slide.IsLoaded)
                {
                    slide.AppendSelect(groupElement);
                }

                // Clearing and dropping the list makes the next toggle ungroup. Because the field
                // is the same object the constructor received, the caller's list is emptied too.
                ungroupElementIds.Clear();
                ungroupElementIds = null;
            }
            else
            {
                var elements = groupElement.Ungroup();
                ungroupElementIds = elements.Select(e => e.Id).ToList();
                if (slide.IsLoaded)
                {
                    slide.Select(elements.ToArray());
                }
            }
        }
    }
}
