/*
 * Provides a shared undo path for structural table edits that add or remove cells. The constructor
 * snapshots every cell's spans and merge flags, and it runs before any derived constructor body,
 * so the snapshot shows the table before the edit. Undo first calls the SetTableCells hook, where
 * a subclass puts removed cells and sizes back, and then walks the grid reapplying the snapshot.
 * Redo only calls RedoCore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sytazo.Documents;

namespace Sytazo.Paint.Table
{
    public class CommonOperation : IOperation
    {
        /// <summary>
        /// Span and merge state for each cell, indexed [row][column] from zero. Undo needs the grid
        /// that SetTableCells rebuilds to have this same shape.
        /// </summary>
        private readonly List<List<CellInfo>> _srcInfo;

        protected TableElement Table { get; }

        public CommonOperation(TableElement table)
        {
            Table = table;
            _srcInfo = GetCellInfo();
        }

        private List<List<CellInfo>> GetCellInfo()
        {
            var cells = new List<List<CellInfo>>();
            foreach (var rows in Table.TableCells)
            {
                var row = rows.Select(c => new CellInfo(c.RowSpan, c.ColumnSpan, c.HorizonMerged, c.VerticalMerged)).ToList();
                cells.Add(row);
            }
            return cells;
        }

        public void Undo()
        {
            SetTableCells();

            for (int i = 0; i < Table.TableCells.Count; i++)
            {
                for (int j = 0; j < Table.TableCells[i].Count; j++)
                {
                    var cellInfo = _srcInfo[i][j];
                    var cell = Table.TableCells[i][j];
                    // Positions are renumbered from the loop indices, so every cell, including a
                    // reinserted one, gets a one-based Row and Column.
                    cell.Row = i + 1;
                    cell.Column = j + 1;
                    cell.RowSpan = cellInfo.RowSpan;
                    cell.ColumnSpan = cellInfo.ColumnSpan;
                    cell.HorizonMerged = cellInfo.HMerged;
                    cell.VerticalMerged = cellInfo.VMerged;
                    // A cell covered by a merge is taken off the grid and its text emptied. A
                    // visible cell gets its layout and the skin's row fill, and is put back on the
                    // grid if it is missing.
                    if (cell.HorizonMerged || cell.VerticalMerged)
                    {
                        if (Table.CellGrid.Children.Contains(cell))
                        {
                            Table.CellGrid.Children.Remove(cell);
                        }
                        cell.CellEditor.Text = "";
                    }
                    else
                    {
                        Table.UpdateCellLayout(cell);
                        cell.Background = Table.Skin.GetFillBrushFromRow(cell.Row);
                        if (!Table.CellGrid.Children.Contains(cell))
                        {
                            Table.CellGrid.Children.Add(cell);
                        }
                    }

                }
            }

            Table.Splits.RefreshSplit();
        }

        protected virtual void SetTableCells()
        {
            
        }

        public void Redo()
        {
            RedoCore();
        }

        protected virtual void RedoCore()
        {
            
        }
    }
}
