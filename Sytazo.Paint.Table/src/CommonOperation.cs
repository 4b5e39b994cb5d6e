/*
 * Undo/redo operations for table edits: each one captures the state it needs when it is
 * constructed, restores that state in OnUndo, and in OnRedo repeats the edit through the table's
 * own operations or by raising the original event again. CommonOperation snapshots every cell's
 * spans, merged flags and background. Its undo first calls the SetTableCells hook, so that
 * subclasses can put back removed rows or columns, and then rewrites every cell from the snapshot.
 * DeleteColumnOperation and DeleteRowOperation use that hook to reinsert the cells they saved.
 * UnmergeOperation restores merged regions from span records kept for each cell.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Linq;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Paint.Remark;
using Sytazo.Windows.TextEditorPlus;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Storage;

namespace Sytazo.Paint.Table
{
    /// <summary>
    /// Table通用操作类
    /// </summary>
    public class CommonOperation : ElementOperation
    {
        /// <summary>
        /// Table
        /// </summary>
        protected ITableElement Table { get; }
        /// <summary>
        /// One CellInfo per cell, indexed [row][column] exactly like TableCells at construction. It
        /// only lines up with the table once the table has that shape again.
        /// </summary>
        private readonly List<List<CellInfo>> _infos;

        /// <summary>
        /// 创建（全部复制）
        /// </summary>
        public CommonOperation(ITableElement table) : base(table.ToElement())
        {
            Table = table;
            if (Slide.GetSlide(table.ToElement()) == null)
            {
                ShouldGotoSlide = false;
            }

            // Captured last, because GetCellInfo reads Table, which has to be set first.
            _infos = GetCellInfo();
        }

        /// <summary>
        /// 获取单元格信息。
        /// </summary>
        private List<List<CellInfo>> GetCellInfo()
        {
            var infos = new List<List<CellInfo>>();
            foreach (var row in Table.TableCells)
            {
                // Uses the Background overload, so Text stays null in these snapshots.
                var rowCells = row.Select(c => new CellInfo(c.RowSpan,
                    c.ColumnSpan, c.HorizonMerged, c.VerticalMerged, c.Background)).ToList();
                infos.Add(rowCells);
            }

            return infos;
        }

        /// <summary>
        /// 撤销，恢复数据。
        /// </summary>
        protected override void OnUndo()
        {
            // Order matters: SetTableCells first restores the grid shape, so that the [i][j]
            // indexes used below match the snapshot taken in the constructor.
            SetTableCells();
            SetTableDataToInitState();
        }

        /// <summary>
        /// 恢复表格初始数据
        /// </summary>
        protected void SetTableDataToInitState()
        {
            SetTableDataByCellInfos(_infos);
        }

        //按照传进来的信息设置表格,比如设置合并信息，高度，背景等
        protected void SetTableDataByCellInfos(List<List<CellInfo>> infos)
        {
            // Loops over the table's current size and reads infos at the same i and j. infos must
            // therefore have at least as many rows and columns, otherwise the indexing throws.
            for (var i = 0; i < Table.TableCells.Count; i++)
            {
                for (var j = 0; j < Table.TableCells[i].Count; j++)
                {
                    var info = infos[i][j];
                    var cell = Table.TableCells[i][j];
                    // Row and Column are 1-based. For example, the cell at TableCells[0][2] gets
                    // Row 1 and Column 3.
                    cell.Row = i + 1;
                    cell.Column = j + 1;
                    cell.RowSpan = info.RowSpan;
                    cell.ColumnSpan = info.ColumnSpan;

                    // 为了让cell的横纵向合并和体现效果能和数据模型一致，所以设置设置顺序遵从：先横向合并，再用HorizonMerged属性,垂直合并同样
                    cell.HorizonMerged = info.HMerged;
                    cell.VerticalMerged = info.VMerged;
                    cell.Background = info.Background;
                    // A cell covered by a merge is taken out of the visual tree and its text is
                    // emptied. Any other cell is laid out and added back.
                    if (cell.HorizonMerged || cell.VerticalMerged)
                    {
                        Table.RemoveCellFromVisualTree(cell);
                        cell.CellEditor.SetChars(new List<ICharObject>());
                    }
                    else
                    {
                        Table.UpdateCellLayout(cell, false);
                        Table.AddCellToVisualTree(cell);
                    }
                }
            }

            // The border is redrawn once, after every cell has been set.
            Table.UpdateTableBorder();
        }

        /// <summary>
        /// 设置单元格。
        /// </summary>
        protected virtual void SetTableCells()
        {
        }

        /// <summary>
        /// 重做。
        /// </summary>
        protected override void OnRedo()
        {
            // The base RedoCore does nothing; subclasses override it to repeat their edit.
            RedoCore();
        }

        /// <summary>
        /// 重做。
        /// </summary>
        protected virtual void RedoCore()
        {
        }
    }

    /// <summary>
    /// 表格内容大小变化的“撤销/重做”操作
    /// </summary>
    internal class ContentSizeChangedOperation : ElementOperation
    {
        /// <summary>
        /// 表格数据
        /// </summary>
        private readonly ITableElement table;

        /// <summary>
        /// 自动调整之前的行高
        /// </summary>
        private readonly List<double> previousRowHeights;

        /// <summary>
        /// 自动调整之前的列宽
        /// </summary>
        private readonly List<double> previousColumnWidths;

        /// <summary>
        /// 单元格内容变化的事件参数
        /// </summary>
        private readonly ContentSizeChangedRoutedEventArgs _args;

        /// <summary>
        /// 自动调整之前的位置
        /// </summary>
        private readonly Point _previousLocation;

        /// <summary>
        /// 单元格
        /// </summary>
        private readonly TableCell _cell;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="table">实例</param>
        /// <param name="cell">单元格实例</param>
        /// <param name="e">事件参数</param>
        public ContentSizeChangedOperation(ITableElement table, TableCell cell,
            ContentSizeChangedRoutedEventArgs e) : base(table.ToElement())
        {
            var element = table.ToElement();
            var slide = Slide.GetSlide(element);
            if (slide != null)
            {
                // SlideId is only set when the table sits on a slide.
                SlideId = slide.Id;
            }

            this.table = table;
            // The location is saved along with the sizes, because undo puts all three back.
            _previousLocation = element.Location;
            previousRowHeights = this.table.RowHeights.ToList();
            previousColumnWidths = this.table.ColumnWidths.ToList();
            _cell = cell;
            _args = e;
        }

        /// <inheritdoc />
        protected override void OnUndo()
        {
            // A direct cast, so the ITableElement passed in has to be a Framework.Element.
            var tableElement = (Framework.Element) table;

            this.table.RowHeights = previousRowHeights.ToList();
            this.table.ColumnWidths = previousColumnWidths.ToList();
            tableElement.Location = _previousLocation;
            this.table.SetSizeFromRowAndColumn();
            this.table.TableCells.ForEach(x =>
            {
                x.ForEach(y => { table.UpdateCellLayout(y, false); });
            });
            this.table.UpdateTableBorder();
            // After the sizes are restored, the focus rectangle is shown and the sort controller
            // is hidden.
            this.table.ShowFocusRectangle(true);
            this.table.SortManager.HideCtroller();
        }

        /// <inheritdoc />
        protected override void OnRedo()
        {
            // No resulting sizes are stored. Redo raises the saved event on the same cell again,
            // so its handlers recompute the sizes.
            _cell.RaiseEvent(_args);
        }
    }

    /// <summary>
    /// 删除单元格内容撤销类
    /// </summary>
    internal class DeleteCellContentOperation : ElementOperation
    {
        /// <summary>
        /// Maps each affected cell to its rich text as the caller captured it before deletion.
        /// </summary>
        private readonly Dictionary<TableCell, RichTextSaveInfo> _cells;

        /// <summary>
        /// 删除单元格内容
        /// </summary>
        /// <param name="element">画布</param>
        /// <param name="cells">单元格信息</param>
        public DeleteCellContentOperation(Framework.Element element,
            Dictionary<TableCell, RichTextSaveInfo> cells) : base(element)
        {
            _cells = cells;
        }

        /// <inheritdoc />
        protected override void OnUndo()
        {
            foreach (var r in _cells)
            {
                // Undo writes each saved rich text back into its own cell's editor.
                r.Key.CellEditor.SetRichText(r.Value, true);
            }
        }

        /// <inheritdoc />
        protected override void OnRedo()
        {
            // Redo empties each cell by giving its editor an empty character list.
            _cells.Keys.ForEach(x => { x.CellEditor.SetChars(new List<ICharObject>()); });
        }
    }

    /// <summary>
    /// 删除列操作类。
    /// </summary>
    public class DeleteColumnOperation : CommonOperation
    {
        private readonly List<int> _deleteColumns;
        /// <summary>
        /// Key is the 1-based column number; the value is that column's cells from the top row
        /// down.
        /// </summary>
        private readonly Dictionary<int, List<TableCell>> _columnCells;
        private readonly List<double> _initColumnWidths;

        /// <summary>
        /// 构造函数。
        /// </summary>
        public DeleteColumnOperation(ITableElement table, List<int> deleteColumns) : base(table)
        {
            // Sorted ascending, so that undo reinserts lower columns first and each one lands at
            // its original index. For example, deleting columns 4 and 2 from [1,2,3,4,5] leaves
            // [1,3,5]; inserting 2 at index 1 and then 4 at index 3 rebuilds [1,2,3,4,5].
            _deleteColumns = deleteColumns.OrderBy(x => x).ToList();
            _initColumnWidths = Table.ColumnWidths.ToList();

            _columnCells = new Dictionary<int, List<TableCell>>();
            var i = 0;
            // The bound uses the unsorted list's count, which equals the sorted one's, while index
            // i reads the sorted list.
            while (i < deleteColumns.Count)
            {
                // Takes the cell in that column from every row, before any deletion. A repeated
                // column number makes Dictionary.Add throw.
                var cells = table.TableCells.Select(x => x[_deleteColumns[i] - 1]).ToList();
                _columnCells.Add(_deleteColumns[i], cells);
                i++;
            }
        }

        /// <summary>
        /// 设置单元格。
        /// </summary>
        protected override void SetTableCells()
        {
            // Widths are restored before the cells go back in. The base OnUndo then rewrites every
            // cell from its snapshot.
            Table.ColumnWidths = _initColumnWidths.ToList();
            Table.SetSizeFromRowAndColumn();
            foreach (var deleteColumn in _deleteColumns)
            {
                for (var j = 0; j < _columnCells[deleteColumn].Count; j++)
                {
                    var cell = _columnCells[deleteColumn][j];
                    // The j-th saved cell goes back into row j, at the column's zero-based
                    // position.
                    Table.TableCells[j].Insert(deleteColumn - 1, cell);
                    // Re-adds the reinserted cell's remark when it has a remark controller.
                    cell.RemarkController?.Add();
                }
            }

            Table.ClearSelectedCells();
        }

        /// <summary>
        /// 重做。
        /// </summary>
        protected override void RedoCore()
        {
            // Redo deletes the same sorted columns through the table's wires operation.
            Table.TableConfigure.WiresOperation.DeleteColumn(_deleteColumns);
        }
    }

    /// <summary>
    /// 删除行操作类。
    /// </summary>
    public class DeleteRowOperation : CommonOperation
    {
        private readonly List<int> _deleteRows;
        private readonly Dictionary<int, List<TableCell>> _rowCells = new Dictionary<int, List<TableCell>>();
        private readonly List<double> _rowHeights;
        /// <summary>
        /// A copy of the sort manager's SrcOrder, or null when there was none at construction.
        /// </summary>
        private readonly List<string> _razorBarOrder;

        /// <summary>
        /// 构造函数。
        /// </summary>
        public DeleteRowOperation(ITableElement table, List<int> deleteRows) : base(table)
        {
            // Sorted ascending for the same reason as in DeleteColumnOperation: inserting lower
            // rows first puts every row back at its original index.
            _deleteRows = deleteRows.OrderBy(x => x).ToList();
            _rowHeights = table.RowHeights.ToList();
            if (table.SortManager.SrcOrder != null)
            {
                _razorBarOrder = table.SortManager.SrcOrder.ToList();
            }

            foreach (var deleteRow in deleteRows)
            {
                // Keyed by the 1-based row number. ToList copies the row list, so the saved list
                // keeps its cells after the row is removed. A repeated row number makes Add throw.
                _rowCells.Add(deleteRow, table.TableCells[deleteRow - 1].ToList());
            }
        }

        /// <summary>
        /// 设置单元格。
        /// </summary>
        protected override void SetTableCells()
        {
            Table.RowHeights = _rowHeights.ToList();
            Table.SetSizeFromRowAndColumn();
            foreach (var deleteRow in _deleteRows)
            {
                // Reinserts the saved list itself, not a copy, at the zero-based position of that
                // row.
                Table.TableCells.Insert(deleteRow - 1, _rowCells[deleteRow]);
                _rowCells[deleteRow].ForEach(x => { x.RemarkController?.Add(); });
            }

            // SrcOrder is only restored when one existed at construction.
            if (_razorBarOrder != null)
            {
                Table.SortManager.SrcOrder = _razorBarOrder.ToList();
            }

            Table.ClearSelectedCells();
        }

        /// <summary>
        /// 重做。
        /// </summary>
        protected override void RedoCore()
        {
            Table.TableConfigure.WiresOperation.DeleteRow(_deleteRows);
        }
    }

    /// <summary>
    /// 单元格拆分合并操作。
    /// </summary>
    public class UnmergeOperation : ElementOperation
    {
        private readonly ITableElement _table;
        /// <summary>
        /// Key is each merged cell that is being split, and the value is its IsErasable flag before
        /// the split.
        /// </summary>
        private readonly Dictionary<TableCell, bool> _cells;
        private readonly List<double> _initRowHeights;
        private readonly Dictionary<TableCell, CellInfo> _spanInfos;

        /// <inheritdoc />
        public UnmergeOperation(ITableElement table, List<TableCell> cells) : base((Framework.Element) table)
        {
            _table = table;

            // 记录原先是否可擦除。
            _cells = cells.ToDictionary(x => x, x => x.IsErasable);
            _initRowHeights = _table.RowHeights.ToList();
            _spanInfos = GetSpanInfos(cells);
        }

        /// <summary>
        /// Records the spans, merged flags and background of every cell in each merged cell's
        /// RowSpan × ColumnSpan block, starting at its 1-based Row and Column. For example, a cell
        /// at Row 2, Column 3 with both spans 2 records TableCells[1][2], [1][3], [2][2] and
        /// [2][3].
        /// </summary>
        private Dictionary<TableCell, CellInfo> GetSpanInfos(List<TableCell> cells)
        {
            var res = new Dictionary<TableCell, CellInfo>();
            foreach (var cell in cells)
            {
                for (var i = 0; i < cell.RowSpan; i++)
                {
                    for (var j = 0; j < cell.ColumnSpan; j++)
                    {
                        var c = _table.TableCells[i + cell.Row - 1][j + cell.Column - 1];
                        // Overlapping blocks make Add throw, because a cell would be recorded
                        // twice.
                        res.Add(c, new CellInfo(c.RowSpan, c.ColumnSpan, c.HorizonMerged,
                            c.VerticalMerged, c.Background));
                    }
                }
            }

            return res;
        }

        /// <inheritdoc />
        protected override void OnUndo()
        {
            // Undo order: row heights come back first, then cells outside merges are laid out,
            // then the merged spans are reapplied, the cells are arranged and the border is
            // redrawn. The IsErasable flags are restored last.
            _table.RowHeights = _initRowHeights.ToList();
            _table.SetSizeFromRowAndColumn();
            SetCellLayout();

            SetToMergeData();

            TableExtension.ArrangeTableCells(_table);
            _table.UpdateTableBorder();
            _table.ClearSelectedCells();

            _cells.ForEach(x => { x.Key.IsErasable = x.Value; });
        }

        private void SetCellLayout()
        {
            // Lays out only from the topmost affected row downward and skips cells that are
            // currently covered by a merge. Min throws if the cell set is empty.
            for (var i = _cells.Keys.Min(x => x.Row) - 1; i < _table.RowCount; i++)
            {
                for (var j = 0; j < _table.ColumnCount; j++)
                {
                    var cell = _table.TableCells[i][j];
                    if (!cell.HorizonMerged && !cell.VerticalMerged)
                    {
                        _table.UpdateCellLayout(cell, false);
                    }
                }
            }
        }

        /// <summary>
        /// Uses each merged cell's saved span to walk its block and writes back every covered
        /// cell's saved spans and merged flags.
        /// </summary>
        private void SetToMergeData()
        {
            // 还原原单元格信息
            foreach (var s in _cells)
            {
                var info = _spanInfos[s.Key];
                for (var i = 0; i < info.RowSpan; i++)
                {
                    for (var j = 0; j < info.ColumnSpan; j++)
                    {
                        var cell = _table.TableCells[i + s.Key.Row - 1][j + s.Key.Column - 1];
                        cell.RowSpan = _spanInfos[cell].RowSpan;
                        cell.ColumnSpan = _spanInfos[cell].ColumnSpan;
                        cell.HorizonMerged = _spanInfos[cell].HMerged;
                        cell.VerticalMerged = _spanInfos[cell].VMerged;

                        _table.UpdateCellLayout(cell, false);
                        // 去掉合并后的冗余单元格,保留最开始的原始左上角单元格
                        if (!Equals(cell, s.Key))
                        {
                            _table.RemoveCellFromVisualTree(cell);
                        }
                    }
                }
            }
        }

        /// <inheritdoc />
        protected override void OnRedo()
        {
            // Redo splits each originally merged cell again through the table's merge operation.
            _cells.Keys.ForEach(x => { _table.TableConfigure.MergeOperation.UnmergeCell(x); });
        }
    }
}
