/*
 * Reflects a point through another point or across a segment's line, and finds the points on a
 * Line at a given distance from a point by delegating to the line-circle intersection.
 */
using System.Windows;
using Sytazo.Mathematics;

namespace Sytazo.Mathematics
{
    /// <summary>
    /// 点相关的计算类。
    /// </summary>
    [System.Obsolete("相关类型无法实现跨平台，因此请使用 Sytazo.Windows 中的同名类型。")]
    public static class PointsCompute
    {
        /// <summary>
        /// 求某一点关于一个点对称的点坐标
        /// </summary>
        /// <param name="basePoint">基准点，也就是对称轴</param>
        /// <param name="freePoint">自由点，关于点 basepoint 对称的点</param>
        public static Point SymmetricPointAboutPoint(Point basePoint, Point freePoint)
        {
            // Reflection through basePoint is 2 * base - free. Example: base (1, 1) and free (3,
            // 0) give (-1, 2).
            return new Point(2 * basePoint.X - freePoint.X, 2 * basePoint.Y - freePoint.Y);
        }

        /// <summary>
        /// 求某一点关于一条直线对称的点坐标
        /// </summary>
        public static Point SymmetricPointAboutLine(Point freePoint, LineSegment line)
        {
            double[] para = line.LineExpression();
            double paraA = para[0];
            double paraB = para[1];
            double paraC = para[2];
            // Reflection across a x + b y + c = 0 uses LineExpression's raw coefficients. Example:
            // the segment (0, 0) to (2, 2) (a = 2, b = -2, c = 0) reflects (1, 0) to (0, 1). A
            // zero-length segment yields all-zero coefficients, so both coordinates become 0 / 0,
            // which is NaN.
            double finalX = ((paraB * paraB - paraA * paraA) * freePoint.X - 2 * paraA * paraB * freePoint.Y - 2 * paraA * paraC) / (paraA * paraA + paraB * paraB);
            double finalY = ((paraA * paraA - paraB * paraB) * freePoint.Y - 2 * paraA * paraB * freePoint.X - 2 * paraB * paraC) / (paraA * paraA + paraB * paraB);
            return new Point(finalX, finalY);
        }

        /// <summary>
        /// 求有特定距离的点
        /// </summary>
        public static Point[] DistancePoint(Line line, Point freePoint, double distance)
        {
            return IntersectionCompute.LineAndCircle(line, freePoint, distance);
        }
    }
}
