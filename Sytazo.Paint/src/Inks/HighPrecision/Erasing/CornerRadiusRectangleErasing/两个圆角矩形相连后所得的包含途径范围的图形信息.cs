using System.Windows;

namespace Sytazo.Paint.Inks.HighPrecision.Erasing.CornerRadiusRectangleErasing
{
    /// <summary>
    /// 两个圆角矩形相连后所得的未知的图形，的包含范围的图形
    /// </summary>
    public class 两个圆角矩形相连后所得的包含途径范围的图形信息
    {
        /// <summary>
        /// 此为单实例类使用
        /// </summary>
        public Point[] 十二边形顶点 { get; internal set; }

        /// <summary>
        /// 此为单实例类使用
        /// </summary>
        public Point[] 补齐十二边形顶点空隙的六个圆的圆心 { get; internal set; }

        /// <summary>
        /// 此为单实例类使用
        /// </summary>
        public double 圆角半径 { get; internal set; }

        /// <summary>
        /// The region is the twelve-sided polygon together with the six corner circles that fill
        /// its gaps; the polygon test runs first.
        /// </summary>
        public bool Contains(Point point)
        {
            bool result0 = ContainsInPolygon(point);
            if (result0)
            {
                return true;
            }

            bool result1 = ContainsInCircles(point);
            if (result1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Bounds cover the polygon vertices and the six corner circles, which can reach past the
        /// vertices. Requires at least one vertex.
        /// </summary>
        public Rect GetBounds()
        {
            Rect rect = new Rect(十二边形顶点[0], new Size());
            for (int i = 1; i < 十二边形顶点.Length; i++)
            {
                var point = 十二边形顶点[i];
                rect.Union(point);
            }

            foreach (var center in 补齐十二边形顶点空隙的六个圆的圆心)
            {
                rect.Union(new Rect(center.X - 圆角半径, center.Y - 圆角半径, 圆角半径 * 2, 圆角半径 * 2));
            }

            return rect;
        }

        private bool ContainsInCircles(Point point)
        {
            return Geometry2DHelper.ContainsInCircles(point, 补齐十二边形顶点空隙的六个圆的圆心, 圆角半径);
        }

        private bool ContainsInPolygon(Point point)
        {
            return Geometry2DHelper.ContainsInPolygon(point, 十二边形顶点);
        }
    }
}
