using Sytazo.Linq;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Paint.Table
{
    /// <summary>
    /// 表格设置可擦除
    /// </summary>
    internal class SetErasedOperation : ElementOperation
    {
        private readonly List<TableCell> _cells;
        private List<bool> _originStates;

        /// <inheritdoc />
        public SetErasedOperation(Slide slide, List<TableCell> cells) : base(slide)
        {
            _cells = cells.ToList();
        }

        /// <inheritdoc />
        protected override void OnUndo()
        {
            // Undo restores each cell's state recorded by redo; without a record it toggles.
            // Toggling: if any cell is erasable, all become non-erasable; otherwise all become erasable.
            if (_originStates != null)
            {
                for (var i = 0; i < _cells.Count; i++)
                {
                    _cells[i].IsErasable = _originStates[i];
                }
                return;
            }
            var originState = _cells.Any(x => x.IsErasable);
            _cells.ForEach(x =>
            {
                x.IsErasable = !originState;
            });
        }

        /// <inheritdoc />
        protected override void OnRedo()
        {
            _originStates = _cells.Select(x => x.IsErasable).ToList();
            var originState = _cells.Any(x => x.IsErasable);
            _cells.ForEach(x =>
            {
                x.IsErasable = !originState;
            });
        }
    }
}
