/*
 * Undoes and redoes an erase by setting each element's ClipGeometry to its saved old or new
 * geometry from the per-element dictionary.
 */
using System.Collections.Generic;
using Sytazo.Documents;
using Sytazo.Paint;

namespace Sytazo.Paint.Operations
{
    internal class ErasedElementOperation : IOperation
    {
        /// <summary>
        /// The dictionary is used as passed in, so entries the caller changes later are applied
        /// too.
        /// </summary>
        private readonly Dictionary<Element, EraseOperationInfo> _elmentsEraseOperationInfos;

        public ErasedElementOperation(Dictionary<Element, EraseOperationInfo> infos)
        {
            this._elmentsEraseOperationInfos = infos;
        }

        public void Undo()
        {
            // A null dictionary makes both Undo and Redo do nothing.
            if (_elmentsEraseOperationInfos == null) return;
            foreach (var pair in _elmentsEraseOperationInfos)
            {
                pair.Key.ClipGeometry = pair.Value.OldGeometry;
            }
        }

        public void Redo()
        {
            if (_elmentsEraseOperationInfos == null) return;
            foreach (var pair in _elmentsEraseOperationInfos)
            {
                pair.Key.ClipGeometry = pair.Value.NewGeometry;
            }
        }
    }
}
