/*
 * Undoes and redoes filling a set of cells with one brush. The constructor saves each cell's
 * background and custom-background flag in two lists that line up by index with the cell list.
 * Undo writes both values back by index, and Redo applies the new brush through each cell's
 * SetDiffBackground.
 */
using Sytazo.Documents;
using System.Linq;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Media;

namespace Sytazo.Paint.Table
{
    public class SetBackgroundOperation : IOperation
    {
        private List<TableCell> _cells;
        private List<bool> _custom;
        private readonly List<Brush> _oldBrush;
        private readonly Brush _newBrush;

        public SetBackgroundOperation(List<TableCell> cells, Brush newBrush)
        {
            _cells = cells;
            _custom = _cells.Select(x => x.CustomBackgroundSetted).ToList();
            _oldBrush = _cells.Select(x => x.Background).ToList();
            _newBrush = newBrush;
        }
        public void Undo()
        {
            for(int i = 0; i < _cells.Count; i++)
            {
                var cell = _cells[i];
                cell.Background = _oldBrush[i];
                cell.CustomBackgroundSetted = _custom[i];
            }
        }

        public void Redo()
        {
            _cells.ForEach(x => { x.SetDiffBackground(_newBrush); });
        }
    }
}
