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

        /// <inheritdoc />
        public SetErasedOperation(Slide slide, List<TableCell> cells) : base(slide)
        {
            _cells = cells.ToList();
        }

        /// <inheritdoc />
        protected override void OnUndo()
        {
            // Undo and redo both toggle. If any cell is erasable, all become non-erasable;
            // otherwise all become erasable.
            var originState = _cells.Any(x => x.IsErasable);
            _cells.ForEach(x =>
            {
                x.IsErasable = !originState;
            });
        }

        /// <inheritdoc />
        protected override void OnRedo()
        {
            var originState = _cells.Any(x => x.IsErasable);
            _cells.ForEach(x =>
            {
                x.IsErasable = !originState;
            });
        }
    }
}
