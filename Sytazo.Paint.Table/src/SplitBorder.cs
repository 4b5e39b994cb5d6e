/*
 * Draws a table's inner cell dividers and outer frame as one dashed overlay, using the stroke,
 * thickness and dash pattern from the owner's skin. RefreshSplit rebuilds the segment list from
 * the owner's cells and the pen, while RefreshSkin rebuilds only the pen. Both invalidate, so
 * OnRender repaints from the cached segments. The overlay ignores hit testing, so it never takes
 * input from the cells beneath.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Sytazo.Paint.Table
{
    public class SplitBorder : Border, ISplit
    {
        private readonly ITable _owner;
        private Pen _borderPen;

        /// <summary>
        /// Endpoint pairs in table coordinates; only RefreshSplit repopulates them.
        /// </summary>
        private readonly List<(Point, Point)> _lines = new List<(Point, Point)>();

        public SplitBorder(ITable owner)
        {
            _owner = owner;
            IsHitTestVisible = false;
            UseLayoutRounding = true;
            SnapsToDevicePixels = true;
        }

        public void RefreshSkin()
        {
            InitBorderPen();
            InvalidateVisual();
        }

        public void RefreshSplit()
        {
            _lines.Clear();
            GetSplitDataFromTable(_owner);

            InitBorderPen();
            InvalidateVisual();
        }

        private void GetSplitDataFromTable(ITable table)
        {
            foreach (List<TableCell> cells in table.TableCells)
            {
                foreach (TableCell cell in cells)
                {
                    if (!cell.HorizonMerged && !cell.VerticalMerged)
                    {
                        Point topLeft = new Point(cell.Margin.Left, cell.Margin.Top);
                        Point leftBottom = new Point(cell.Margin.Left, cell.Margin.Top + cell.Height);
                        Point topRight = new Point(cell.Margin.Left + cell.CellWidth, cell.Margin.Top);

                        // Dividers on column 1 and row 1 coincide with the outer frame, so they
                        // are skipped. For example, a cell at row 2, column 3 with Margin (40,20),
                        // CellWidth 60 and Height 30 adds (40,20)-(40,50) and (40,20)-(100,20).
                        if (cell.Column > 1)
                        {
                            _lines.Add((topLeft, leftBottom));
                        }

                        if (cell.Row > 1)
                        {
                            _lines.Add((topLeft, topRight));
                        }
                    }
                }
            }
        }

        private void InitBorderPen()
        {
            _borderPen = new Pen(_owner.Skin.Stroke, _owner.Skin.StrokeThickness)
            {
                DashStyle = new DashStyle(_owner.Skin.DashArray, 2),
            };

            // A frozen pen cannot be changed afterwards, so any skin change needs a new pen.
            _borderPen.Freeze();
        }

        protected override void OnRender(DrawingContext dc)
        {
            // OnRender can run before either refresh method has been called.
            if (_borderPen == null) InitBorderPen();

            double thickness = _owner.Skin.StrokeThickness;
            double half = thickness / 2f;

            // Flattening keeps each pair adjacent, so index i and i+1 form one segment.
            Point[] points = _lines.SelectMany(x => new[] { x.Item1, x.Item2 }).ToArray();

            {
                GuidelineSet guidelines = new GuidelineSet();

                foreach (Point point in points)
                {
                    guidelines.GuidelinesX.Add(point.X);
                    guidelines.GuidelinesY.Add(point.Y);
                }

                // Dividers are drawn under this guideline set, which is popped at the end.
                dc.PushGuidelineSet(guidelines);
            }

            // Each line is centred on its coordinate, so shifting by half the thickness puts a
            // 2-pixel stroke for x=40 across pixels 40 to 42.
            points = points.Select(p => new Point(p.X + half, p.Y + half)).ToArray();

            for (int i = 0; i < points.Length - 1; i += 2)
            {
                dc.DrawLine(_borderPen, points[i], points[i + 1]);
            }

            // The frame gets the same half-thickness shift, so its outer edge starts at 0,0.
            dc.DrawRectangle(null, _borderPen, new Rect(new Point(half, half), new Point(_owner.TableSize.Width + half, _owner.TableSize.Height + half)));
            dc.Pop();
        }
    }
}
