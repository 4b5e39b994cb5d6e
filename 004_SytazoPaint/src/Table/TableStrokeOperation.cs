/*
 * Undoes and redoes one change to a table's border: its brush, its thickness or its dash array.
 * Each constructor fills just one tuple, where Item1 holds the value before the change and Item2
 * the value after. Undo applies Item1 and Redo applies Item2 to the table skin, and both then
 * refresh the split lines.
 */
using System;
using Sytazo.Documents;
using System.Windows.Media;

namespace Sytazo.Paint.Table
{
    public class TableStrokeOperation : IOperation
    {
        private readonly TableElement _table;
        private readonly Tuple<Brush, Brush> _stroke;
        private readonly Tuple<double, double> _thickness;
        private readonly Tuple<DoubleCollection, DoubleCollection> _dash;
        public TableStrokeOperation(TableElement table, Tuple<Brush, Brush> stroke)
        {
            _table = table;
            _stroke = stroke;
        }

        public TableStrokeOperation(TableElement table, Tuple<double, double> thickness)
        {
            _table = table;
            _thickness = thickness;
        }

        public TableStrokeOperation(TableElement table, Tuple<DoubleCollection, DoubleCollection> dash)
        {
            _table = table;
            _dash = dash;
        }

        public void Undo()
        {
            // Because each constructor sets only one tuple, this chain touches a single property.
            // For example, a thickness tuple (1, 3) makes Undo set 1 and Redo set 3.
            if (_stroke != null)
            {
                _table.Skin.Stroke = _stroke.Item1;
            }
            else if (_thickness != null)
            {
                _table.Skin.StrokeThickness = _thickness.Item1;
            }
            else if (_dash != null)
            {
                _table.Skin.DashArray = _dash.Item1;
            }
            _table.Splits.RefreshSplit();
        }

        public void Redo()
        {
            if (_stroke != null)
            {
                _table.Skin.Stroke = _stroke.Item2;
            }
            else if (_thickness != null)
            {
                _table.Skin.StrokeThickness = _thickness.Item2;
            }
            else if (_dash != null)
            {
                _table.Skin.DashArray = _dash.Item2;
            }
            _table.Splits.RefreshSplit();

        }
    }
}
