/*
 * Draws a diamond with its vertices at the edge midpoints of a 150 by 150 box, using the base
 * outline and no handles.
 */
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Shapes
{
    /// <summary>
    /// 菱形
    /// </summary>
    internal class Rhombus : ShapeBase
    {
        public Rhombus()
        {
            KeyPoints = new PointCollection
            {
                    new Point(75, 0), new Point(150, 75), new Point(75, 150), new Point(0, 75)
            };
        }

        /// <summary>
        /// 设置文本定位信息
        /// </summary>
        protected override void SetTextLocationInfo()
        {
            // For example, the default width of 150 gives 90.
            TextLocationInfo.Width = 0.6 * Size.Width;
        }
    }
}
