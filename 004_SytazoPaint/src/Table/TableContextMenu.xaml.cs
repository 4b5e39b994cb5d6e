/*
 * Context menu that runs clipboard, row, column, merge and cover commands on one table, recording
 * structural changes with the table's undo-redo stack. Delete handlers record nothing when the
 * table returns no undo record. Merge and demerge handlers first check which selected cells
 * qualify, then record the operation before applying it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Sytazo.Documents;

namespace Sytazo.Paint.Table
{
    /// <summary>
    /// TableContextMenu.xaml 的交互逻辑
    /// </summary>
    public partial class TableContextMenu
    {
        public TableContextMenu(TableElement table)
        {
            InitializeComponent();
            this._table = table;
        }

        /// <summary>
        /// The table whose selection and operations every handler acts on.
        /// </summary>
        private readonly TableElement _table;

        private void Copy_OnClick(object sender, RoutedEventArgs e)
        {
            this._table.TableClipboard.Copy();
        }

        private void Cut_OnClick(object sender, RoutedEventArgs e)
        {
            this._table.TableClipboard.Cut();
        }

        private void Paste_OnClick(object sender, RoutedEventArgs e)
        {
            this._table.TableClipboard.TryPaste();
        }

        private void DeleteRow_OnClick(object sender, RoutedEventArgs e)
        {
            // A null result means nothing was deleted, so no undo entry is added.
            var undo = this._table.DeleteRow();
            if (undo == null) return;
            // GetUndoRedo may return null, in which case the change is made but not recorded.
            this._table.GetUndoRedo()?.Insert(undo);
        }

        private void DeleteColumn_OnClick(object sender, RoutedEventArgs e)
        {
            var undo =  this._table.DeleteColumn();
            if(undo != null)
                this._table.GetUndoRedo()?.Insert(undo);
        }

        private void DeleteTable_OnClick(object sender, RoutedEventArgs e)
        {
            this._table.RemoveSelfSmartly();
        }


        private void InsertTopRow_OnClick(object sender, RoutedEventArgs e)
        {
            var undo = this._table.InsertTopRow();
            this._table.GetUndoRedo()?.Insert(undo);
        }

        private void InsertBottomRow_OnClick(object sender, RoutedEventArgs e)
        {
            var undo = this._table.InsertBottomRow();
            this._table.GetUndoRedo()?.Insert(undo);
        }

        private void InsertLeftColumn_OnClick(object sender, RoutedEventArgs e)
        {
            var undo = this._table.InsertLeftColumn();
            this._table.GetUndoRedo()?.Insert(undo);
        }

        private void InsertRightColumn_OnClick(object sender, RoutedEventArgs e)
        {
            var undo =  this._table.InsertRightColumn();
            this._table.GetUndoRedo()?.Insert(undo);
        }

        private void Merge_OnClick(object sender, RoutedEventArgs e)
        {
            // Nothing happens unless the current selection can be merged. The operation receives
            // its own list copy of the selection, built before MergeCells runs.
            if (!this._table.MergeOperation.CanMerge(this._table.SelectedCells)) return;
            this._table.GetUndoRedo()?.Insert(new MergeOperation(this._table, this._table.SelectedCells.ToList()));
            this._table.MergeOperation.MergeCells(this._table.SelectedCells);
        }

        private void Demerge_OnClick(object sender, RoutedEventArgs e)
        {
            // Only selected cells that can be demerged are kept, and if none qualify nothing is
            // recorded or changed.
            var cells = this._table.SelectedCells.Where(x => this._table.MergeOperation.CanDemerge(x)).ToList();
            if (cells.Count < 1) return;
            this._table.GetUndoRedo()?.Insert(new DemergeOperation(this._table, cells));
            cells.ForEach(x => this._table.MergeOperation.DemergeCell(x));
        }

        private void AddCover_OnClick(object sender, RoutedEventArgs e)
        {
            // Every selected cell is marked erasable first, then one operation covering the same
            // selection is recorded.
            foreach (var cell in this._table.SelectedCells)
            {
                cell.IsErasable = true;
            }
            this._table.GetUndoRedo()?.Insert(new SetErasedOperation(this._table.SelectedCells));
        }
    }
}
