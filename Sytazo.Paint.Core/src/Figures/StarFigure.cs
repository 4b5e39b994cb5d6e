/*
 * Computes the ten vertices of a five-pointed star that is size wide, for DefinedPointsFigure to
 * use. Even indexes hold the outer tips and odd indexes hold the inner corners. Each vector is
 * turned by -72 degrees after it is used.
 */
namespace Sytazo.Paint.Figures
{
    using System;
    using System.Windows;
    using Sytazo.Algorithm;
    using Sytazo.Windows.Storage;

    /// <summary>
    /// 平面图形：五角星
    /// </summary>
    [SavableTypeExport("Star", "StarFigure")]
    public class StarFigure : DefinedPointsFigure
    {
        /// <summary>
        /// 点数
        /// </summary>
        private const int PointCount = 10;

        /// <summary>
        /// 构造方法
        /// </summary>
        public StarFigure() : base(PointCount) { }

        /// <summary>
        /// 获取图形的点坐标
        /// </summary>
        /// <param name="size">尺寸</param>
        /// <returns>获取图形的点坐标</returns>
        protected override Point[] GetDefinedPoints(double size)
        {
            Point[] definedPoints = new Point[PointCount];
            // With r = size / (2·cos 18°) and the center at (size/2, r), the top tip lands at
            // (size/2, 0); for size 100, r ≈ 52.57. The inner vector has length r·cos 72° / cos
            // 36°, about 20.1 for size 100.
            double r = size / 2 / Math.Cos(Math.PI / 10);
            // 正五边形某中心点
            Point centerPoint = new Point(size / 2, r);
            // 正五边形上指向第一个点的向量
            Vector vector1 = new Vector(0, -r);
            // 正上形上指向第一个点的向量
            Vector vector2 = new Vector(r * Math.Cos(2 * Math.PI / 5) * Math.Tan(Math.PI / 5), -r * Math.Cos(2 * Math.PI / 5));
            for (int i = 0; i < PointCount; i++)
            {
                // 利用正五角星感性认识顺时针转五角星的内外点
                if (i % 2 == 0)
                {
                    definedPoints[i] = centerPoint + vector1;
                    vector1 = vector1.Rotate(-72);
                }
                else
                {
                    definedPoints[i] = centerPoint + vector2;
                    vector2 = vector2.Rotate(-72);
                }
            }
            return definedPoints;
        }
    }
}
