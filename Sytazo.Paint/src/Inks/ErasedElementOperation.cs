/*
 * Undo step for an erase that changed clip geometries. Redo writes each info's NewGeometry into
 * its element's ClipGeometry, and undo writes OldGeometry back, both in list order.
 */
using System.Collections.Generic;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Inks
{
    internal class ErasedElementOperation : ElementOperation
    {
        private readonly IReadOnlyList<EraseOperationInfo> _infos;

        public ErasedElementOperation(Slide slide, IReadOnlyList<EraseOperationInfo> infos)
            : base(slide)
        {
            _infos = infos;
        }

        protected override void OnRedo()
        {
            // A null list makes both redo and undo do nothing, and an empty list changes nothing
            // as well.
            if (_infos == null)
            {
                return;
            }

            foreach (var info in _infos)
            {
                info.Element.ClipGeometry = info.NewGeometry;
            }
        }

        protected override void OnUndo()
        {
            if (_infos == null)
            {
                return;
            }

            foreach (var info in _infos)
            {
                info.Element.ClipGeometry = info.OldGeometry;
            }
        }
    }
}
