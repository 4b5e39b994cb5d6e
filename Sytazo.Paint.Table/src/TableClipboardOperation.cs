/*
 * Copies, cuts and pastes cells of a table element, and rebuilds a table from copied data. Copying
 * serializes the selected cells into a temporary file and puts only that file's path on the
 * clipboard under the ElementSaveInfoCollection type key; pasting reads the path back, parses the
 * file and passes the result through the configured parsing filters. The filtered table data is
 * then written into the selected cells by one of two strategies, or plain clipboard text is pasted
 * into each selected cell when no table data remains. Content changes are recorded as
 * ClipboardOperation entries holding each target cell's rich text before and after, so they can be
 * undone.
 */
using Sytazo.Documents;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Controls.Texts;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Windows;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Storage;
using Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DataObject = System.Windows.DataObject;
using IDataObject = System.Windows.Forms.IDataObject;

namespace Sytazo.Paint.Table
{
    internal class TableClipboardOperation : ITableClipboard
    {
        private readonly ITableElement _owner;

        public TableClipboardOperation(ITableElement owner)
        {
            _owner = owner;
        }

        private bool CanCopy()
        {
            // Refuses when nothing is selected, when the owner is displaying, or when the single
            // selected cell's editor is editable; cut shares this check.
            return !(_owner.SelectedCells.Count < 1 || _owner.IsDisplaying || (_owner.SelectedCells.Count == 1 && _owner.SelectedCells.First().CellEditor.IsEditable));
        }

        public bool TryCopy()
        {
            if (!CanCopy())
                return false;
            System.Windows.Clipboard.SetDataObject(GetTableData());
            return true;
        }

        private DataObject GetTableData()
        {
            DataObject dataObject = new DataObject();
            if (_owner.SelectedCells.Count < 1)
                throw new ArgumentOutOfRangeException("无选中的单元格");
            TableSaveInfo tableSaveInfoFromOwner = GetTableSaveInfoFromOwner();
            // The clipboard carries only this path, so pasting works only while the file still
            // exists in the temp folder.
            string path = System.IO.Path.Combine(TableService.TempFolder, Guid.NewGuid().ToString());
            ElementSaveInfoCollection saveInfoCollection = new ElementSaveInfoCollection();
            saveInfoCollection.Elements = new List<ElementSaveInfo>()
            {
                tableSaveInfoFromOwner
            };
            File.WriteAllText(path, TableService.SaveInfoParser.Deparse(saveInfoCollection));
            dataObject.SetData(typeof (ElementSaveInfoCollection), path);
            return dataObject;
        }

        private TableSaveInfo GetTableSaveInfoFromOwner()
        {
            Element element = _owner.ToElement();
            TableSaveInfo saveInfo = new TableSaveInfo();
            saveInfo.Skin = _owner.Skin.ToSaveInfo();
            saveInfo.Rows = new List<RowSaveInfo>();
            saveInfo.ColumnWidths = new List<double>();
            saveInfo.IsWholeTable = false;
            saveInfo.CellVPadding = _owner.CellVPadding;
            saveInfo.CellHPadding = _owner.CellHPadding;
            List<List<TableCell>> tableCellsList = _owner.SortTableCells(_owner.SelectedCells);
            saveInfo.X = element.Bounds.X;
            saveInfo.Y = element.Bounds.Y;
            // Start at the extreme int values so the first selected cell replaces both bounds.
            int minColumn = int.MaxValue;
            int maxColumn = int.MinValue;
            foreach (List<TableCell> rowCells in tableCellsList)
            {
                RowSaveInfo rowSaveInfo = new RowSaveInfo();
                rowSaveInfo.Cells = new List<CellSaveInfo>();
                // Row numbers are 1-based, hence the -1 when indexing RowHeights.
                rowSaveInfo.Height = _owner.RowHeights[rowCells.First().Row - 1];
                foreach (TableCell tableCell in rowCells)
                {
                    rowSaveInfo.Cells.Add(tableCell.GetCellSaveInfo());
                    if (minColumn > tableCell.Column)
                        minColumn = tableCell.Column;
                    if (maxColumn < tableCell.Column)
                        maxColumn = tableCell.Column;
                }
                saveInfo.Rows.Add(rowSaveInfo);
            }
            // Builds a width list as long as the rightmost selected column, with -1.0 for every
            // column left of the selection, so a column's width stays at index column - 1. For
            // selected columns 3 and 4 the list is [-1, -1, w3, w4]; SetTableFromClipboard counts
            // only the positive entries and indexes from startColumn - 1.
            for (int index = 0; index < maxColumn; ++index)
            {
                if (index >= minColumn - 1)
                    saveInfo.ColumnWidths.Add(_owner.ColumnWidths[index]);
                else
                    saveInfo.ColumnWidths.Add(-1.0);
            }
            return saveInfo;
        }

        private (TableSaveInfo, TextSaveInfo) GetTableSaveInfoFromClipboard(IDataObject dataObject)
        {
            // Returns a pair of nulls when the data is not a string path or the file is gone.
            if (!(dataObject.GetData(typeof (ElementSaveInfoCollection)) is string path) || !File.Exists(path))
                return (null, null);
            ElementSaveInfoCollection saveInfoCollection = TableService.SaveInfoParser.Parse(File.ReadAllText(path)) as ElementSaveInfoCollection;
            return (saveInfoCollection?.Elements.OfType<TableSaveInfo>().OneOrDefault<TableSaveInfo>(), saveInfoCollection?.Elements.OfType<TextSaveInfo>().OneOrDefault<TextSaveInfo>());
        }

        public bool TryPaste()
        {
            if (_owner.SelectedCells.Count < 1 || _owner.IsDisplaying)
                return false;
            // Each filter receives the originally parsed table data, not an earlier filter's
            // result. A filter that forbids pasting aborts the whole paste; one that stops the
            // chain ends the loop before its own TableSaveInfo is taken, so the previous filter's
            // result is kept.
            IDataObject dataObjectEx = ClipboardHelper.GetDataObject(PerfomanceLevel.Handled);
            (TableSaveInfo tableSaveInfo, TextSaveInfo textSaveInfo) = GetTableSaveInfoFromClipboard(dataObjectEx);
            TableSaveInfo filteredTableSaveInfo = tableSaveInfo;
            foreach (ITableClipboardParsingFilter tableClipboardParsingFilter in _owner.TableConfigure.TableClipboardParsingFilterProvider.GetTableClipboardParsingFilters())
            {
                TableElementPastingFilterResult elementPastingFilterResult = tableClipboardParsingFilter.OnPasting(new TableElementPastingArgs(dataObjectEx, tableSaveInfo, textSaveInfo));
                if (!elementPastingFilterResult.CanPaste)
                    return false;
                if (!elementPastingFilterResult.CanContinueFilter)
                    break;
                filteredTableSaveInfo = elementPastingFilterResult.TableSaveInfo;
            }
            // With no table data left, ordinary clipboard content is pasted into each selected
            // cell instead.
            if (filteredTableSaveInfo == null)
            {
                PasteTextToSelectedCells();
                return true;
            }
            // Clearing the paragraph lines on a clone leaves the object returned by the filters
            // unchanged; the pasted rich text then carries no line entries from the source.
            TableSaveInfo saveInfo = (TableSaveInfo) filteredTableSaveInfo.Clone();
            saveInfo.Rows.ForEach(x => x.Cells.ForEach(y => y.Text.RichText.Paragraphs.ForEach(z => z.Lines = new List<LineSaveInfo>())));
            if (_owner.SelectedCells.Count == 1)
                PasteWithSingleSelected(saveInfo);
            else
                PasteWithMutilSelected(saveInfo);
            return true;
        }

        private void PasteTextToSelectedCells()
        {
            // Each editor is switched to editable only for the paste command and is left
            // non-editable afterwards, whatever its state was before.
            _owner.SelectedCells.ForEach(x =>
            {
                PaintTextEditor cellEditor = x.CellEditor;
                cellEditor.IsEditable = true;
                cellEditor.SelectAll();
                ApplicationCommands.Paste.Execute(null, cellEditor.TextArea);
                cellEditor.IsEditable = false;
            });
        }

        /// <summary>
        /// Maps each source cell by its offset from the source's top-left corner. With source rows
        /// 3 to 4 and columns 2 to 3 pasted at row 5, column 1, source cell (4,3) lands on row 4 -
        /// 3 + 5 = 6 and column 3 - 2 + 1 = 2.
        /// </summary>
        private void PasteWithSingleSelected(TableSaveInfo saveInfo)
        {
            TableCell firstCell = _owner.SelectedCells.First();
            int targetRow = firstCell.Row;
            int targetColumn = firstCell.Column;
            int startColumn = GetStartColumn(saveInfo.Rows);
            int sourceStartRow = saveInfo.Rows.First().Cells.First().Row;
            // Ordinary tables grow to fit the pasted block first; slide tables keep their size,
            // and the breaks below drop whatever falls outside.
            if (!_owner.IsSlideElement)
                CheckAndCreatePasteCells(saveInfo.Rows, targetRow, targetColumn);
            Dictionary<TableCell, RichTextSaveInfo> prevDic = new Dictionary<TableCell, RichTextSaveInfo>();
            Dictionary<TableCell, RichTextSaveInfo> nextDic = new Dictionary<TableCell, RichTextSaveInfo>();
            ElementUndoRedoProvider undoRedo = _owner.GetUndoRedo();
            using (IUndoRedoTransaction undoRedoTransaction = undoRedo.BeginTransaction())
            {
                foreach (RowSaveInfo rowSaveInfo in saveInfo.Rows)
                {
                    int row = rowSaveInfo.Cells.First().Row - sourceStartRow + targetRow;
                    if (row > _owner.RowCount)
                        break;
                    foreach (CellSaveInfo cell in rowSaveInfo.Cells)
                    {
                        int column = cell.Column - startColumn + targetColumn;
                        // Breaking rather than skipping relies on each row's cells being in
                        // increasing column order.
                        if (column > _owner.ColumnCount)
                            break;
                        TableCell targetCell = _owner.TableCells[row - 1][column - 1];
                        prevDic.Add(targetCell, targetCell.CellEditor.GetRichText());
                        nextDic.Add(targetCell, cell.Text.RichText);
                        targetCell.CellEditor.SetRichText(cell.Text.RichText, true);
                        if (!(cell.Remark == null))
                        {
                            // The flag is changed on the cloned save info, so pasted remarks start
                            // hidden.
                            cell.Remark.IsShowed = false;
                            undoRedoTransaction.Insert(targetCell.SetRemarkFromSaveInfoWithOperation(cell.Remark));
                        }
                    }
                }
                // Added after the remark operations, so one commit records the remarks and the
                // text change together.
                undoRedoTransaction.Insert(new ClipboardOperation(undoRedo.TheElement, prevDic, nextDic));
                undoRedoTransaction.Commit();
            }
        }

        /// <summary>
        /// Uses the first cell of the last source row for the bottom edge and the widest column
        /// across all rows for the right edge, ignoring spans. Pasting rows 1 to 3 at row 4 of a
        /// 5-row table needs row 6, so one row is appended. When the block already fits the counts
        /// are zero or negative and neither loop runs.
        /// </summary>
        private void CheckAndCreatePasteCells(
          List<RowSaveInfo> saveInfos,
          int selectedRow,
          int selectColumn)
        {
            int startRow = saveInfos.First().Cells.First().Row;
            int startColumn = GetStartColumn(saveInfos);
            int lastTargetRow = saveInfos.Last().Cells.First().Row - startRow + selectedRow;
            int lastTargetColumn = GetEndColumn(saveInfos) - startColumn + selectColumn;
            int rowsToAdd = lastTargetRow - _owner.RowCount;
            int columnsToAdd = lastTargetColumn - _owner.ColumnCount;
            for (int index = 0; index < rowsToAdd; ++index)
                _owner.TableConfigure.WiresOperation.InsertRow(_owner.RowCount + 1, _owner.InitialHeight, CellPosition.Bottom);
            for (int index = 0; index < columnsToAdd; ++index)
                _owner.TableConfigure.WiresOperation.InsertColumn(_owner.ColumnCount + 1, _owner.InitialWidth, CellPosition.Right);
        }

        /// <summary>
        /// Flattens the targets in sorted order and fills them by cycling through the source cells:
        /// with 2 source cells and 5 targets, source indexes 0, 1, 0, 1, 0 are used. At least one
        /// source cell is expected, because the modulo divides by zero otherwise. Remarks are not
        /// pasted here and no transaction is opened.
        /// </summary>
        private void PasteWithMutilSelected(TableSaveInfo saveInfo)
        {
            List<TableCell> targetCells = new List<TableCell>();
            _owner.SortTableCells(_owner.SelectedCells).ForEach(x => targetCells.AddRange(x));
            Dictionary<TableCell, RichTextSaveInfo> prevDic = new Dictionary<TableCell, RichTextSaveInfo>();
            Dictionary<TableCell, RichTextSaveInfo> nextDic = new Dictionary<TableCell, RichTextSaveInfo>();
            List<CellSaveInfo> saveCells = new List<CellSaveInfo>();
            saveInfo.Rows.ForEach(x => saveCells.AddRange(x.Cells));
            for (int index = 0; index < targetCells.Count; ++index)
            {
                CellSaveInfo cell = saveCells[index % saveCells.Count];
                prevDic.Add(targetCells[index], targetCells[index].CellEditor.GetRichText());
                nextDic.Add(targetCells[index], cell.Text.RichText);
                targetCells[index].CellEditor.SetRichText(cell.Text.RichText, true);
            }
            // When GetUndoRedo returns null, the null-conditional call skips the insert and its
            // argument, including the second GetUndoRedo call.
            _owner.GetUndoRedo()?.Insert(new ClipboardOperation(_owner.GetUndoRedo().TheElement, prevDic, nextDic));
        }

        /// <summary>
        /// Returns int.MaxValue for an empty row list; Min throws if any row has no cells.
        /// </summary>
        private int GetStartColumn(List<RowSaveInfo> saveInfo)
        {
            int startColumn = int.MaxValue;
            foreach (RowSaveInfo rowSaveInfo in saveInfo)
                startColumn = Math.Min(rowSaveInfo.Cells.Min<CellSaveInfo>(x => x.Column), startColumn);
            return startColumn;
        }

        /// <summary>
        /// Mirrors GetStartColumn, taking the largest column and returning int.MinValue for an
        /// empty list.
        /// </summary>
        private int GetEndColumn(List<RowSaveInfo> saveInfos)
        {
            int endColumn = int.MinValue;
            foreach (RowSaveInfo saveInfo in saveInfos)
                endColumn = Math.Max(saveInfo.Cells.Max<CellSaveInfo>(x => x.Column), endColumn);
            return endColumn;
        }

        public bool TryCut()
        {
            if (!CanCopy())
                return false;
            TryCopy();
            // Texts are captured before the transaction opens, while the cells still hold their
            // content.
            Dictionary<TableCell, RichTextSaveInfo> prevDic = _owner.SelectedCells.ToDictionary<TableCell, TableCell, RichTextSaveInfo>(x => x, x => x.CellEditor.GetRichText());
            using (IUndoRedoTransaction transaction = _owner.GetUndoRedo().BeginTransaction())
            {
                _owner.SelectedCells.ForEach(x =>
                {
                    if (x.HasRemark)
                    {
                        transaction.Insert(x.RemarkController.DeleteWithIOperation());
                    }
                    // Replacing the characters with an empty list clears the cell text; the remark
                    // deletions above go into the same transaction.
                    x.CellEditor.SetChars(new List<ICharObject>());
                });
                Dictionary<TableCell, RichTextSaveInfo> nextDic = _owner.SelectedCells.ToDictionary<TableCell, TableCell, RichTextSaveInfo>(x => x, x => x.CellEditor.GetRichText());
                transaction.Insert(new ClipboardOperation(_owner.GetUndoRedo().TheElement, prevDic, nextDic));
                transaction.Commit();
            }
            return true;
        }

        /// <summary>
        /// Builds a new grid from saved data and appends it to the owner's TableCells, so it
        /// expects an empty table. The height of the copied block comes from the last saved row's
        /// first cell: rows 2 to 4 with a row span of 1 give 4 + 1 - 2 = 3 rows. The width is the
        /// number of positive column widths, which skips the -1.0 placeholders.
        /// </summary>
        public void SetTableFromClipboard(TableSaveInfo saveInfo)
        {
            _owner.CellHPadding = saveInfo.CellHPadding;
            _owner.CellVPadding = saveInfo.CellVPadding;
            int startColumn = GetStartColumn(saveInfo.Rows);
            int columns = saveInfo.ColumnWidths.Count<double>(x => x > 0.0);
            int startRow = saveInfo.Rows.First().Cells.First().Row;
            CellSaveInfo cellSaveInfo = saveInfo.Rows.Last().Cells.First();
            int lastRow = cellSaveInfo.Row;
            int rowSpan = cellSaveInfo.RowSpan;
            int rows = lastRow + rowSpan - startRow;
            SetTableRowAndColumn(startRow, rows, startColumn, columns, saveInfo);
            int rowSaveInfoIndex = 0;
            // Walks the grid and the saved rows in parallel. A grid row without a matching saved
            // row, such as one fully covered by a vertical merge, gets only blank cells, and
            // rowSaveInfoIndex moves on only after a match.
            for (int rowIndex = 0; rowIndex < rows; ++rowIndex)
            {
                List<TableCell> tableCellList = new List<TableCell>();
                bool hasSavedRow = false;
                if (rowSaveInfoIndex < saveInfo.Rows.Count)
                    hasSavedRow = saveInfo.Rows[rowSaveInfoIndex].Cells.First().Row - startRow == rowIndex;
                int cellSaveInfoIndex = 0;
                for (int columnIndex = 0; columnIndex < columns; ++columnIndex)
                {
                    TableCell cell = _owner.CreateCell(0.0, 0.0, rowIndex + 1, columnIndex + 1);
                    // Saved cells must be in increasing column order; columns with no saved cell
                    // keep the blank new cell.
                    if (hasSavedRow && saveInfo.Rows[rowSaveInfoIndex].Cells.Count > cellSaveInfoIndex && saveInfo.Rows[rowSaveInfoIndex].Cells[cellSaveInfoIndex].Column - startColumn == columnIndex)
                    {
                        CellSaveInfo savedCell = saveInfo.Rows[rowSaveInfoIndex].Cells[cellSaveInfoIndex];
                        cell.SetCellSaveInfo(savedCell, _owner.Skin);
                        ++cellSaveInfoIndex;
                    }
                    // Layout is updated before merge flags are set, so covered cells are laid out
                    // as well.
                    _owner.UpdateCellLayout(cell, true);
                    tableCellList.Add(cell);
                }
                _owner.TableCells.Add(tableCellList);
                if (hasSavedRow)
                    ++rowSaveInfoIndex;
            }
            // Merge flags must be set before the visual tree is filled, because only cells that
            // are not covered are added.
            SetHMergedAndVMerged(_owner.TableCells);
            _owner.TableCells.ForEach(x => x.ForEach(y =>
            {
                if (y.HorizonMerged || y.VerticalMerged)
                    return;
                _owner.AddCellToVisualTree(y);
            }));
        }

        /// <summary>
        /// Marks every cell covered by a span and gives it the remaining span. For a 2x2 merge at
        /// (0,0), (1,0) becomes vertically merged and (0,1) horizontally merged, each keeping the
        /// other span of 2; visiting those two then marks (1,1) with both flags. Spans are assumed
        /// to stay inside the grid.
        /// </summary>
        private void SetHMergedAndVMerged(List<List<TableCell>> cells)
        {
            for (int rowIndex = 0; rowIndex < cells.Count; ++rowIndex)
            {
                for (int columnIndex = 0; columnIndex < cells[rowIndex].Count; ++columnIndex)
                {
                    TableCell tableCell = cells[rowIndex][columnIndex];
                    if (tableCell.RowSpan > 1)
                    {
                        for (int rowOffset = 1; rowOffset < tableCell.RowSpan; ++rowOffset)
                        {
                            cells[rowIndex + rowOffset][columnIndex].VerticalMerged = true;
                            cells[rowIndex + rowOffset][columnIndex].RowSpan = tableCell.RowSpan - rowOffset;
                            cells[rowIndex + rowOffset][columnIndex].ColumnSpan = tableCell.ColumnSpan;
                        }
                    }
                    if (tableCell.ColumnSpan > 1)
                    {
                        for (int columnOffset = 1; columnOffset < tableCell.ColumnSpan; ++columnOffset)
                        {
                            cells[rowIndex][columnIndex + columnOffset].HorizonMerged = true;
                            cells[rowIndex][columnIndex + columnOffset].ColumnSpan = tableCell.ColumnSpan - columnOffset;
                            cells[rowIndex][columnIndex + columnOffset].RowSpan = tableCell.RowSpan;
                        }
                    }
                }
            }
        }

        private void SetTableRowAndColumn(
          int startRow,
          int rows,
          int startColumn,
          int columns,
          TableSaveInfo saveInfo)
        {
            int rowSaveInfoIndex = 0;
            for (int rowIndex = 0; rowIndex < rows; ++rowIndex)
            {
                // Every row first gets the default height, so writing by rowIndex expects
                // RowHeights to start empty; rows matched to a saved row then take that row's
                // height.
                _owner.RowHeights.Add(TableLayoutHelper.DefaultRowHeight);
                if (rowSaveInfoIndex < saveInfo.Rows.Count && saveInfo.Rows[rowSaveInfoIndex].Cells.First().Row - startRow == rowIndex)
                {
                    _owner.RowHeights[rowIndex] = saveInfo.Rows[rowSaveInfoIndex].Height;
                    ++rowSaveInfoIndex;
                }
            }
            for (int index = 0; index < columns; ++index)
                _owner.ColumnWidths.Add(saveInfo.ColumnWidths[startColumn - 1 + index]);
            // The total size is derived from the heights and widths just filled in, before the
            // saved skin is applied.
            _owner.SetSizeFromRowAndColumn();
            _owner.Skin = saveInfo.Skin.ToTableSkin();
        }
    }
}
