/*
 * Draws line segments under a GuidelineSet built from the given points, so WPF snaps them to
 * device pixels. Points are taken in pairs: (0,1), (2,3), and so on. An odd last point is not
 * drawn.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint
{
    /// <summary>
    /// 实现 Visual 的渲染时位置吸附绘制
    /// </summary>
    public static class SnapDrawingExtensions
    {
        /// <summary>
        /// 四舍五入到整数 X,Y 坐标的线段
        /// </summary>
        public static void DrawSnappedLinesBetweenPoints(this DrawingContext dc, Pen pen, double lineThickness, params Point[] points)
        {
            // http://msdn.microsoft.com/zh-CN/library/aa970904.aspx
            var guidelines = new GuidelineSet();

            foreach (var point in points)
            {
                // The guidelines use the original coordinates, before the half-thickness shift
                // below.
                guidelines.GuidelinesX.Add(point.X);
                guidelines.GuidelinesY.Add(point.Y);
            }

            // 像素中心点为 scale + 0.5。其中 scale 为所求的正整数值
            double half = lineThickness / 2;
            // For example, thickness 1 moves (10,20) to (10.5,20.5), the center of a pixel, so a
            // 1-pixel line fills exactly one row or column.
            points = points.Select(p => new Point(p.X + half, p.Y + half)).ToArray();

            dc.PushGuidelineSet(guidelines);

            // 绘制
            for (int i = 0; i < points.Length - 1; i += 2)
            {
                dc.DrawLine(pen, points[i], points[i + 1]);
            }

            // Pops the guideline set pushed above, so later drawing is not snapped.
            dc.Pop();
        }
    }
}
