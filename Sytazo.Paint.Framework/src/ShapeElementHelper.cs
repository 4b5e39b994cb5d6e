using System;
using System.Windows;
using System.ComponentModel;
using Sytazo.Paint.Framework.GeometryMath;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Kept as thin forwarders for existing callers. Every member delegates unchanged to
    /// GeometryCalculatorExtensions, so any behaviour change belongs there.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("请使用 GeometryCalculatorExtensions 类代替")]
    public static class ShapeElementHelper
    {
        #region public static Point Rotate( this Point point, Point origin, double angle )

        /// <summary>
        /// 使给定的二维点围绕指定点旋转指定度数。
        /// </summary>
        /// <param name="point">要旋转的二维点。</param>
        /// <param name="origin">中心轴。</param>
        /// <param name="angle">旋转的度数（角度制）。</param>
        /// <returns>
        /// 一个新的 <see cref="Point" />，表示此 <see cref="Point" /> 围绕
        /// 指定中心轴旋转 <paramref name="angle" /> 度后的位置。
        /// </returns>
        /// <remarks>
        /// 此算法使用二维矩阵进行计算。此方法使用以顺时针为正值进行的旋转。
        /// 要获取逆时针方向旋转的坐标，可以将 <paramref name="angle" /> 参数指定为
        /// 负值， 或者对结果 <see cref="Point" /> 取逆。
        /// </remarks>
        /// <seealso cref="GetRotateVector" />
        [Obsolete("请使用 GeometryCalculatorExtensions.Rotate 代替")]
        public static Point Rotate(this Point point, Point origin, double angle)
        {
            // Angle is in degrees, clockwise positive, so -angle gives the counter-clockwise
            // result. For example, Rotate(p, o, 90) followed by Rotate(result, o, -90) gives back
            // p, apart from rounding.
            return GeometryCalculatorExtensions.Rotate(point, origin, angle);
        }

        #endregion

        #region public static Vector GetRotateVector( this Vector v, double angle )

        /// <summary>
        /// 获取此向量围绕坐标系轴心旋转指定度数后的位置。
        /// </summary>
        /// <param name="v">要旋转的向量。</param>
        /// <param name="angle">旋转的度数（角度制）。</param>
        /// <returns>
        /// 此向量围绕坐标系轴心旋转 <paramref name="angle" /> 度后的位置。
        /// </returns>
        /// <remarks>
        /// 此算法使用二维矩阵进行计算。此方法使用以顺时针为正值进行的旋转。
        /// 要获取逆时针方向旋转的坐标，可以将 <paramref name="angle" /> 参数指定为
        /// 负值， 或者对结果 <see cref="Vector" /> 取逆。
        /// </remarks>
        /// <seealso cref="Rotate" />
        [Obsolete("请使用 GeometryCalculatorExtensions.GetRotateVector 代替")]
        public static Vector GetRotateVector(this Vector v, double angle)
        {
            // Rotation is about the origin (0,0), not any other point. For a Point about a
            // different centre, use Rotate.
            return GeometryCalculatorExtensions.GetRotateVector(v, angle);
        }

        #endregion

        /// <summary>
        /// The rotation origin of the element (<see cref="Element.LogicalOriginPoint"/>) in the
        /// element's own coordinates.
        /// </summary>
        public static Point GetOriginPoint(this Element element)
        {
            var bounds = element.Bounds;
            return new Point(element.LogicalOriginPoint.X * bounds.Width, element.LogicalOriginPoint.Y * bounds.Height);
        }
    }
}
