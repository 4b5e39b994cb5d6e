using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Framework.GeometryMath
{
    // 几何图形计算：左乘矩阵
    static public class GeometryCalculatorExtensions
    {
        /// <summary>
        /// The angle is in degrees. Example: (2,1) about (1,1) by 90 gives (1,2); in WPF's y-down
        /// space that turns clockwise on screen.
        /// </summary>
        public static Point Rotate(this Point point, Point origin, double angle)
        {
            var oriPoint = point - origin;
            var v1 = oriPoint.GetRotateVector(angle);
            return v1 + origin;
        }

        /// <summary>
        /// 以传进来的 Vector 为对象旋转 angle 度数
        /// </summary>
        /// <param name="v">旋转目标点的向量</param>
        /// <param name="angle">旋转方向为逆时针</param>
        /// <returns>以原点的向量相对于 origin 点的向量</returns>
        public static Vector GetRotateVector(this Vector v, double angle)
        {
            #region 矩阵计算（测试通过）
            // Vector.Multiply ignores the matrix's translation, so only the rotation applies.
            var m = Matrix.Identity;
            m.Rotate(angle);
            // 左乘矩阵 - x,y均发生变化:返回的是 x,y 的坐标点
            return Vector.Multiply(v, m);
            #endregion
        }
    }
}
