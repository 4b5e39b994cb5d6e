/*
 * Draws the table's grid lines as one non-interactive WPF element. OnRender pushes a guideline set
 * built from the column and row boundaries, then CheckRenderData gates four passes in a fixed
 * order: inner vertical lines, inner horizontal lines, the left and right edges, then the top and
 * bottom edges. Each pass walks one boundary and keeps a pending run while neighbouring cells'
 * border styles compare equal, so a boundary is emitted as few DrawLine segments as its styles
 * allow. Segment ends are pushed past a crossing line by half that line's width so corners close.
 * All geometry is read from the TableElement on each render, and UpdateTableBorder only schedules
 * that render.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Table
{
    public class TableBorderContainer : FrameworkElement
    {
        /// <summary>
        /// Every instance ignores hit testing and focus, so mouse input and keyboard focus go to
        /// what lies beneath, and device-pixel snapping keeps the thin lines crisp.
        /// </summary>
        static TableBorderContainer()
        {
            IsHitTestVisibleProperty.OverrideMetadata(typeof(TableBorderContainer), new UIPropertyMetadata(false));
            FocusableProperty.OverrideMetadata(typeof(TableBorderContainer), new UIPropertyMetadata(false));
            SnapsToDevicePixelsProperty.OverrideMetadata(typeof(TableBorderContainer), new FrameworkPropertyMetadata(true));
        }

        /// <summary>
        /// Override GeometryHitTestResult HitTestCore(GeometryHitTestParameters hitTestParameters).
        /// </summary>
        /// <param name="hitTestParameters">hitTestParameters</param>
        /// <returns>GeometryHitTestResult</returns>
        protected override System.Windows.Media.GeometryHitTestResult HitTestCore(System.Windows.Media.GeometryHitTestParameters hitTestParameters)
        {
            // Both HitTestCore overloads report no hit, so hit tests never return this element
            // even where lines are drawn.
            return null;
        }

        /// <summary>
        /// HitTestCore
        /// </summary>
        /// <returns>HitTestCore</returns>
        protected override System.Windows.Media.HitTestResult HitTestCore(System.Windows.Media.PointHitTestParameters hitTestParameters)
        {
            return null;
        }

        private TableElement Table
        {
            get
            {
                // Looked up through TableElement.GetTableElement on every access, not cached; each
                // pass reads it several times, and a null result makes OnRender draw nothing.
                return TableElement.GetTableElement(this);
            }
        }

        /// <summary>
        ///绘制
        /// </summary>
        /// <param name="drawingContext">DrawingContext</param>
        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            if (this.Table == null)
            {
                return;
            }

            // The guidelines are pushed before any line is drawn and popped after the last, so
            // every line in all four passes snaps to the same boundaries.
            var guidelineSet = GetGuidelineSet();
            drawingContext.PushGuidelineSet(guidelineSet);

            //绘制
            DrawingTableBorder(drawingContext);
            drawingContext.Pop();
        }

        /// <summary>
        /// 创建 设备像素矫正设置
        /// </summary>
        /// <returns>设备像素矫正设置</returns>
        private GuidelineSet GetGuidelineSet()
        {
            // Runs before CheckRenderData, so it sizes the arrays from the lists themselves; with
            // empty lists each array holds only 0.
            var columnWidths = this.Table.ColumnWidths;
            var rowHeights = this.Table.RowHeights;
            // Each array holds cumulative offsets with a leading 0, one more entry than there are
            // columns or rows: widths 50 and 30 give vertical guidelines 0, 50 and 80.
            double[] gvertical = new double[columnWidths.Count + 1];
            // 设置第一个值为 0
            gvertical[0] = 0;
            double[] ghorizon = new double[rowHeights.Count + 1];
            // 设置第一个值为 0
            ghorizon[0] = 0;
            var x = 0.0;
            for (int i = 0; i < columnWidths.Count; i++)
            {
                x += columnWidths[i];
                gvertical[i + 1] = x;
            }
            // x is reused as the running y for the rows.
            x = 0.0;
            for (int i = 0; i < rowHeights.Count; i++)
            {
                x += rowHeights[i];
                ghorizon[i + 1] = x;
            }
            return new GuidelineSet(gvertical, ghorizon);
        }

        private void DrawingTableBorder(DrawingContext drawingContext)
        {
            //检查是否符合绘制条件
            if (!this.CheckRenderData()) { return; }

            // Inner lines go first and the outer edges last, so where they meet, the outer edge is
            // painted on top.
            DrawingMiddleVerticalBorder(drawingContext);
            DrawingMiddleHorizontalBorder(drawingContext);

            DrawingLeftAndRightVerticalBorder(drawingContext);
            DrawingTopAndBottomHorizontalBorder(drawingContext);
        }

        private void DrawLine(DrawingContext drawingContext, TableCellBorderLineStyle lineStyle, Point startPoint,Point endPoint)
        {
            // CreatePen returns null for a missing style or one without Stroke or Thickness, so
            // such segments fall back to the skin's pen.
            Pen pen = this.CreatePen(lineStyle) ?? this.CreateDefaultPen(this.Table.Skin);
            drawingContext.DrawLine(pen, startPoint, endPoint);
        }

        /// <summary>
        /// Half the width of the line that will actually be drawn, used to push segment ends over a
        /// crossing line. A null style uses the skin's thickness. A style that is present but
        /// incomplete also uses the skin's thickness.
        /// </summary>
        private double GetLineHalf(TableCellBorderLineStyle lineStyle)
        {
            if (lineStyle == null)
            {
                // Worked numbers: a valid style with Thickness 3 gives 1.5; a null style with a
                // skin thickness of 2 gives 1.
                return this.Table.Skin.StrokeThickness / 2;
            }
            else
            {
                return lineStyle?.IsValid == true ? lineStyle.Thickness.Value / 2 : this.Table.Skin.StrokeThickness / 2;
            }
        }

        /// <summary>
        /// 绘制左右边框
        /// </summary>
        /// <param name="drawingContext"></param>
        private void DrawingLeftAndRightVerticalBorder(DrawingContext drawingContext)
        {
            var rowHeights = this.Table.RowHeights;
            int rowCount = this.Table.RowCount;
            int columnCount = this.Table.ColumnCount;
            var tableCells = this.Table.TableCells;
            // The x of the right edge: the sum of all column widths.
            double rightEdgeX = this.Table.ColumnWidths.Sum();
            double height = 0;

            var lineStyleComparer = new Utils.CommonEqualityComparer<TableCellBorderLineStyle>();
            // Each flow value is the length of the run not yet drawn. It starts at half the corner
            // cell's top border width so the first segment reaches up over the top edge: with a
            // 2-wide top border and rows of 20 and 20, the run starts at 1, and if the two rows
            // differ in left style the first segment spans y -1 to 20.
            double leftFlowHei = GetLineHalf(tableCells[0][0].TableCellBorderStyle?.TopBorderLine);
            double rightFlowHei = GetLineHalf(tableCells[0][columnCount - 1].TableCellBorderStyle?.TopBorderLine);

            //绘制
            for (int rowIndex = 0; rowIndex < rowCount; rowIndex++)
            {
                // height is the y of this row's bottom edge, and both pending runs grow by the
                // same row height.
                height += rowHeights[rowIndex];
                leftFlowHei += rowHeights[rowIndex];
                rightFlowHei += rowHeights[rowIndex];

                var start = tableCells[rowIndex][0].TableCellBorderStyle?.LeftBorderLine;
                var end = tableCells[rowIndex][columnCount - 1].TableCellBorderStyle?.RightBorderLine;
                // A run continues while the next row's outer border style compares equal; on a
                // change it is drawn up to this row's bottom and the next run starts at that
                // boundary with no overhang.
                if (rowIndex + 1 < rowCount)
                {
                    var start2 = tableCells[rowIndex + 1][0].TableCellBorderStyle?.LeftBorderLine;
                    var end2 = tableCells[rowIndex + 1][columnCount - 1].TableCellBorderStyle?.RightBorderLine;
                    if (!lineStyleComparer.Equals(start, start2))
                    {
                        DrawLine(drawingContext, start, new Point(0, height - leftFlowHei), new Point(0, height));
                        leftFlowHei = 0;
                    }

                    if (!lineStyleComparer.Equals(end, end2))
                    {
                        DrawLine(drawingContext, end, new Point(rightEdgeX, height - rightFlowHei), new Point(rightEdgeX, height));
                        rightFlowHei = 0;
                    }
                }
                else
                {
                    // The last row closes both runs, extending them down by half the corner cell's
                    // bottom border width so the bottom corners are covered.
                    double leftBottomHalf = GetLineHalf(tableCells[rowCount - 1][0].TableCellBorderStyle?.BottomBorderLine);
                    double rightBottomHalf = GetLineHalf(tableCells[rowCount - 1][columnCount - 1].TableCellBorderStyle?.BottomBorderLine);
                    DrawLine(drawingContext, start, new Point(0, height - leftFlowHei), new Point(0, height + leftBottomHalf));
                    DrawLine(drawingContext, end, new Point(rightEdgeX, height - rightFlowHei), new Point(rightEdgeX, height + rightBottomHalf));
                }
            }
        }

        /// <summary>
        /// 绘制 上下边框
        /// </summary>
        /// <param name="drawingContext"></param>
        private void DrawingTopAndBottomHorizontalBorder(DrawingContext drawingContext)
        {
            var columnWidths = this.Table.ColumnWidths;
            int columnCount = this.Table.ColumnCount;
            var tableCells = this.Table.TableCells;
            double width = 0;
            // The y of the bottom edge: the sum of all row heights.
            double bottomEdgeY = this.Table.RowHeights.Sum();
            // First and Last depend on CheckRenderData having rejected an empty table.
            var bottomRow = tableCells.Last();
            var topRow = tableCells.First();

            var lineStyleComparer = new Utils.CommonEqualityComparer<TableCellBorderLineStyle>();
            // This mirrors the left and right pass along x. Runs start at half the first cell's
            // left border width, so the top and bottom edges reach left over the left edge line.
            // The last column extends them right by half the corner cell's right border width.
            double topFlowWidth = GetLineHalf(topRow[0].TableCellBorderStyle?.LeftBorderLine);
            double bottomFlowWidth = GetLineHalf(bottomRow[0].TableCellBorderStyle?.LeftBorderLine);

            for (int colIndex = 0; colIndex < columnCount; colIndex++)
            {
                width += columnWidths[colIndex];
                topFlowWidth += columnWidths[colIndex];
                bottomFlowWidth += columnWidths[colIndex];

                var top = topRow[colIndex].TableCellBorderStyle?.TopBorderLine;
                var bottom = bottomRow[colIndex].TableCellBorderStyle?.BottomBorderLine;
                if (colIndex + 1 < columnCount)
                {
                    var top2 = topRow[colIndex + 1].TableCellBorderStyle?.TopBorderLine;
                    var bottom2 = bottomRow[colIndex + 1].TableCellBorderStyle?.BottomBorderLine;
                    // The top and bottom runs are independent: each is cut only when its own style
                    // changes between neighbouring cells.
                    if (!lineStyleComparer.Equals(top, top2))
                    {
                        DrawLine(drawingContext, top, new Point(width - topFlowWidth, 0), new Point(width, 0));
                        topFlowWidth = 0;
                    }

                    if (!lineStyleComparer.Equals(bottom, bottom2))
                    {
                        DrawLine(drawingContext, bottom, new Point(width - bottomFlowWidth, bottomEdgeY), new Point(width, bottomEdgeY));
                        bottomFlowWidth = 0;
                    }
                }
                else
                {
                    double topRightHalf = GetLineHalf(topRow[columnCount - 1].TableCellBorderStyle?.RightBorderLine);
                    double bottomRightHalf = GetLineHalf(bottomRow[columnCount - 1].TableCellBorderStyle?.RightBorderLine);
                    DrawLine(drawingContext, top, new Point(width - topFlowWidth, 0), new Point(width + topRightHalf, 0));
                    DrawLine(drawingContext, bottom, new Point(width - bottomFlowWidth, bottomEdgeY), new Point(width + bottomRightHalf, bottomEdgeY));
                }
            }
        }

        /// <summary>
        /// Draws one line under each row except the last. Along a boundary, flowWidth is the
        /// pending run's start x and lineIndex counts the cells added since the last cut. Cells
        /// whose RowSpan is above 1 cut the run and get no line beneath them.
        /// </summary>
        private void DrawingMiddleHorizontalBorder(DrawingContext drawingContext)
        {
            var rowHeights = this.Table.RowHeights;
            var columnWidths = this.Table.ColumnWidths;
            int columnCount = this.Table.ColumnCount;
            int rowCount = this.Table.RowCount;
            var tableCells = this.Table.TableCells;
            double height = 0;

            var lineStyleComparer = new Utils.CommonEqualityComparer<TableCellBorderLineStyle>();

            //绘制
            for (int rowIndex = 0; rowIndex < rowCount - 1; rowIndex++)
            {
                height += rowHeights[rowIndex];
                int lineIndex = 0;
                double width = 0;
                // The run starts half the left border's width to the left of x 0, so the first
                // segment crosses the left edge line; a 2-wide left border starts it at -1.
                double flowWidth = -GetLineHalf(tableCells[rowIndex][0].TableCellBorderStyle?.LeftBorderLine);
                for (int colIndex = 0; colIndex < columnCount; colIndex++)
                {
                    lineIndex++;
                    width += columnWidths[colIndex];
                    var cell = tableCells[rowIndex][colIndex];
                    var pLine = cell.TableCellBorderStyle?.BottomBorderLine;
                    if (cell.RowSpan > 1)
                    {
                        // lineIndex is 1 when this spanned cell is the only cell since the last
                        // cut, so nothing is drawn and the start moves past it. With widths of 40
                        // and 60 and a spanning first cell, flowWidth becomes 40, and the second
                        // cell's line runs from 40 to 100 plus the right half-width.
                        if (lineIndex <= 1)
                        {
                            lineIndex = 0;
                            flowWidth = width;
                        }
                        else
                        {
                            // The pending cells before this one are drawn up to this cell's left
                            // edge (width minus its own column), with pLine taken from this cell,
                            // and the start then moves past it.
                            DrawLine(drawingContext, pLine, new Point(flowWidth, height), new Point(width - columnWidths[colIndex], height));
                            lineIndex = 0;
                            flowWidth = width;
                        }
                    }
                    else if (colIndex + 1 < this.Table.ColumnCount)
                    {
                        var nextLine = tableCells[rowIndex][colIndex + 1].TableCellBorderStyle?.BottomBorderLine;
                        // Only a change in bottom style between neighbours cuts the run; while the
                        // styles are equal, the run keeps growing.
                        if (!lineStyleComparer.Equals(pLine, nextLine))
                        {
                            DrawLine(drawingContext, pLine, new Point(flowWidth, height), new Point(width, height));
                            lineIndex = 0;
                            flowWidth = width;
                        }
                    }
                    else
                    {
                            // The last column closes the pending run and extends it by half the
                            // right border width of the row's last cell. A spanning last cell
                            // takes the branch above instead, so no line is drawn under it.
                            double lastRowRightHalf = GetLineHalf(tableCells[rowIndex][columnCount - 1].TableCellBorderStyle?.RightBorderLine);
                            DrawLine(drawingContext, pLine, new Point(flowWidth, height), new Point(width + lastRowRightHalf, height));
                    }
                }
            }
        }

        /// <summary>
        /// 中间垂直线
        /// </summary>
        /// <param name="drawingContext"></param>
        private void DrawingMiddleVerticalBorder(DrawingContext drawingContext)
        {
            // This is the column-wise mirror of the horizontal pass: one line to the right of each
            // column except the last, cut where adjacent rows' right-border styles differ and left
            // out beside cells whose ColumnSpan is above 1.
            var rowHeights = this.Table.RowHeights;
            var columnWidths = this.Table.ColumnWidths;
            int columnCount = this.Table.ColumnCount;
            int rowCount = this.Table.RowCount;
            var tableCells = this.Table.TableCells;
            double width = 0;

            var lineStyleComparer = new Utils.CommonEqualityComparer<TableCellBorderLineStyle>();

            // 绘制
            for (int columnIndex = 0; columnIndex < columnCount - 1; columnIndex++)
            {
                // height and lineIndex restart for each column, while width keeps accumulating, so
                // width is this column's right edge.
                double height = 0;
                int lineIndex = 0;
                width += columnWidths[columnIndex];
                // Starting half the top border's width above y 0 makes the line cross the top edge
                // line.
                double flowHeight = -GetLineHalf(tableCells[0][columnIndex].TableCellBorderStyle?.TopBorderLine);
                for (int rowIndex = 0; rowIndex < rowCount; rowIndex++)
                {
                    lineIndex++;
                    height += rowHeights[rowIndex];
                    var cell = tableCells[rowIndex][columnIndex];
                    var pLine = cell.TableCellBorderStyle?.RightBorderLine;
                    // A spanned cell gets no line to its right. Any pending rows above it are
                    // drawn down to its top edge using its own right style, and the run restarts
                    // below it.
                    if (cell.ColumnSpan > 1)
                    {
                        if (lineIndex <= 1)
                        {
                            lineIndex = 0;
                            flowHeight = height;
                        }
                        else
                        {
                            DrawLine(drawingContext, pLine, new Point(width, flowHeight), new Point(width, height - rowHeights[rowIndex]));
                            lineIndex = 0;
                            flowHeight = height;
                        }
                    }
                    else if (rowIndex + 1 < rowCount)
                    {
                        var nextLine = tableCells[rowIndex + 1][columnIndex].TableCellBorderStyle?.RightBorderLine;
                        if (!lineStyleComparer.Equals(pLine, nextLine))
                        {
                            DrawLine(drawingContext, pLine, new Point(width, flowHeight), new Point(width, height));
                            lineIndex = 0;
                            flowHeight = height;
                        }
                    }
                    else
                    {
                        // The last row closes the run, extending it down by half that cell's
                        // bottom border width.
                        double lastBottomHalf = GetLineHalf(tableCells[rowCount - 1][columnIndex].TableCellBorderStyle?.BottomBorderLine);
                        DrawLine(drawingContext, pLine, new Point(width, flowHeight), new Point(width, height + lastBottomHalf));
                    }
                }
            }
        }

        /// <summary>
        /// All four passes index tableCells by RowCount and ColumnCount, so a false result here
        /// keeps them off empty or mismatched data. Only the first row's length is compared with
        /// ColumnCount.
        /// </summary>
        private bool CheckRenderData()
        {
            var rowHeights = this.Table.RowHeights;
            var columnWidths = this.Table.ColumnWidths;
            int columnCount = this.Table.ColumnCount;
            int rowCount = this.Table.RowCount;
            var tableCells = this.Table.TableCells;

            // 检查边框绘制条件
            if (tableCells.Count == 0 || columnCount == 0)
            {
                // 绘制边框的前置条件：
                // 1. 有边框显示(即DrawBorder开启)__成立由调用方保证
                // 2. 表格中有列（已检查）
                return false;
            }
            else if (columnWidths.Count != columnCount
                || rowHeights.Count != rowCount
                || tableCells.Count != rowCount
                || tableCells[0].Count != columnCount)
            {
                // 表格数据同步出错！
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds a fresh fallback pen on each call. Its thickness matches the null case of
        /// GetLineHalf, and a new DashStyle is made from skin.DashArray every time.
        /// </summary>
        private Pen CreateDefaultPen(TableSkin skin)
        {
            var pen = new Pen()
            {
                Thickness = skin.StrokeThickness,
                Brush = skin.GetBorderBrush(),
                DashStyle = new DashStyle()
                {
                    Dashes = skin.DashArray,
                    Offset = 2.0
                },
            };
            return pen;
        }

        private Pen CreatePen(TableCellBorderLineStyle line)
        {
            // Stroke and Thickness are the only required settings. The optional ones are applied
            // only when set, so unset ones keep the Pen's defaults, and CompoundLineType and Round
            // are not read.
            if (line?.IsValid == true)
            {
                Pen pen = new Pen()
                {
                    Brush = line.Stroke,
                    Thickness = line.Thickness.Value

                };

                //复合线型只能存，但是无法渲染

                if (line.MiterLimit != null)
                {
                    pen.MiterLimit = line.MiterLimit.Value;
                }
                if (line.StartLineCap != null)
                {
                    pen.StartLineCap = line.StartLineCap.Value;
                }
                if (line.EndLineCap != null)
                {
                    pen.EndLineCap = line.EndLineCap.Value;
                }
                if (line.DashCap != null)
                {
                    pen.DashCap = line.DashCap.Value;
                }
                if (line.LineJoin != null)
                {
                    pen.LineJoin = line.LineJoin.Value;
                }
                if (line.DashStyle != null)
                {
                    pen.DashStyle = line.DashStyle;
                }

                return pen;
            }
            else
            {
                return null;
            }
        }

        public void UpdateTableBorder()
        {
            // Only invalidates. The lines are rebuilt in the next OnRender from the table's
            // current data, and nothing here watches the table for changes itself.
            this.InvalidateVisual();
        }
    }
}
