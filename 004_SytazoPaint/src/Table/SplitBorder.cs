/*
 * Computes the table's interior split lines as start and end point pairs, then draws them with the
 * table's outer frame as a dashed overlay above the cells. RefreshSplit clears the segment list
 * and walks each row boundary and then each column boundary. Along each boundary, cells that span
 * across it or are covered by a merge cut the line into pieces, so only the visible segments are
 * stored. Cell Row and Column values are treated as 1-based while the nested cell lists are
 * 0-based, hence the frequent minus-one indexing. OnRender only reads the stored segments, so
 * RefreshSplit must run after the table's structure changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Sytazo.Paint.Table
{
    /// <summary>
    /// Segments are kept in the table's coordinate space as pairs of points.
    /// </summary>
    public class SplitBorder : Border
    {
        /// <summary>
        /// 宿主
        /// </summary>
        private readonly TableElement _owner;

        /// <summary>
        /// 分割线：(起始点, 结束点)
        /// </summary>
        private readonly List<(Point, Point)> _lines = new List<(Point, Point)>();

        /// <summary>
        /// Polyline along the bottom edges of the first row's cells, rebuilt on each refresh.
        /// </summary>
        private Geometry _headerSplit;

        public SplitBorder(TableElement owner)
        {
            this._owner = owner;
            // Mouse input passes through to the cells underneath, and layout rounding with pixel
            // snapping keeps the thin lines crisp.
            this.IsHitTestVisible = false;
            this.UseLayoutRounding = true;
            this.SnapsToDevicePixels = true;
        }

        #region CalculateSplit

        private void AddHorizonSplit(List<List<TableCell>> cells)
        {
            // i is the 1-based row whose lower edge forms the boundary, so Rows-1 boundaries lie
            // between Rows rows; the top and bottom edges come from the frame rectangle drawn in
            // OnRender.
            for (var i = 1; i <= this._owner.Rows - 1; i++) //枚举横着的分割线
            {
                if (i == 1) this._headerSplit = this.GetHeaderGeometry(cells[i - 1]);
                this.AddHorizonSplitByRow(cells, i);
            }
        }

        private void AddHorizonSplitByRow(List<List<TableCell>> cells, int row)
        {
            // The boundary below row `row` is the top of row+1; for example, the line under row 2
            // sits at GetYValueFromRow(3).
            var top = this._owner.GetYValueFromRow(row + 1);

            // Spanning cells in this row emit the segments to their left and return the x where
            // the line resumes after the last of them.
            var start = this.AddSpecialHSplit(cells, row - 1, top);

            var end = this._owner.GetXValueFromColumn(this._owner.Columns + 1);
            // Segments of 0.1 or less are dropped, as when the last spanning cell reaches the
            // right edge and start equals end.
            if (end - start > 0.1)
            {
                this._lines.Add((new Point(start, top), new Point(end, top)));
            }
        }

        private Geometry GetHeaderGeometry(List<TableCell> cells)
        {
            // Sorted by column so the figure runs left to right, with each cell contributing its
            // bottom edge taken from its Margin and size.
            cells = cells.OrderBy(x => x.Column).ToList();
            var result = new StreamGeometry();
            using (var context = result.Open())
            {
                for (int i = 0; i < cells.Count; i++)
                {
                    var start = new Point(cells[i].Margin.Left, cells[i].Margin.Top + cells[i].Height);
                    var end = new Point(cells[i].Margin.Left + cells[i].Width, cells[i].Margin.Top + cells[i].Height);

                    // The first cell opens an unfilled, open figure, and each later cell is joined
                    // to the previous end point.
                    if (i == 0)
                        context.BeginFigure(start, false, false);
                    else
                        context.LineTo(start, true, true);
                    context.LineTo(end, true, true);
                }
            }

            return result;
        }

        private double AddSpecialHSplit(List<List<TableCell>> cells, int i, double top)
        {
            // Only cells whose area continues below this row can cut the boundary: either the top
            // of a row span or a vertically merged part. Ordering them by column lets start
            // advance left to right.
            var special = cells[i].Where(x => x.RowSpan > 1 || x.VerticalMerged).ToList().OrderBy(x => x.Column).ToList();
            var start = 0d;
            foreach (var cell in special)
            {
                // Each handler draws from start up to the cell's left edge and returns the x past
                // the cell, or returns start unchanged when the line under the cell stays visible.
                start = cell.VerticalMerged ? this.AddContainVMergedHSplit(cell, cells, start, top) : this.AddContainRowSpanHSplit(cell, start, top);
            }

            return start;
        }

        private double AddContainRowSpanHSplit(TableCell cell, double start, double top)
        {
            // A cell with RowSpan above 1 continues below its own row, so the boundary under it is
            // skipped.
            var left = this._owner.GetXValueFromColumn(cell.Column);
            if (left - start > 0.1)
            {
                this._lines.Add((new Point(start, top), new Point(left, top)));
            }

            var column = cell.Column + 1;
            return this._owner.GetXValueFromColumn(column); //需要计算边界
        }

        private double AddContainVMergedHSplit(TableCell cell, List<List<TableCell>> cells, double start, double top)
        {
            TableCell last = null;
            // Scans upward from the row above (0-based index Row-2) in the same column for the
            // cell that began the merge, which is a row span that is not itself merged.
            for (var c = cell.Row - 2; c >= 0; c--)
            {
                var temp = cells[c][cell.Column - 1];
                if (temp.RowSpan > 1 && (!temp.VerticalMerged))
                {
                    last = cells[c][cell.Column - 1];
                    break;
                }
            }

            if (last == null)
            {
                // A merged cell with no spanning cell above it means the structure is
                // inconsistent, so the refresh is aborted.
                throw new ArgumentNullException("不存在垂直合并，计算错误");
            }

            // If the span ends on this row, the line below stays visible. For example, a span
            // starting at row 2 with RowSpan 3 covers rows 2 to 4. For the cell on row 4, 4-2+1 =
            // 3, so start is returned unchanged; for row 3 the result is 2 and the boundary is
            // skipped.
            if (last.RowSpan == cell.Row - last.Row + 1) return start;

            var left = this._owner.GetXValueFromColumn(cell.Column);
            if (left - start > 0.1)
            {
                this._lines.Add((new Point(start, top), new Point(left, top)));
            }

            var column = cell.Column + 1;
            return this._owner.GetXValueFromColumn(column); //需要计算边界
        }

        private void AddVerticalSplit(List<List<TableCell>> cells, List<double> columnWidths)
        {
            // width accumulates column widths from 0, so after adding column i it is the x of the
            // boundary to the right of 0-based column i.
            var width = 0d;
            for (var i = 0; i < this._owner.Columns - 1; i++) //枚举竖直的分割线
            {
                width += columnWidths[i];

                var top = this.AddSpecialVSplit(cells, i, width);

                var bottom = this._owner.GetYValueFromRow(this._owner.Rows + 1);
                if (bottom - top > 0.1)
                {
                    this._lines.Add((new Point(width, top), new Point(width, bottom)));
                }
            }
        }

        private double AddSpecialVSplit(List<List<TableCell>> cells, int i, double left)
        {
            // Takes column i from every row, keeps the cells that continue to the right, and
            // orders them top to bottom.
            var special = cells.Select(c => c[i]).Where(x => x.ColumnSpan > 1 || x.HorizonMerged).ToList().OrderBy(x => x.Row).ToList();
            var start = 0d;
            foreach (var cell in special)
            {
                start = cell.HorizonMerged ? this.AddContainHMergedVSplit(cell, cells, start, left) : this.AddContainColumnSpanVSplit(cell, start, left);
            }

            return start;
        }

        private double AddContainColumnSpanVSplit(TableCell cell, double start, double left)
        {
            // A column-spanning cell continues to the right, so the boundary beside it is cut from
            // its top to the top of the next row.
            var top = this._owner.GetYValueFromRow(cell.Row);
            if (top - start > 0.1)
            {
                this._lines.Add((new Point(left, start), new Point(left, top)));
            }

            var row = cell.Row + 1;
            return this._owner.GetYValueFromRow(row);
        }

        private double AddContainHMergedVSplit(TableCell cell, List<List<TableCell>> cells, double start, double left)
        {
            TableCell last = null;
            // Scans left in the same row for the nearest cell with ColumnSpan above 1, which is
            // taken as the start of the merge.
            for (var c = cell.Column - 2; c >= 0; c--)
            {
                if (cells[cell.Row - 1][c].ColumnSpan > 1)
                {
                    last = cells[cell.Row - 1][c];
                    break;
                }
            }

            if (last == null)
            {
                throw new ArgumentNullException("不存在水平合并，计算错误");
            }

            // The merge ends in this column when its span reaches it. For example, a span starting
            // at column 1 with ColumnSpan 2 gives 2-1+1 = 2 for the cell in column 2, so the line
            // to its right is kept.
            if (last.ColumnSpan == cell.Column - last.Column + 1) return start;

            var top = this._owner.GetYValueFromRow(cell.Row);
            if (top - start > 0.1)
            {
                this._lines.Add((new Point(left, start), new Point(left, top)));
            }

            var row = cell.Row + 1;
            return this._owner.GetYValueFromRow(row);
        }

        #endregion

        public void RefreshSkin()
        {
            // Repaints with the stored segments, which is enough when only the skin changes.
            this.InvalidateVisual();
        }

        public void RefreshSplit()
        {
            // Cleared first so segments from the previous layout are not drawn again.
            this._lines.Clear();
            this.AddHorizonSplit(this._owner.TableCells);
            this.AddVerticalSplit(this._owner.TableCells, this._owner.ColumnWidths);
            this.InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            var s = this._owner.Skin.StrokeThickness;
            var half = s / 2;
            var pen = new Pen(this._owner.Skin.Stroke, s) { DashStyle = new DashStyle(this._owner.Skin.DashArray, 2) };
            pen.Freeze();

            var poses = this._lines.SelectMany(x => new[] { x.Item1, x.Item2 }).ToArray();
            // Guidelines at every segment endpoint snap the lines to device pixels.
            GuidelineSet guidelines = new GuidelineSet();
            foreach (Point p in poses)
            {
                guidelines.GuidelinesX.Add(p.X);
                guidelines.GuidelinesY.Add(p.Y);
            }
            dc.PushGuidelineSet(guidelines);
            // Points are shifted by half the stroke so a stroke begins at its coordinate instead
            // of being centred on it; for example, thickness 2 at x 10 covers 10 to 12.
            poses = poses.Select(p => new Point(p.X + half, p.Y + half)).ToArray();
            // Points come in start and end pairs, so each step draws one segment.
            for (var i = 0; i < poses.Length - 1; i += 2)
            {
                dc.DrawLine(pen, poses[i], poses[i + 1]);
            }
            // The outer frame over the table bounds is shifted by the same half stroke.
            dc.DrawRectangle(null, pen, new Rect(new Point(half, half), new Point(this._owner.Bounds.Size.Width + half, this._owner.Bounds.Size.Height + half)));
            dc.Pop();
        }
    }
}
