/*
 * Keeps a table as a WPF element: a row-major grid of TableCell controls in CellGrid, plus
 * RowHeights and ColumnWidths lists whose sums set the element's size and whose counts define
 * RowCount and ColumnCount. A table is built either from row and column counts or from a
 * TableSaveInfo, and its borders can be written from, or summarised into, a
 * TableCellsBorderStyleInfo. Selection works on two levels: Selected and Unselected add and remove
 * the adorner for the element as a whole, while SelectedCells holds the cell selection made by
 * clicks, drags, decorator bars and keyboard. TableCells, RowHeights and ColumnWidths are shared
 * state that must stay in step: RearrangeTable throws when they disagree. Mouse down records the
 * press point and cell that mouse move then builds on, and structural edits such as inserting or
 * reordering rows and columns are pushed to the undo provider.
 */
using Sytazo.Documents;
using Sytazo.Paint.Features.Elements.Shapes.Utils;
using Sytazo.Paint.Features.Transformation;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Controls.Texts;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Table.Extensions;
using Sytazo.Paint.Table.Utils;
using Sytazo.Storage;
using Sytazo.Windows.Mathematics;
using Sytazo.Windows.TextEditorPlus;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Windows.Controls;
using Win32 = Sytazo.Windows.Native.Win32;

namespace Sytazo.Paint.Table
{
    /// <summary>
    /// TableElement.xaml 的交互逻辑
    /// </summary>
    public partial class TableElement : Element, ITableElement, ITable, ITableData, ISelectionSensitive, ISavable<TableSaveInfo>, ISavable,
                                        ITransformSensitive, INotifyTextEditorCollectionChanged, IPaintTextEditors, ICustomPaintTextEditor,
                                        IElementInitialize, IPermittedTransform, ITableClipboardParsingFilterProvider, ISelectionKeyboardSensitive
    {
        /// <summary>
        /// Starting horizontal padding for new tables, and also the lowest padding SetWholeTable
        /// accepts from saved data.
        /// </summary>
        private const double DefaultCellHPadding = 24d;

        /// <summary>
        /// Vertical counterpart of DefaultCellHPadding, used the same two ways.
        /// </summary>
        private const double DefaultCellVPadding = 24d;

        /// <summary>
        /// Inherited attached property: the constructor sets it on the table itself, so cells,
        /// decorator parts and other descendants can find their owning table through
        /// GetTableElement.
        /// </summary>
        public static readonly DependencyProperty TableElementProperty = DependencyProperty.RegisterAttached(
            "TableElement", typeof(TableElement), typeof(TableElement),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Inherited display flag; while it is true, mouse down and mouse move do nothing past the
        /// right-button branch, and RefreshDecoratorLayout hides the decorator.
        /// </summary>
        public static readonly DependencyProperty IsDisplayingProperty = DependencyProperty.RegisterAttached(
            "IsDisplaying", typeof(bool), typeof(TableElement),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Inherited filter that the explicit GetTableClipboardParsingFilters implementation yields
        /// when a value is set on this element or an ancestor.
        /// </summary>
        public static readonly DependencyProperty DefaultTableClipboardParsingFilterProperty = DependencyProperty.RegisterAttached(
            "DefaultTableClipboardParsingFilterProperty", typeof(ITableClipboardParsingFilter), typeof(TableElement),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Fetched from TableExtension in the constructor; the operator properties below (wires,
        /// merge, cell events, clipboard, adaptation) all read through it.
        /// </summary>
        private readonly ITableConfigure tableConfigure;
        private readonly IMenuOperator menuOperator;
        private readonly SortManager sortManager;
        /// <summary>
        /// May stay null; GetUndoRedo then builds a fresh provider on each call instead of storing
        /// one.
        /// </summary>
        private ElementUndoRedoProvider undoRedoProvider;
        private TableSkin skin;
        private TableAdorner adorner;
        private bool canHeaderRowVerticalAdjust = true;
        private bool canHeaderColumnHorizontalAdjust = true;
        /// <summary>
        /// Starts true because no adorner is added until the first Selected call; it is only
        /// written into the trace message when a duplicate add is detected.
        /// </summary>
        private bool isAdornerRemoved = true;

        /// <summary>
        /// 选中次数与取消选中次数
        /// </summary>
        private ValueTuple<int, int> selectionCounts;

        /// <summary>
        /// 1-based (row, column) of the cell under the last mouse-down; a 0 in either item makes
        /// mouse move return at once.
        /// </summary>
        private ValueTuple<int, int> mouseDownCellPosition;
        /// <summary>
        /// Press point used by CanSelectedArea to require a drag of at least 20 units before area
        /// selection starts.
        /// </summary>
        private Point mouseDownPoint;
        /// <summary>
        /// Bounds size captured in TransformStarted so TransformCompleted can scale the layout from
        /// it to the final size.
        /// </summary>
        private Size transformStartSize;
        /// <summary>
        /// Index bounds of the cell selection, captured when Shift is held in OnPreviewKeyPress.
        /// </summary>
        private IndexRect selectedIndexRect;

        /// <summary>
        /// The attached property is set on the table itself so descendants inherit it. SortManager
        /// is created after InitializeComponent because SortCtrl returns the XAML-named
        /// SortController, which is assigned only then.
        /// </summary>
        public TableElement()
        {
            SetTableElement(this, this);
            InitializeComponent();
            tableConfigure = TableExtension.GetTableConfigure(this);
            sortManager = new SortManager(this, SortCtrl);
            menuOperator = TableExtension.GetMenuOperator(this);
            this.BoundsChanged += TableElement_BoundsChanged;
            TableConfigure.CellOperator.AddListener();
            // Routes the cells' add-remark routed event to OnAddRemark, which may widen the
            // column.
            TableCellAttachedRoutedEventExtension.AddAddRemarkHandler(this, OnAddRemark);
        }

        public static TableElement GetTableElement(DependencyObject obj)
        {
            return (TableElement)obj.GetValue(TableElementProperty);
        }

        public static void SetTableElement(DependencyObject obj, TableElement value)
        {
            obj.SetValue(TableElementProperty, value);
        }

        #region 属性

        /// <summary>
        /// 表格的初始宽度，用于存储路径重置初始行列大小时使用
        /// </summary>
        public double InitialWidth { get; private set; }

        /// <summary>
        /// 表格的初始高度，用于存储路径重置初始行列大小时使用
        /// </summary>
        public double InitialHeight { get; private set; }

        /// <summary>
        /// Maps onto ExclusiveModeFilter.IsExclusiveModeProperty; cell selection turns it on, while
        /// clearing the selection, unselecting, or pressing a drag handle turns it off.
        /// </summary>
        public bool IsSelfInteractionEnabled
        {
            get => (bool)GetValue(ExclusiveModeFilter.IsExclusiveModeProperty);
            set => SetValue(ExclusiveModeFilter.IsExclusiveModeProperty, value);
        }

        /// <summary>
        /// Indexed as [row - 1][column - 1]; rows include cells covered by merges, so each row is
        /// expected to hold ColumnCount cells.
        /// </summary>
        public List<List<TableCell>> TableCells { get; set; } = new();

        /// <summary>
        /// ！！警告：禁止修改某一项的高度，请调用  <see cref="TableDataExtension.SetCellHeight"/> 方法
        /// </summary>
        public List<double> RowHeights { get; set; } = new();

        /// <summary>
        /// ！！警告：禁止修改某一项的宽度，请调用  <see cref="TableDataExtension.SetCellWidth"/> 方法
        /// </summary>
        public List<double> ColumnWidths { get; set; } = new();

        /// <summary>
        /// Counts come from the size lists, not from TableCells; RearrangeTable throws if the two
        /// disagree.
        /// </summary>
        public int ColumnCount => this.ColumnWidths.Count;

        public int RowCount => this.RowHeights.Count;

        /// <summary>
        /// True only when no cell spans more than one row or column, which includes an empty table;
        /// the sort control is offered only in that case.
        /// </summary>
        public bool ContainHeader => !TableCells.Any(x => x.Any(c => c.RowSpan > 1 || c.ColumnSpan > 1));

        /// <summary>
        /// Cell-level selection; a cell covered by a merge is replaced by its merge start cell
        /// before it is added here.
        /// </summary>
        public List<TableCell> SelectedCells { get; } = new();

        /// <summary>
        /// These operator properties forward to the ITableConfigure fetched in the constructor.
        /// </summary>
        public IWiresOperator WiresOperation => TableConfigure.WiresOperation;

        public IMergeCellOperator MergeOperation => TableConfigure.MergeOperation;

        public ICellEventOperator CellOperator => TableConfigure.CellOperator;

        public ITableClipboard TableClipboard => TableConfigure.TableClipboard;

        public IAdaptation TableAdaptation => TableConfigure.TableAdaptation;

        /// <summary>
        /// 该表格的配置类
        /// </summary>
        public ITableConfigure TableConfigure => tableConfigure;

        /// <summary>
        /// 当前表格的大小
        /// </summary>
        public Size TableSize => Bounds.Size;

        /// <summary>
        /// 是否允许调整抬头行高
        /// </summary>
        public bool CanHeaderRowVerticalAdjust
        {
            get => canHeaderRowVerticalAdjust;
            set => canHeaderRowVerticalAdjust = value;
        }

        /// <summary>
        /// 是否允许抬头列宽
        /// </summary>
        public bool CanHeaderColumnHorizontalAdjust
        {
            get => canHeaderColumnHorizontalAdjust;
            set => canHeaderColumnHorizontalAdjust = value;
        }

        /// <summary>
        /// 用于管理表格排序的类
        /// </summary>
        public SortManager SortManager => sortManager;

        /// <summary>
        /// Settable from outside; when left null, GetUndoRedo falls back to a provider built on the
        /// board's provider.
        /// </summary>
        public ElementUndoRedoProvider UndoRedoProvider
        {
            get => undoRedoProvider;
            set => undoRedoProvider = value;
        }

        /// <summary>
        /// 表格是否处于展示状态
        /// </summary>
        public bool IsDisplaying
        {
            get => (bool)GetValue(IsDisplayingProperty);
            set => SetValue(IsDisplayingProperty, value);
        }

        /// <summary>
        /// Setting the skin reapplies it to every existing cell through RefreshSkin, which returns
        /// early when no cells exist yet.
        /// </summary>
        public TableSkin Skin
        {
            get => skin;
            set
            {
                skin = value;
                RefreshSkin();
            }
        }

        public TableAdorner Adorner
        {
            get => adorner;
            set => adorner = value;
        }

        /// <summary>
        /// 单元格的水平填充
        /// </summary>
        public double CellHPadding { get; set; } = DefaultCellHPadding;

        /// <summary>
        /// 单元格的垂直填充
        /// </summary>
        public double CellVPadding { get; set; } = DefaultCellVPadding;

        /// <summary>
        /// 用于标识表格是否位于页面中
        /// </summary>
        public bool IsSlideElement { get; set; } = true;

        #endregion

        public void UpdateTableBorder()
        {
            TableBorderContainer.UpdateTableBorder();
        }

        /// <summary>
        /// Row is 1-based, from 1 to RowCount, and out-of-range values throw; for example, row 0 or
        /// RowCount + 1 throws. Every cell in the row is given the same TableCellBorderStyle
        /// instance, so all of them share one object.
        /// </summary>
        public void SetDefauleTableCellBorderOfRow(int row)
        {
            if ((row > RowCount) || (row < 1))
            {
                throw new ArgumentOutOfRangeException(nameof(row));
            }

            // The dash pattern comes from the skin's DashArray with an offset of 2.
            var defaultTableCellBorderLineStyle = new TableCellBorderLineStyle()
            {
                Thickness = Skin.StrokeThickness,
                Stroke = Skin.GetBorderBrush(),
                DashStyle = new DashStyle() { Dashes = Skin.DashArray, Offset = 2 }
            };
            var tableCellBorderStyle = new TableCellBorderStyle();
            tableCellBorderStyle.SetRectangleBorderLine(defaultTableCellBorderLineStyle);

            TableCells[row - 1].ForEach(cell =>
            {
                cell.TableCellBorderStyle = tableCellBorderStyle;
            });
        }

        /// <summary>
        /// Column is 1-based, from 1 to ColumnCount; the loop walks every row and gives each cell
        /// in that column one shared style instance.
        /// </summary>
        public void SetDefauleTableCellBorderOfColumn(int column)
        {
            if ((column > ColumnCount) || (column < 1))
            {
                throw new ArgumentOutOfRangeException(nameof(column));
            }

            var defaultTableCellBorderLineStyle = new TableCellBorderLineStyle()
            {
                Thickness = Skin.StrokeThickness,
                Stroke = Skin.GetBorderBrush(),
                DashStyle = new DashStyle() { Dashes = Skin.DashArray, Offset = 2 }
            };
            var tableCellBorderStyle = new TableCellBorderStyle();
            tableCellBorderStyle.SetRectangleBorderLine(defaultTableCellBorderLineStyle);

            for (int i = 0; i < RowCount; i++)
            {
                TableCells[i][column - 1].TableCellBorderStyle = tableCellBorderStyle;
            }
        }

        /// <summary>
        /// 为整个表设置模版
        /// </summary>
        public void SetTableCellBorder(TableCellsBorderStyleInfo tableCellsBorderStyleInfo)
        {
            // With no border requested, every cell's border style is cleared and nothing else
            // runs.
            if (tableCellsBorderStyleInfo.HasBorder == false)
            {
                foreach (var row in TableCells)
                {
                    row.ForEach(cell =>
                    {
                        cell.CleanTableCellBorderStyle();
                    });
                }

                return;
            }

            // IsNormal means one style for the whole table. An inner IsNormal means a single line
            // drawn on all four sides of each cell, written into each cell's own style object,
            // which is created when missing. Otherwise one full style object is assigned to every
            // cell.
            if (tableCellsBorderStyleInfo.IsNormal)
            {
                if (tableCellsBorderStyleInfo.NormalTableCellBorderStyleInfo.IsNormal)
                {
                    var tablecellBorderLine = tableCellsBorderStyleInfo.NormalTableCellBorderStyleInfo.NormalTableCellBorderLine;

                    foreach (List<TableCell> row in TableCells)
                    {
                        foreach (var cell in row)
                        {
                            cell.TableCellBorderStyle ??= new TableCellBorderStyle();
                            cell.TableCellBorderStyle.SetWholeBorderLine(tablecellBorderLine);
                        }
                    }
                }
                else
                {
                    var tableCellBorderStyle = tableCellsBorderStyleInfo.NormalTableCellBorderStyleInfo.TableCellBorderStyle;

                    foreach (List<TableCell> row in TableCells)
                    {
                        foreach (var cell in row)
                        {
                            cell.TableCellBorderStyle = tableCellBorderStyle;
                        }
                    }
                }
            }
            else
            {
                // Per-cell styles, looked up by each cell's row and column.
                SetWholeTableCellBorder(tableCellsBorderStyleInfo.TableCellBorderStyleInfos);
            }
        }

        /// <summary>
        /// Looks up each cell by its 1-based Row and Column; a missing entry clears that cell's
        /// border, so cells absent from the collection end with no border.
        /// </summary>
        private void SetWholeTableCellBorder(TableCellBorderStyleInfoCollection styleList)
        {
            foreach (List<TableCell> row in TableCells)
            {
                foreach (TableCell cell in row)
                {
                    TableCellBorderStyleInfo? tableCellBorder = styleList[cell.Row, cell.Column];
                    if (tableCellBorder == null)
                    {
                        cell.CleanTableCellBorderStyle();
                        continue;
                    }

                    if (tableCellBorder.IsNormal)
                    {
                        // An existing style object is kept and only its lines are overwritten.
                        cell.TableCellBorderStyle ??= new TableCellBorderStyle();
                        cell.TableCellBorderStyle.SetWholeBorderLine(tableCellBorder.NormalTableCellBorderLine);
                    }
                    else
                    {
                        cell.TableCellBorderStyle = tableCellBorder.TableCellBorderStyle;
                    }
                }
            }
        }

        /// <summary>
        /// 创建整个表格的边框信息
        /// </summary>
        public TableCellsBorderStyleInfo GetTableCellsBorderStyleInfo()
        {
            // Reverses SetTableCellBorder. When every cell's style compares equal, the first cell
            // alone decides the result: no style or no lines gives a no-border info, four equal
            // lines give a single line (the right one stands for all), and anything else gives one
            // whole style. Otherwise each cell with lines gets its own entry, so cells without
            // lines come back as null and are cleared when the info is applied again.
            if (WholeTableCellBorderAreEquals())
            {
                TableCellBorderStyle? cellBorderStyle = TableCells[0][0].TableCellBorderStyle;

                if ((cellBorderStyle is { HasLines: true }) == false)
                {
                    return new TableCellsBorderStyleInfo();
                }

                if (cellBorderStyle.WholeBorderLineAreEquals())
                {
                    return new TableCellsBorderStyleInfo(new TableCellBorderStyleInfo(cellBorderStyle.RightBorderLine.Clone()));
                }

                return new TableCellsBorderStyleInfo(new TableCellBorderStyleInfo(cellBorderStyle.Clone()));
            }

            var createSameCellBorderStyleInfos = new TableCellBorderStyleInfoCollection();

            foreach (List<TableCell> row in TableCells)
            {
                foreach (TableCell cell in row)
                {
                    if (cell.TableCellBorderStyle is null || cell.TableCellBorderStyle.HasLines == false)
                    {
                        continue;
                    }

                    // A cell whose four lines match is stored as a single line, taken from its
                    // right border, so it is applied again through the single-line branch of
                    // SetWholeTableCellBorder.
                    var tableCellBorderStyleInfo = cell.TableCellBorderStyle.WholeBorderLineAreEquals() ? new TableCellBorderStyleInfo(cell.TableCellBorderStyle.RightBorderLine.Clone())
                                                                                                         : new TableCellBorderStyleInfo(cell.TableCellBorderStyle.Clone());

                    createSameCellBorderStyleInfos[cell.Row, cell.Column] = tableCellBorderStyleInfo;
                }
            }

            return new TableCellsBorderStyleInfo(createSameCellBorderStyleInfos);
        }

        /// <summary>
        /// Comparison uses CommonEqualityComparer on TableCellBorderStyle. The first-column check
        /// combined with the per-row check means a true result implies that every cell equals
        /// TableCells[0][0].
        /// </summary>
        private bool WholeTableCellBorderAreEquals()
        {
            bool TableFirstRowWholeCellBorderAreEquals()//比较第一行单元格
            {
                if (this.ColumnCount == 1)
                {
                    return true;
                }

                var baseTableCellBorderStyle = TableCells[0][0].TableCellBorderStyle;
                var comparer = new CommonEqualityComparer<TableCellBorderStyle>();

                for (int i = 1; i < this.RowCount; i++)
                {
                    var tableCellBorderStyle = TableCells[0][i].TableCellBorderStyle;

                    if (comparer.Equals(baseTableCellBorderStyle, tableCellBorderStyle) == false)
                    {
                        return false;
                    }
                }

                return true;
            }

            bool TableFirstColumnWholeCellBorderAreEquals()//比较第一列单元格
            {
                if (this.RowCount == 1)
                {
                    return true;
                }

                var baseTableCellBorderStyle = TableCells[0][0].TableCellBorderStyle;
                var comparer = new CommonEqualityComparer<TableCellBorderStyle>();

                for (int i = 1; i < this.RowCount; i++)
                {
                    var tableCellBorderStyle = TableCells[i][0].TableCellBorderStyle;

                    if (comparer.Equals(baseTableCellBorderStyle, tableCellBorderStyle) == false)
                    {
                        return false;
                    }
                }

                return true;
            }

            // The first column is always checked so the rows are tied to each other; the
            // per-row check below then checks each row on its own.
            if (this.RowCount > this.ColumnCount)
            {
                if (TableFirstColumnWholeCellBorderAreEquals() == false)
                {
                    return false;
                }
            }
            else
            {
                if (TableFirstRowWholeCellBorderAreEquals() == false || TableFirstColumnWholeCellBorderAreEquals() == false)
                {
                    return false;
                }
            }

            foreach (var row in TableCells)
            {
                if (TableRowWholeCellBorderAreEquals(row) == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Null throws and an empty row returns false, which makes the whole table count as
        /// unequal; a single-cell row is trivially equal.
        /// </summary>
        private bool TableRowWholeCellBorderAreEquals(List<TableCell> tableCells)
        {
            if (tableCells == null)
            {
                throw new ArgumentNullException(nameof(tableCells));
            }

            if (tableCells.Count == 0)
            {
                return false;
            }

            if (tableCells.Count == 1)
            {
                return true;
            }

            var baseTableCellBorderStyle = tableCells[0].TableCellBorderStyle;
            var comparer = new CommonEqualityComparer<TableCellBorderStyle>();

            for (int i = 1; i < tableCells.Count; i++)
            {
                var tableCellBorderStyle = tableCells[i].TableCellBorderStyle;

                if (comparer.Equals(baseTableCellBorderStyle, tableCellBorderStyle) == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// In each tuple, Item1 sizes the first row or column (the header) and Item2 sizes all the
        /// others. For example, rows 3, columns 2, heights (40, 30) and widths (100, 80) give
        /// RowHeights [40, 30, 30] and ColumnWidths [100, 80]. InitialWidth and InitialHeight keep
        /// the Item2 values.
        /// </summary>
        public void CreateTableByRowAndColumn(int rows, int columns, ValueTuple<double, double> heights, ValueTuple<double, double> widths)
        {
            InitialWidth = widths.Item2;
            InitialHeight = heights.Item2;

            // Any previous cells, sizes and grid children are dropped before the new grid is
            // built.
            ClearValue();

            for (int i = 0; i < rows; i++)
            {
                double rowHeight = (i == 0) ? heights.Item1 : heights.Item2;

                List<TableCell> cells = new ();

                for (int j = 0; j < columns; j++)
                {
                    double cellWidth = (j == 0) ? widths.Item1 : widths.Item2;

                    // Cells are numbered from 1 for both row and column.
                    TableCell cell = CreateCell(cellWidth, rowHeight, i + 1, j + 1);
                    cells.Add(cell);

                    // Widths are only collected while the first row is built; after that
                    // ColumnCount already equals columns.
                    if (this.ColumnCount < columns)
                    {
                        ColumnWidths.Add(cellWidth);
                    }
                }

                TableCells.Add(cells);
                this.RowHeights.Add(rowHeight);
            }

            // Cells go into the grid with margins computed from their positions. The default
            // border is then applied and drawn. The element's own Width and Height are not changed
            // here.
            this.AddCellToGrid(TableCells);

            var tableCellBorderStyleInfo = this.CreateDefaultTableBorderStyle();
            SetTableCellBorder(tableCellBorderStyleInfo);
            UpdateTableBorder();
        }

        /// <summary>
        /// Builds a single-line, whole-table border info from the skin's stroke thickness and
        /// brush; a dash style with offset 2 is added only when the skin's border type is not
        /// solid.
        /// </summary>
        private TableCellsBorderStyleInfo CreateDefaultTableBorderStyle()
        {
            var borderLine = new TableCellBorderLineStyle()
            {
                Thickness = Skin.StrokeThickness,
                Stroke = Skin.GetBorderBrush()
            };

            var borderStyleInfo = new TableCellBorderStyleInfo(borderLine);
            if (this.Skin.BorderType != DashStyleType.Solid)
            {
                borderLine.DashStyle = new DashStyle()
                {
                    Dashes = Skin.DashArray,
                    Offset = 2
                };
            }

            return new TableCellsBorderStyleInfo(borderStyleInfo);
        }

        /// <summary>
        /// A single adorner instance is created on first use and reused. GetAdornerLayer returns
        /// null when no adorner layer exists above the element, and that case throws. A second add
        /// of the same adorner is traced and skipped instead of layering it twice.
        /// </summary>
        private void AddAdorner()
        {
            this.Adorner ??= new TableAdorner(this);

            var layer = AdornerLayer.GetAdornerLayer(this);
            if (layer == null)
            {
                throw new InvalidOperationException("无法获取Adorner");
            }

            Adorner[] adorners = layer.GetAdorners(this);
            if (adorners != null && adorners.Contains(this.Adorner))
            {
                //表格在隐藏后会重复添加Adorner
                this.GetSettings<TraceSettings>().Tracer.Trace(new ArgumentException($"重复添加Adorner：isAdornerRemoved{this.isAdornerRemoved}," +
                    $"选中次数:{this.selectionCounts.Item1},取消选中次数：{this.selectionCounts.Item2}"));
                return;
            }

            // Marks the adorner as present; RemoveAdorner resets the flag.
            layer.Add(this.Adorner);
            this.isAdornerRemoved = false;
        }

        /// <summary>
        /// 从视觉树中移除单元格
        /// </summary>
        public void RemoveCellFromVisualTree(TableCell cell)
        {
            if (this.CellGrid.Children.Contains(cell))
            {
                this.CellGrid.Children.Remove(cell);
            }
        }

        /// <summary>
        /// 将单元格添加至表格的视觉树中
        /// </summary>
        /// <param name="cell"></param>
        public void AddCellToVisualTree(TableCell cell)
        {
            // The Contains check keeps the cell from being added twice, which WPF rejects because
            // a visual can have only one parent.
            if (this.CellGrid.Children.Contains(cell) == false)
            {
                this.CellGrid.Children.Add(cell);
            }
        }

        /// <summary>
        /// 单元格是否存在于视觉树中
        /// </summary>
        public bool IsCellExistAtVisualTree(TableCell cell) => this.CellGrid.Children.Contains(cell);

        /// <summary>
        /// Removes the adorner only when the layer currently holds it, so repeated Unselected calls
        /// do nothing extra; like AddAdorner, it throws when there is no adorner layer.
        /// </summary>
        private void RemoveAdorner()
        {
            var layer = AdornerLayer.GetAdornerLayer(this);
            if (layer == null)
            {
                throw new InvalidOperationException("无法获取Adorner");
            }

            Adorner[]? adorners = layer.GetAdorners(this);
            if (adorners is { Length: > 0 } && adorners.Contains(this.Adorner))
            {
                layer.Remove(this.Adorner);
                this.isAdornerRemoved = true;
            }
        }

        /// <summary>
        /// Row and column are 1-based. MinHeight is set to the same value as Height, so the given
        /// height is the cell's floor. The new cell takes the table's current selection state and
        /// slide flag, and its editor is announced through TextEditorCollectionChanged as added,
        /// with nothing removed.
        /// </summary>
        public TableCell CreateCell(double cellWidth, double cellHeight, int row, int column)
        {
            var cell = new TableCell(row, column, CellHPadding, CellVPadding)
            {
                Width = cellWidth,
                Height = cellHeight,
                MinHeight = cellHeight,
                RowSpan = 1,
                ColumnSpan = 1,
                IsElementSelected = this.GetIsSelected(),
                IsInSlide = IsSlideElement
            };

            cell.SetCellFromSkin(Skin);
            var addTextEditors = new PaintTextEditor[] { cell.CellEditor };
            var removedTextEditors = Array.Empty<PaintTextEditor>();
            this.OnOnTextEditorMutated(addTextEditors, removedTextEditors);

            // Header styling is applied only to row 1; when the skin has no header foreground,
            // white is used.
            if (row == 1 && Skin != null)
            {
                cell.SetHeaderTextStyle(Skin.HeaderFontSize, Skin.HeaderForeground ?? Brushes.White);
            }

            return cell;
        }

        /// <summary>
        /// 显示选中区域的边框
        ///
        /// 仅当Cell个数为1时会生效。其他时候不会生效。
        /// </summary>
        /// <param name="show">True: 显示 / False: 隐藏</param>
        public void ShowFocusRectangle(bool show)
        {
            // Hides the rectangle when asked to, or when nothing is selected; otherwise it is
            // sized and placed from the first selected cell only.
            if (show == false || this.SelectedCells.Count < 1)
            {
                this.SelectRectangle.Visibility = Visibility.Hidden;
                return;
            }

            var focusTableCell = this.SelectedCells.First();
            this.SelectRectangle.Width = focusTableCell.Width;
            this.SelectRectangle.Height = focusTableCell.Height;

            //由于SelectedOuterRectangle内部是一个矩形区，然后增加了StrokeThickness，相当于内部矩形区左右
            //被扩大，为了解决这个问题，这里修改其Width和Height
            this.SelectRectangle.Height += this.Skin.StrokeThickness;
            // Both sizes grow by one stroke thickness so the rectangle's inner area lines up with
            // the cell's outer border.
            this.SelectRectangle.Width += this.Skin.StrokeThickness;

            //border的 stroketrickness起作用区域的外包矩形的长宽是 任意值+(StrokeThickness/2+StrokeThickness/2)
            //margin的最大作用区域是其自身
            //如果要边框起作用区域的外包矩形的长宽是 width+borderthickness(SelectedOuterRectangle.StrokeThickness)，
            this.SelectRectangle.BorderThickness = new Thickness(this.Skin.StrokeThickness + 2);

            if (this.SelectRectangle.Visibility == Visibility.Hidden)
            {
                this.SelectRectangle.Visibility = Visibility.Visible;
            }

            // 为了保证margin作用在上下左右均匀
            double extraBorder = this.Skin.StrokeThickness / 2;
            // Shifting left and top by half the stroke centres the frame. Example: stroke 2 and a
            // 100 by 40 cell at margin (50, 30) give a 102 by 42 rectangle with border thickness 4
            // at margin (49, 29).
            this.SelectRectangle.Margin = new Thickness(focusTableCell.Margin.Left - extraBorder, focusTableCell.Margin.Top - extraBorder, 0, 0);
        }

        /// <summary>
        /// 刷新选中区域边框
        /// </summary>
        public void RefreshFocusRectangle()
        {
            // 当选区边框未显示时，直接返回
            if (this.SelectRectangle.Visibility == Visibility.Hidden)
            {
                return;
            }

            ShowFocusRectangle(true);
        }

        /// <summary>
        /// Cells are positioned by their Margin inside CellGrid, computed from their 1-based row
        /// and column.
        /// </summary>
        private void AddCellToGrid(List<List<TableCell>> cells)
        {
            foreach (List<TableCell> row in cells)
            {
                row.ForEach(cell =>
                {
                    cell.Margin = this.GetMarginFromRowAndColumn(cell.Row, cell.Column);
                    this.CellGrid.Children.Add(cell);
                });
            }
        }

        /// <summary>
        /// Header cells are recognised by the row's first cell having Row 1; they get bold text at
        /// the skin's header size and colour before the general skin settings are applied to every
        /// cell. Borders and the focus rectangle are then redrawn.
        /// </summary>
        private void RefreshSkin()
        {
            if (TableCells.Count == 0)
            {
                return;
            }

            foreach (List<TableCell> row in TableCells)
            {
                int rowIndex = row.First().Row;

                foreach (TableCell cell in row)
                {
                    if (rowIndex == 1)
                    {
                        cell.CellEditor.FontSize = Skin.HeaderFontSize;
                        cell.CellEditor.FontWeight = FontWeights.Bold;
                        cell.CellEditor.Foreground = Skin.HeaderForeground ?? Brushes.White;
                    }

                    cell.SetCellFromSkin(Skin);
                }
            }

            UpdateTableBorder();
            RefreshFocusRectangle();
        }

        /// <summary>
        /// Clears data and visuals together, so TableCells, the size lists and CellGrid stay
        /// consistent.
        /// </summary>
        private void ClearValue()
        {
            TableCells.Clear();
            ColumnWidths.Clear();
            RowHeights.Clear();
            this.CellGrid.Children.Clear();
        }

        /// <summary>
        /// 选中Cell
        /// </summary>
        /// <param name="cell">要选中的Cell</param>
        public void SelectCell(TableCell cell)
        {
            // The previous selection is always cleared first, so this results in a single-cell
            // selection. In a slide, a cell can be selected only while the table element itself is
            // selected; otherwise the method stops after clearing.
            ClearSelectedCells();

            if (this.IsSlideElement && this.GetIsSelected() == false)
            {
                return;
            }

            SelectedCells.Add(cell);
            cell.SingleSelected = true;

            ShowFocusRectangle(true);

            cell.GetFocus();

            SetDecoratorItemStateBySelectedCells(this.SelectedCells);

            // Cell selection switches the table into exclusive mode so it handles its own input.
            if (IsSelfInteractionEnabled == false)
            {
                IsSelfInteractionEnabled = true;
            }

            this.InnerSelect(this, new[] { cell });
        }

        /// <summary>
        /// 取消选中时
        /// </summary>
        public void ClearSelectedCells()
        {
            // Clears the cells' selection state, hides the focus rectangle and sort control,
            // refreshes the bar item states, and leaves exclusive mode.
            this.ClearSelectedCellsStatus();

            ShowFocusRectangle(false);

            if (this.SortCtrl.Visibility == Visibility.Visible)
            {
                this.SortCtrl.Visibility = Visibility.Hidden;
            }

            SetDecoratorItemStateBySelectedCells(this.SelectedCells);

            IsSelfInteractionEnabled = false;
        }

        /// <summary>
        /// The bounds handler is detached while Width and Height are set from the sums, so this
        /// size change, which already matches the rows and columns, is not passed to
        /// UpdateTableLayoutWhenSizeChanged. The final -= before += leaves exactly one
        /// subscription. Example: widths [100, 80] and heights [40, 30, 30] give 180 by 100.
        /// </summary>
        public void SetSizeFromRowAndColumn()
        {
            this.BoundsChanged -= TableElement_BoundsChanged;
            Width = ColumnWidths.Sum();
            Height = RowHeights.Sum();
            this.RefreshDecoratorLayout();
            this.BoundsChanged -= TableElement_BoundsChanged;
            this.BoundsChanged += TableElement_BoundsChanged;
        }

        public SortController SortCtrl => this.SortController;

        /// <summary>
        /// Never returns null: without a stored provider it wraps the board's provider in a new
        /// ElementUndoRedoProvider that is not kept.
        /// </summary>
        public ElementUndoRedoProvider GetUndoRedo()
        {
            return this.UndoRedoProvider ?? new ElementUndoRedoProvider(this, Board.GetUndoRedoProvider(this));
        }

        /// <summary>
        /// 选中时
        /// </summary>
        public void Selected()
        {
            // Selection of the element as a whole: it adds the adorner, flags every cell as
            // element-selected, counts the selection for tracing, and shows the decorator bars
            // through RefreshDecoratorLayout.
            AddAdorner();

            this.TableCells.ForEach(x => x.ForEach(y => y.IsElementSelected = true));
            this.selectionCounts.Item1++;
            this.RefreshDecoratorLayout();
        }

        /// <summary>
        /// 取消选中时
        /// </summary>
        public void Unselected()
        {
            // Exclusive mode is turned off and the cell selection cleared before the adorner is
            // removed and the cells are flagged; the context menu is then reset and the decorator
            // hidden.
            this.IsSelfInteractionEnabled = false;
            ClearSelectedCells();
            RemoveAdorner();
            this.TableCells.ForEach(x => x.ForEach(y => y.IsElementSelected = false));
            this.selectionCounts.Item2++;
            this.menuOperator.SetContextMenu();
            this.RefreshDecoratorLayout();
        }
        #region Gesture

        private void TableElement_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The right button is handled before the display check, so context menus still work in
            // display mode.
            if (e.RightButton == MouseButtonState.Pressed)
            {
                OnRightButtonDown(e);
                return;
            }

            if (IsDisplaying)
            {
                return;
            }

            // The press point and cell position are recorded for TableElement_OnMouseMove and
            // CanSelectedArea.
            this.mouseDownPoint = e.GetPosition(this);
            this.mouseDownCellPosition = this.GetPositionFromPoint(this.mouseDownPoint);

            // A press on the select-all button or on a bar item that is not selected counts as a
            // drag of the element, so exclusive mode is switched off and the element can move;
            // otherwise, an existing cell selection keeps exclusive mode on.
            bool NeedDragElement()
            {
                var selectAllButton = this.TableDecorator.SelectAllButton;

                if (selectAllButton.InputHitTest(e.GetPosition(selectAllButton)) is not null)
                {
                    return true;
                }

                IEnumerable<TableSelectBarItem> horizonSelectBarItems = this.TableDecorator.HorizontalBar.ContentPanel.Children.OfType<TableSelectBarItem>();
                IEnumerable<TableSelectBarItem> verticalSelectBarItems = this.TableDecorator.VerticalBar.ContentPanel.Children.OfType<TableSelectBarItem>();

                IEnumerable<TableSelectBarItem> dragBarItems = horizonSelectBarItems.Concat(verticalSelectBarItems);

                IEnumerable<TableSelectBarItem> needDragItems = dragBarItems.Where(x => x.IsSelected == false);
                foreach (TableSelectBarItem needDragItem in needDragItems)
                {
                    if (needDragItem.InputHitTest(e.GetPosition(needDragItem)) is not null)
                    {
                        return true;
                    }
                }

                return false;
            }

            if (NeedDragElement())
            {
                IsSelfInteractionEnabled = false;
            }
            else if (SelectedCells.Count > 0)
            {
                IsSelfInteractionEnabled = true;
            }

            // 触控
            if (e.StylusDevice != null)
            {
                this.menuOperator.SetContextMenu();
            }
        }

        private void TableElement_OnMouseMove(object sender, MouseEventArgs e)
        {
            // Nothing happens in display mode, before any press has recorded a cell, or while a
            // split line is being adjusted.
            if (IsDisplaying || this.mouseDownCellPosition.Item1 == 0 || this.mouseDownCellPosition.Item2 == 0)
            {
                return;
            }

            if (TableService.SplitAdjusting)
            {
                return;
            }

            Point endPoint = e.GetPosition(this);
            // Hovering without the left button moves the sort controller over the hovered cell,
            // but only for a selected table without spans. A point above or left of the table
            // passes null, and a point past the last row or column does nothing.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                // 未按下左键时，在选中状态下显示排序控件
                if (this.GetIsSelected() == false || ContainHeader == false)
                {
                    return;
                }

                if ((endPoint.X < 0) || (endPoint.Y < 0))
                {
                    this.SortManager.ShowSortCtroller(null);
                    return;
                }

                var cellPosition = this.GetPositionFromPoint(endPoint);

                if (GetTableCell(cellPosition) is not { } cell)
                {
                    return;
                }

                this.SortManager.ShowSortCtroller(cell);

                return;
            }

            // Dragging replaces the selection: it is cleared, anchored at the pressed cell (or its
            // merge start when the pressed cell is covered by a merge), and extended to the cell
            // under the pointer by SelectCellsByArea.
            if (CanSelectedArea(endPoint) == false)
            {
                return;
            }

            ValueTuple<int, int> tcEndPosition = this.GetPositionFromPoint(endPoint);
            ClearSelectedCells();

            var startCell = GetTableCell(this.mouseDownCellPosition);

            // A missing or non-editable start cell leaves the selection empty.
            if (startCell is not { IsEditable: true })
            {
                return;
            }

            if (startCell.HorizonMerged)
            {
                startCell = this.FindHorizonMergeStartCell(startCell.Row, startCell.Column);
            }

            if (startCell.VerticalMerged)
            {
                startCell = this.FindVerticalMergeStartCell(startCell.Row, startCell.Column);
            }

            this.SelectedCells.Add(startCell);

            this.SelectCellsByArea(
                this.mouseDownCellPosition.Item1,
                this.mouseDownCellPosition.Item2,
                tcEndPosition.Item1,
                tcEndPosition.Item2
            );
        }

        /// <summary>
        /// Takes a 1-based (row, column); a position past the last row, or past the end of that
        /// row, returns null.
        /// </summary>
        private TableCell? GetTableCell(ValueTuple<int, int> cellPosition)
        {
            if (cellPosition.Item1 <= TableCells.Count)
            {
                List<TableCell> row = TableCells[cellPosition.Item1 - 1];
                if (cellPosition.Item2 <= row.Count)
                {
                    return row[cellPosition.Item2 - 1];
                }
            }

            return null;
        }
        #endregion

        /// <summary>
        /// A right click on a non-editable cell unselects the whole table. Otherwise the clicked
        /// cell, resolved to its merge start, is selected when a non-slide table has no selection,
        /// or when it lies outside the current selection. A click inside an existing selection
        /// keeps that selection for the context menu.
        /// </summary>
        private void OnRightButtonDown(MouseButtonEventArgs e)
        {
            var cellCanvas = this.GetPositionFromPoint(e.GetPosition(this));
            TableCell cell = TableCells[cellCanvas.Item1 - 1][cellCanvas.Item2 - 1];

            if (cell.IsEditable == false)
            {
                this.Unselected();
                return;
            }

            if (cell.HorizonMerged)
            {
                cell = this.FindHorizonMergeStartCell(cell.Row, cell.Column);
            }

            if (cell.VerticalMerged)
            {
                cell = this.FindVerticalMergeStartCell(cell.Row, cell.Column);
            }

            if (this.IsSlideElement == false && this.SelectedCells.Count == 0)
            {
                cell.Select(e);
            }
            else if (this.SelectedCells.Count > 0 && this.SelectedCells.Contains(cell) == false)
            {
                cell.Select(e);
            }

            this.menuOperator.SetContextMenu();

            // Marking the event handled stops it from bubbling further once there is a cell
            // selection to act on.
            if (this.SelectedCells.Count > 0)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Area selection needs an existing cell selection and a drag of at least 20 units from the
        /// press point. For example, moving from (10, 10) to (22, 26) has length 20 and passes.
        /// With one cell in text editing, moving within that same cell, merges included, returns
        /// false, so dragging inside the editor is not turned into an area selection.
        /// </summary>
        private bool CanSelectedArea(Point point)
        {
            if (SelectedCells.Count < 1 || (point - this.mouseDownPoint).Length < 20)
            {
                return false;
            }

            if (SelectedCells.Count == 1 && SelectedCells[0].CellEditor.IsEditable)
            {
                var newPosition = this.GetPositionFromPoint(point);
                TableCell cell = TableCells[newPosition.Item1 - 1][newPosition.Item2 - 1];

                if (cell.VerticalMerged)
                {
                    cell = this.FindVerticalMergeStartCell(cell.Row, cell.Column);
                }

                if (cell.HorizonMerged)
                {
                    cell = this.FindHorizonMergeStartCell(cell.Row, cell.Column);
                }

                if (SelectedCells[0].Equals(cell))
                {
                    return false;
                }
            }

            return true;
        }


        #region file io

        /// <summary>
        /// 保存当前表格
        /// </summary>
        public TableSaveInfo GetSaveInfo()
        {
            // Column widths are copied into a new list; each row stores its height and one
            // CellSaveInfo per column, covered cells included, so every row must hold at least
            // ColumnCount cells.
            var saveInfo = new TableSaveInfo
            {
                ColumnWidths = this.ColumnWidths.ToList(),
                Skin = Skin.ToSaveInfo(),
                Rows = new List<RowSaveInfo>(),
                CellHPadding = this.CellHPadding,
                CellVPadding = this.CellVPadding,
            };

            for (int i = 0; i < RowHeights.Count; i++)
            {
                var rowSaveInfo = new RowSaveInfo
                {
                    Height = RowHeights[i],
                    Cells = new List<CellSaveInfo>()
                };

                for (int j = 0; j < ColumnWidths.Count; j++)
                {
                    CellSaveInfo cell = this.TableCells[i][j].GetCellSaveInfo();
                    rowSaveInfo.Cells.Add(cell);
                }

                saveInfo.Rows.Add(rowSaveInfo);
            }

            return saveInfo;
        }

        /// <summary>
        /// 设置
        /// </summary>
        /// <param name="saveInfo"></param>
        public void SetSaveInfo(TableSaveInfo saveInfo)
        {
            // A whole-table save info rebuilds the table, while a partial one is pasted through
            // the clipboard operator. If the summed row heights or column widths no longer nearly
            // match the element's Height or Width, RearrangeTable recomputes the sizes from the
            // content.
            if (saveInfo.IsWholeTable)
            {
                SetWholeTable(saveInfo);
            }
            else
            {
                this.TableClipboard.SetTableFromClipboard(saveInfo);
            }

            if (Nearly.Equals(this.RowHeights.Sum(), this.Height, 2) == false || Nearly.Equals(this.ColumnWidths.Sum(), this.Width, 2) == false)
            {
                RearrangeTable();
            }

            this.UpdateTableBorder();
        }

        /// <summary>
        /// Throws when the size lists and TableCells disagree in count, or when the table is empty.
        /// Columns are widened, rows are recomputed, the element is resized to the sums, and every
        /// cell is laid out again.
        /// </summary>
        public void RearrangeTable()
        {
            if (this.RowCount != TableCells.Count || this.RowCount == 0)
            {
                throw new InvalidOperationException($"表格的行数与表格实际单元格的行数不匹配，表格的行数为{RowCount},实际表格单元格的行数为{TableCells.Count}。");
            }

            if (this.ColumnCount != TableCells[0].Count || this.ColumnCount == 0)
            {
                throw new InvalidOperationException($"表格的列数与表格实际单元格的列数不匹配，表格的列数为{ColumnCount},实际表格单元格的列数为{TableCells[0].Count}。");
            }

            //由于文本的最小宽度不确定，需要先统一改变列的宽度，再重新计算行高和列宽
            SetActualColumnWidth();
            SetActualRowHeight();
            SetSizeFromRowAndColumn();

            UpdateTableCellLayout();
        }

        /// <summary>
        /// 计算每行的高度
        /// </summary>
        private void SetActualRowHeight()
        {
            // Each row is recomputed from scratch as the tallest text height at the editor's
            // current width plus the text editor's top and bottom margins. Cells covered by merges
            // and cells spanning several rows are skipped here, so a row in which every cell is
            // skipped starts at 0.
            for (int i = 0; i < RowCount; i++)
            {
                double rowHeight = 0;
                for (int j = 0; j < ColumnCount; j++)
                {
                    TableCell cell = TableCells[i][j];
                    if (cell.VerticalMerged || cell.HorizonMerged || cell.RowSpan > 1)
                    {
                        continue;
                    }
                    double calcHeight = cell.CellEditor.CalcDocumentHeightWithExactWidth(cell.CellEditor.Width) + cell.TextEditor.Margin.Top + cell.TextEditor.Margin.Bottom;
                    rowHeight = Math.Max(rowHeight, calcHeight);
                }

                RowHeights[i] = rowHeight;
            }

            //计算已经合并的单元格的高度
            foreach (var row in TableCells)
            {
                // Second pass for cells spanning several rows: when their content is taller than
                // the rows they span, the shortfall is spread evenly. Example: RowSpan 2 starting
                // at row 3, rows 30 and 30, target 80 adds 10 to each, giving 40 and 40.
                foreach (var cell in row)
                {
                    if (cell.HorizonMerged || cell.VerticalMerged || cell.RowSpan <= 1)
                    {
                        continue;
                    }

                    double targetRowHeight = cell.CellEditor.DocumentSize.Height + cell.CellEditor.Margin.Top + cell.CellEditor.Margin.Bottom;
                    double existingRowHeight = RowHeights.Skip(cell.Row - 1).Take(cell.RowSpan).Sum();

                    if (existingRowHeight >= targetRowHeight)
                    {
                        continue;
                    }

                    double addRowHeight = (targetRowHeight - existingRowHeight) / cell.RowSpan;

                    // The loop counts 1-based rows, hence the - 1 when indexing RowHeights.
                    for (int i = cell.Row; i < cell.Row + cell.RowSpan; i++)
                    {
                        RowHeights[i - 1] += addRowHeight;
                    }
                }
            }
        }

        /// <summary>
        /// 计算每列的宽度
        /// </summary>
        private void SetActualColumnWidth()
        {
            // Columns never shrink here: each starts from its current width and only grows to the
            // cell's minimum document width plus horizontal editor margins plus any remark width.
            // Cells covered by merges are skipped.
            for (int j = 0; j < ColumnCount; j++)
            {
                double columnWidth = ColumnWidths[j];
                for (int i = 0; i < RowCount; i++)
                {
                    var cell = TableCells[i][j];
                    if (cell.HorizonMerged || cell.VerticalMerged)
                    {
                        continue;
                    }

                    double calcWidth = cell.CellEditor.CalcDocumentMinWidth() + cell.CellEditor.Margin.Left + cell.CellEditor.Margin.Right + cell.GetRemarkWidth();
                    columnWidth = Math.Max(columnWidth, calcWidth);
                }

                ColumnWidths[j] = columnWidth;
            }
        }

        /// <summary>
        /// 更新所有单元格的位置和大小
        /// </summary>
        private void UpdateTableCellLayout()
        {
            foreach (var row in TableCells)
            {
                foreach (var cell in row)
                {
                    this.UpdateCellLayout(cell, false);
                }
            }
        }

        /// <summary>
        /// Saved paddings below the defaults are raised: a saved 10 becomes 24, while a saved 30
        /// stays 30. They are set before cells are created because CreateCell passes them to each
        /// new cell.
        /// </summary>
        private void SetWholeTable(TableSaveInfo saveInfo)
        {
            // 防止表格内边距过小
            CellHPadding = Math.Max(saveInfo.CellHPadding, DefaultCellHPadding);
            CellVPadding = Math.Max(saveInfo.CellVPadding, DefaultCellVPadding);

            // A table that already has cells keeps them; only the paddings above take effect.
            if (TableCells.Count > 0)
            {
                return;
            }

            ColumnWidths = saveInfo.ColumnWidths.ToList();
            RowHeights = saveInfo.Rows.Select(x => x.Height).ToList();
            // The skin is set before cells are created so CreateCell and SetCellSaveInfo can read
            // it.
            Skin = saveInfo.Skin.ToTableSkin();

            for (int i = 0; i < saveInfo.Rows.Count; i++)
            {
                var tableRowCells = new List<TableCell>();
                for (int j = 0; j < saveInfo.Rows[i].Cells.Count; j++)
                {
                    CellSaveInfo cell = saveInfo.Rows[i].Cells[j];
                    // Cells start at 0 by 0 and get their real size and position from the saved
                    // info and UpdateCellLayout.
                    TableCell tableCell = CreateCell(0, 0, i + 1, j + 1);
                    tableCell.SetCellSaveInfo(cell, Skin);

                    this.UpdateCellLayout(tableCell, true);

                    // Cells covered by a merge stay in TableCells for indexing but are kept out of
                    // the visual grid.
                    if (tableCell.HorizonMerged == false && tableCell.VerticalMerged == false)
                    {
                        this.CellGrid.Children.Add(tableCell);
                    }

                    tableRowCells.Add(tableCell);
                }

                TableCells.Add(tableRowCells);
            }
        }

        #endregion

        private void TableElement_BoundsChanged(object sender, ValueChangedRoutedEventArgs<Rect> e)
        {
            // 站位图宽高为整数，表格初始化时与站位图的实际宽高存在最大0.01的误差，
            // 当误差在0.01范围内时，不更新表格布局
            if (Math.Abs(e.OldValue.Width - e.NewValue.Width) < 0.01 && Math.Abs(e.OldValue.Height - e.NewValue.Height) < 0.01)
            {
                return;
            }

            // Any real size change drops the cell selection, since cell positions and sizes are
            // about to change.
            if (SelectedCells.Count > 0)
            {
                ClearSelectedCells();
            }

            // While a transform is running, only a preview of the new bounds is drawn and the
            // decorator hidden; the actual relayout happens once in TransformCompleted, from the
            // size captured in TransformStarted.
            if (this.GetIsTransforming())
            {
                Adorner?.DrawBoundsPreview(e.NewValue.Size);
                if (this.TableDecorator.Visibility == Visibility.Visible)
                {
                    this.TableDecorator.Visibility = Visibility.Hidden;
                }

                return;
            }

            this.UpdateTableLayoutWhenSizeChanged(e.OldValue.Size, e.NewValue.Size);
        }

        public void TransformStarted(TransformRoutedEventArgs args)
        {
            transformStartSize = this.Bounds.Size;
        }

        /// <summary>
        /// Clears the preview, then lays the table out again from the start size to the final
        /// bounds. The size read before that relayout is compared with the size after it, and the
        /// offset returned by MainGrid.GetLocationOffsetIfElementCannotBeTooSmall is added to
        /// Location.
        /// </summary>
        public void TransformCompleted(TransformRoutedEventArgs args)
        {
            Adorner?.ClearValue();

            // 站位图宽高为整数，表格初始化时与站位图的实际宽高存在最大0.01的误差，
            // 当误差在0.01范围内时，不更新表格布局
            if (Math.Abs(transformStartSize.Width - this.Bounds.Width) < 0.01 && Math.Abs(transformStartSize.Height - this.Bounds.Height) < 0.01)
            {
                return;
            }

            Size originSize = this.Size;
            this.UpdateTableLayoutWhenSizeChanged(transformStartSize, this.Bounds.Size);
            this.Location += this.MainGrid.GetLocationOffsetIfElementCannotBeTooSmall(originSize, this.Size);
        }

        #region 切换到图片

        /// <summary>
        /// 获取整个表格中所有的TextEditor
        /// </summary>
        public IReadOnlyList<PaintTextEditor> GetContainsTextEditors()
        {
            var textEditors = new List<PaintTextEditor>();

            foreach (var row in TableCells)
            {
                foreach (var cell in row)
                {
                    //合并的单元格只取合并起始单元格的CellEditor
                    if (cell.HorizonMerged || cell.VerticalMerged)
                    {
                        TableCell? mergeStartCell = null;
                        if (cell.HorizonMerged)
                        {
                            mergeStartCell = this.FindHorizonMergeStartCell(cell.Row, cell.Column);
                        }
                        else if (cell.VerticalMerged)
                        {
                            mergeStartCell = this.FindVerticalMergeStartCell(cell.Row, cell.Column);
                        }

                        if (ReferenceEquals(mergeStartCell, cell) == false)
                        {
                            continue;
                        }
                    }

                    textEditors.Add(cell.CellEditor);
                }
            }

            return textEditors;
        }

        /// <summary>
        /// Returns a new list on each call, so callers can keep it while the selection changes.
        /// </summary>
        public IReadOnlyList<PaintTextEditor> GetSelectedTextEditors()
        {
            var textEditors = new List<PaintTextEditor>();
            textEditors.AddRange(SelectedCells.Select(x => x.CellEditor));

            return textEditors;
        }
        #endregion

        #region 批注
        /// <summary>
        /// 表格包含的TextEditor集合变更时触发
        /// </summary>
        public event EventHandler<InternalTextEditorCollectionChangedEventArgs>? TextEditorCollectionChanged;

        /// <summary>
        /// Raised by CreateCell for each new cell's editor.
        /// </summary>
        protected virtual void OnOnTextEditorMutated(IEnumerable<PaintTextEditor> addedItems, IEnumerable<PaintTextEditor> removedItems)
        {
            TextEditorCollectionChanged?.Invoke(this, new InternalTextEditorCollectionChangedEventArgs(addedItems, removedItems));
        }

        #endregion

        #region 公用属性

        public bool IsSupportPropertyFeedback { get; } = true;

        public bool IsContextMenuExtendable { get; } = false;


        /// <summary>
        /// Returning null turns off WPF layout clipping, so content drawn outside the layout slot
        /// stays visible.
        /// </summary>
        protected override Geometry GetLayoutClip(Size layoutSlotSize)
        {
            return null;
        }
        #endregion

        #region 缓存表格颜色信息到数据中
        /// <summary>
        /// 初始化完成时缓存表格中单元格的信息
        /// </summary>
        /// <param name="elementInitializeContent"></param>
        public void OnInitialized(ElementInitializingContext elementInitializeContent)
        {
            // The CellSaveInfo results are discarded; the call is made for what GetCellSaveInfo
            // records on each cell, as the summary above describes.
            foreach (var rows in this.TableCells)
            {
                foreach (var cell in rows)
                {
                    cell.GetCellSaveInfo();
                }
            }
        }
        #endregion
        #region IPermittedTransform
        /// <summary>
        /// The table allows free transform, rotation and flipping.
        /// </summary>
        PermittedTransforms IPermittedTransform.PermittedTransform => PermittedTransforms.FreeTransform | PermittedTransforms.Rotate | PermittedTransforms.FlippingFlag;
        #endregion

        #region Record remark
        /// <summary>
        /// Only events whose source is a TableCell are handled.
        /// </summary>
        private void OnAddRemark(object? sender, RoutedEventArgs args)
        {
            if (args.Source is not TableCell cell)
            {
                return;
            }

            var currentColumn = cell.Column;
            var exitColumnWidth = this.ColumnWidths[currentColumn - 1];
            var currentColumnWidth = cell.CalculateCellRealWidth();

            var operations = new List<IOperation>();

            // 添加批注之后单元格的实际宽度会增加，如果添加之后的宽度比单元格原有的宽度大，则需要进行版式调整
            if (currentColumnWidth > exitColumnWidth)
            {
                // The widths before and after the change are recorded so the insert-remark
                // operation can restore or reapply them. Example: column 2 at 120 with a real cell
                // width of 150 becomes 150, and RearrangeTable then recomputes the layout.
                var originColumnWidthList = this.ColumnWidths.ToList();
                this.ColumnWidths[currentColumn - 1] = currentColumnWidth;
                var newColumnWidthList = this.ColumnWidths.ToList();

                var op = new InsertRemarkAttachOperation(this, originColumnWidthList, newColumnWidthList);
                operations.Add(op);

                this.RearrangeTable();
            }

            // The list is handed to the cell even when it is empty, that is, when no widening was
            // needed.
            cell.InsertAttachedOperationOnAddRemark(operations);
        }
        #endregion

        /// <summary>
        /// Yields at most one filter, taken from the inherited
        /// DefaultTableClipboardParsingFilterProperty.
        /// </summary>
        IEnumerable<ITableClipboardParsingFilter> ITableClipboardParsingFilterProvider.GetTableClipboardParsingFilters()
        {
            if (this.GetValue(DefaultTableClipboardParsingFilterProperty) is ITableClipboardParsingFilter filter)
            {
                yield return filter;
            }
        }

        #region 展示模式

        /// <summary>
        /// The decorator position is translated into table coordinates. The horizontal bar previews
        /// a column insertion line over the full height plus one stroke, and the vertical bar
        /// previews a row line over the full width plus one stroke.
        /// </summary>
        private void TableDecorator_OnAddVisualShowedEvent(object? sender, TableBarDataEventArgs e)
        {
            var position = this.TableDecorator.TranslatePoint(e.Position, this);

            if (e.IsHorizontal)
            {
                int columnIndex = this.GetColumnIndexByPosition(position);
                Adorner.DrawColumnSplitLine(columnIndex, 0, Height + Skin.StrokeThickness, ColumnWidths, true);
            }
            else
            {
                int rowIndex = this.GetRowIndexByPosition(position);
                Adorner.DrawRowSplitLine(rowIndex, 0, Width + Skin.StrokeThickness, RowHeights, true);
            }
        }

        private void TableDecorator_OnAddVisualHiddenEvent(object? sender, EventArgs e)
        {
            Adorner.ClearValue();
        }

        /// <summary>
        /// When the table is unselected or displaying, the decorator is hidden and its mouse events
        /// dropped. Otherwise its layout is refreshed on every call, but it subscribes to mouse
        /// events only when going from Hidden to Visible, so each showing subscribes once.
        /// </summary>
        public void RefreshDecoratorLayout()
        {
            if (this.GetIsSelected() == false || this.IsDisplaying)
            {
                if (this.TableDecorator.Visibility == Visibility.Visible)
                {
                    this.TableDecorator.Visibility = Visibility.Hidden;
                    this.TableDecorator.UnsubscribeMouseEvent();
                }

                return;
            }

            this.TableDecorator.RefreshDecoratorLayout(this.RowHeights, this.ColumnWidths, this.Skin.StrokeThickness);

            if (this.TableDecorator.Visibility != Visibility.Hidden)
            {
                return;
            }

            this.TableDecorator.SubscribeMouseEvent();
            this.TableDecorator.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The new column copies the width of the column left of the click (the first column when
        /// the index is 0), with CellHPadding as its minimum. Example: widths [100, 20, 80] and
        /// index 2 copy 20, raised to 24, then insert at 3 on the left. Inserted rows copy a height
        /// the same way but get no minimum.
        /// </summary>
        private void TableDecorator_OnAddVisualClicked(object? sender, TableBarDataEventArgs e)
        {
            IOperation operation;
            var position = this.TableDecorator.TranslatePoint(e.Position, this);
            if (e.IsHorizontal)
            {
                var index = this.GetColumnIndexByPosition(position);
                var width = index == 0 ? this.ColumnWidths[index] : this.ColumnWidths[index - 1];
                width = width < CellHPadding ? CellHPadding : width;
                // An index past the last column appends on the right, e.g. with 3 columns, index 3
                // inserts Right.
                operation = this.InsertColumnWithOperation(index + 1, width, index < ColumnWidths.Count ? CellPosition.Left : CellPosition.Right);
            }
            else
            {
                var index = this.GetRowIndexByPosition(position);
                var height = index == 0 ? this.RowHeights[index] : this.RowHeights[index - 1];
                operation = this.InsertRowWithOperation(index + 1, height, index < RowHeights.Count ? CellPosition.Top : CellPosition.Bottom);
            }

            // Bar item states are refreshed before the operation is recorded, since the insertion
            // changes the row or column indices.
            this.SetDecoratorItemStateBySelectedCells(this.SelectedCells);

            this.GetUndoRedo().Insert(operation);
        }

        private void TableDecorator_OnSelectBarItemClicked(object? sender, TableBarDataEventArgs e)
        {
            Point position = this.TableDecorator.TranslatePoint(e.Position, this);

            if (e.IsHorizontal)
            {
                // The index is clamped into the valid range: with 4 columns, index 5 becomes 3 and
                // -1 becomes 0.
                int colIndex = Math.Max(0, Math.Min(this.GetColumnIndexByPosition(position), this.ColumnCount - 1));
                this.SelectCellsByColumn(colIndex);
            }
            else
            {
                int rowIndex = Math.Max(0, Math.Min(this.GetRowIndexByPosition(position), this.RowCount - 1));
                this.SelectCellsByRow(rowIndex);
            }
        }

        /// <summary>
        /// Converts the selected cells into 0-based row and column indices, expanding spans and
        /// dropping duplicates. Example: a cell at Row 2 with RowSpan 2 and Column 3 with
        /// ColumnSpan 1 marks rows 1 and 2 and column 2.
        /// </summary>
        public void SetDecoratorItemStateBySelectedCells(IEnumerable<TableCell> selectedCells)
        {
            if (selectedCells == null)
            {
                throw new ArgumentNullException(nameof(selectedCells));
            }

            // 获取选中单元格所占的行index和列index
            // 行index
            var rowIndexList = new List<int>();
            var columnIndexList = new List<int>();

            foreach (TableCell cell in selectedCells)
            {
                for (int j = 0; j < cell.RowSpan; j++)
                {
                    if (rowIndexList.Contains(cell.Row - 1 + j) == false)
                    {
                        rowIndexList.Add(cell.Row - 1 + j);
                    }
                }

                for (int j = 0; j < cell.ColumnSpan; j++)
                {
                    if (columnIndexList.Contains(cell.Column - 1 + j) == false)
                    {
                        columnIndexList.Add(cell.Column - 1 + j);
                    }
                }
            }

            this.TableDecorator.SetItemStateByIndex(rowIndexList, columnIndexList);
        }

        private void TableDecorator_OnSelectAllVisualClicked(object? sender, EventArgs e)
        {
            // Selects the full 1-based area from the first cell to the last.
            this.SelectCellsByArea(1, 1, this.RowCount, this.ColumnCount);
        }
        #endregion

        #region 拖动重排表格

        /// <summary>
        /// The pointer position is read from the screen cursor and converted into table
        /// coordinates, while e.Position gives the press point on the decorator.
        /// </summary>
        private void TableDecorator_OnItemDragDroping(object? sender, TableBarDataEventArgs e)
        {
            Win32.Point cursor = default;
            Win32.User32.GetCursorPos(ref cursor);
            Point mousePosition = this.PointFromScreen(new Point(cursor.X, cursor.Y));
            var downPoint = this.TableDecorator.TranslatePoint(e.Position, this);

            if (e.IsHorizontal)
            {
                DrawColumnDropingPreview(downPoint, mousePosition);
            }
            else
            {
                DrawRowDragDropingPreview(downPoint, mousePosition);
            }
        }

        /// <summary>
        /// A preview is drawn only when the pressed column belongs to the selected columns, widened
        /// to include columns joined by merges. The preview block is as wide as that many columns
        /// and follows the pointer; the target line is drawn only when the columns may move to that
        /// index.
        /// </summary>
        private void DrawColumnDropingPreview(Point downPoint, Point position)
        {
            var downColumnIndex = this.GetColumnIndexByPosition(downPoint);
            var combineList = this.GetCombineColumnIndexListBySelectedCells();

            if (combineList.Count < 1 || combineList.Contains(downColumnIndex) == false)
            {
                return;
            }

            this.Adorner?.DrawColumnPreview(combineList.Count, Height, position);

            var columnIndex = this.GetColumnIndexByDragPosition(position);

            if (this.CanChangeColumnToIndex(columnIndex, combineList) == false)
            {
                return;
            }

            this.Adorner?.DrawColumnSplitLine(columnIndex, 0, Height + Skin.StrokeThickness, ColumnWidths, false);
        }

        /// <summary>
        /// Row counterpart of the column preview, using the selected rows widened to include rows
        /// joined by merges.
        /// </summary>
        private void DrawRowDragDropingPreview(Point downPoint, Point position)
        {
            var downRowIndex = this.GetRowIndexByPosition(downPoint);
            var combineList = this.GetCombineRowIndexListBySelectedCells();

            if (combineList.Count < 1 || combineList.Contains(downRowIndex) == false)
            {
                return;
            }

            this.Adorner?.DrawRowPreview(combineList.Count, Width, position);

            var rowIndex = this.GetRowIndexByDragPosition(position);

            if (this.CanChangeRowToIndex(rowIndex, combineList) == false)
            {
                return;
            }

            this.Adorner?.DrawRowSplitLine(rowIndex, 0, Width + Skin.StrokeThickness, RowHeights, false);
        }

        /// <summary>
        /// The previous preview is cleared first. The table data is captured before the move and
        /// again after it, and both are stored in one undo operation; a move that fails returns
        /// before any operation is recorded.
        /// </summary>
        private void TableDecorator_OnItemDragDroped(object? sender, TableBarDataEventArgs e)
        {
            Adorner?.ClearValue();

            var tableCoreData = new TableCoreData(TableCells, RowHeights, ColumnWidths);

            Win32.Point cursor = default;
            Win32.User32.GetCursorPos(ref cursor);
            Point mousePosition = this.PointFromScreen(new Point(cursor.X, cursor.Y));
            var downPoint = this.TableDecorator.TranslatePoint(e.Position, this);

            var ret = e.IsHorizontal ? TryToChangeColumnOrderByPosition(downPoint, mousePosition) : TryToChangeRowOrderByPosition(downPoint, mousePosition);
            if (ret == false)
            {
                return;
            }

            var endCoreData = new TableCoreData(TableCells, RowHeights, ColumnWidths);
            var op = new TableCellOrderChangedOperation(this, tableCoreData, endCoreData);
            this.GetUndoRedo()?.Insert(op);

            // With a single selected cell, the focus rectangle is moved to follow that cell to its
            // new position.
            if (this.SelectedCells.Count == 1)
            {
                RefreshFocusRectangle();
            }
        }

        /// <summary>
        /// Each selected column index, apparently 1-based given the - 1, is expanded to every
        /// column joined to it by merges. Indices already covered are skipped, and the result is
        /// made distinct.
        /// </summary>
        private List<int> GetCombineColumnIndexListBySelectedCells()
        {
            // 列index
            var columnIndexList = this.GetCurrentSelectedIndexList(cell => cell.Column, table => table.RowCount, false);
            var calculatedColIndexList = new List<int>();
            foreach (int index in columnIndexList)
            {
                if (calculatedColIndexList.Contains(index - 1) == false)
                {
                    calculatedColIndexList.AddRange(this.GetCombinedColumnIndexList(index - 1));
                }
            }

            return calculatedColIndexList.Distinct().ToList();
        }

        /// <summary>
        /// Row counterpart of GetCombineColumnIndexListBySelectedCells.
        /// </summary>
        private List<int> GetCombineRowIndexListBySelectedCells()
        {
            var rowIndexList = this.GetCurrentSelectedIndexList(cell => cell.Row, table => table.ColumnCount, true);
            var calculatedRowIndexList = new List<int>();
            foreach (int index in rowIndexList)
            {
                if (calculatedRowIndexList.Contains(index - 1) == false)
                {
                    calculatedRowIndexList.AddRange(this.GetCombinedRowIndexList(index - 1));
                }
            }

            return calculatedRowIndexList.Distinct().ToList();
        }

        /// <summary>
        /// The press must start on one of the selected columns. On success the cells are renumbered
        /// and laid out again.
        /// </summary>
        private bool TryToChangeColumnOrderByPosition(Point downPoint, Point endPosition)
        {
            var downColumnIndex = this.GetColumnIndexByPosition(downPoint);
            var combineList = this.GetCombineColumnIndexListBySelectedCells();

            if (combineList.Count < 1 || combineList.Contains(downColumnIndex) == false)
            {
                return false;
            }

            var columnIndex = this.GetColumnIndexByDragPosition(endPosition);

            if (this.TryToChangeColumnOrderByIndex(combineList, columnIndex) == false)
            {
                return false;
            }

            RefreshTableLayout();

            return true;
        }

        /// <summary>
        /// Same as the column move, but a row move also refreshes the table background from the
        /// skin.
        /// </summary>
        private bool TryToChangeRowOrderByPosition(Point downPoint, Point endPosition)
        {
            var downRowIndex = this.GetRowIndexByPosition(downPoint);
            var combineList = this.GetCombineRowIndexListBySelectedCells();

            if (combineList.Count < 1 || combineList.Contains(downRowIndex) == false)
            {
                return false;
            }

            var rowIndex = this.GetRowIndexByDragPosition(endPosition);
            if (this.TryToChangeRowOrderByIndex(combineList, rowIndex) == false)
            {
                return false;
            }

            RefreshTableLayout();
            this.RefreshTableBackgroundBySkin();

            return true;
        }

        /// <summary>
        /// 刷新表格布局
        /// </summary>
        public void RefreshTableLayout()
        {
            // 更新单元格的行列号
            this.UpdateCellsColumnAndRow();

            // 根据最新的行高和列宽刷新表格的单元格
            TableCells.ForEach(x => x.ForEach(y =>
            {
                this.UpdateCellLayout(y, false);
            }));

            UpdateTableBorder();
            RefreshDecoratorLayout();
            this.SetDecoratorItemStateBySelectedCells(SelectedCells);
        }
        #endregion

        #region 方向键移动表格选中区域

        /// <summary>
        /// Part of the keyboard interface; key presses need no handling here.
        /// </summary>
        public void OnKeyPress(KeyEventArgs e)
        {
        }

        /// <summary>
        /// Keys are ignored while any selected cell is in text editing, and auto-repeats are
        /// ignored too. Shortcuts match only plain Ctrl, so Ctrl+Shift+C is not caught. Handled
        /// reflects the clipboard result, so a failed copy, paste or cut still reaches other
        /// handlers.
        /// </summary>
        public void OnPreviewKeyPress(KeyEventArgs e)
        {
            // 编辑状态下无效
            if (this.SelectedCells.Any(x => x.CellEditor.IsEditable) || e.IsRepeat)
            {
                return;
            }

            if (e.Key == Key.C && Keyboard.Modifiers == ModifierKeys.Control)
            {
                e.Handled = this.TableClipboard.TryCopy();
                return;
            }

            if (e.Key == Key.V && Keyboard.Modifiers == ModifierKeys.Control)
            {
                e.Handled = this.TableClipboard.TryPaste();
                return;
            }

            if (e.Key == Key.X && Keyboard.Modifiers == ModifierKeys.Control)
            {
                e.Handled = this.TableClipboard.TryCut();
                return;
            }

            // 在按下 shift 键 的同时
            if (Keyboard.Modifiers == ModifierKeys.Shift)
            {
                // Holding Shift captures the index bounds of the current cell selection, or an
                // empty IndexRect when nothing is selected.
                this.SelectedIndexRect = this.SelectedCells.Count == 0 ? new IndexRect() : this.SelectedCells.GetCellsIndexBound();
            }
        }

        /// <summary>
        /// Part of the keyboard interface; key releases need no handling here.
        /// </summary>
        public void OnKeyRelease(KeyEventArgs e)
        {
        }

        public void OnPreviewKeyRelease(KeyEventArgs e)
        {
        }

        /// <summary>
        /// Selection bounds captured in OnPreviewKeyPress while Shift is held.
        /// </summary>
        public IndexRect SelectedIndexRect { get => this.selectedIndexRect; set => this.selectedIndexRect = value; }

        #endregion
    }
}
