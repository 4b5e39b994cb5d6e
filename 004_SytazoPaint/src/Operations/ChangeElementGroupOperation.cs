/*
 * Alternately regroups and ungroups a group element on a slide. Undo and Redo both just flip the
 * current state, so they must be called in alternation. Passing ungroupElementIds makes the first
 * call regroup those elements; otherwise the first call ungroups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Documents;

namespace Sytazo.Paint.Operations
{
    public class ChangeElementGroupOperation : IOperation
    {
        private readonly Slide _targetSlide;
        private IList<string> _ungroupElementIds;
        private readonly GroupElement _groupElement;
        private readonly GroupSaveInfo _groupSaveInfo;

        public ChangeElementGroupOperation(Slide slide, GroupElement groupElement, GroupSaveInfo groupSaveInfo)
        {
            _targetSlide = slide;
            _groupElement = groupElement;
            _groupSaveInfo = groupSaveInfo;
        }

        public ChangeElementGroupOperation(Slide slide, GroupElement groupElement, GroupSaveInfo groupSaveInfo,
            IList<string> ungroupElementIds)
        {
            _targetSlide = slide;
            _groupElement = groupElement;
            _groupSaveInfo = groupSaveInfo;
            _ungroupElementIds = ungroupElementIds;
        }

        public void Undo()
        {
            GroupOrUngroup();
        }

        public void Redo()
        {
            GroupOrUngroup();
        }

        private void GroupOrUngroup()
        {
            // Regroup path: finds the slide elements whose Id is in the saved list, puts them back
            // into the group with the saved info, and clears the list so the next call ungroups.
            if (_ungroupElementIds != null)
            {
                _groupElement.SetGroupSaveInfo(_groupSaveInfo,
                    _targetSlide.Elements.Where(e => _ungroupElementIds.Contains(e.Id)));
                _ungroupElementIds = null;
                // Selection is only changed while the slide is loaded.
                if (_targetSlide.IsLoaded)
                    _targetSlide.AppendSelect(_groupElement);
            }
            else
            {
                // Ungroup path: keeps the resulting ids so the next call can find the same
                // elements on the slide again.
                IList<Element> ungroupResults = _groupElement.Ungroup();
                _ungroupElementIds = ungroupResults.Select(e => e.Id).ToList();
                if (_targetSlide.IsLoaded)
                    _targetSlide.AppendSelect(ungroupResults.ToArray());
            }
        }
    }
}
