using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;

namespace Sytazo.Internal.Ink
{
    /// <summary>
    /// 笔尖形状：椭圆或矩形，带宽高、旋转角度与附加的笔尖变换
    /// </summary>
    public abstract class StylusShape
    {
        protected StylusShape(StylusTip tip, double width, double height, double rotation)
        {
            Tip = tip;
            Width = width;
            Height = height;
            Rotation = rotation;
        }

        public StylusTip Tip { get; }

        public double Width { get; }

        public double Height { get; }

        /// <summary>
        /// 旋转角度，单位是度
        /// </summary>
        public double Rotation { get; }

        /// <summary>
        /// 附加在笔尖上的变换，平移部分不参与
        /// </summary>
        public Matrix Transform { get; set; } = Matrix.Identity;

        /// <summary>
        /// 把单位形状（半径为 1 的圆或 [-1,1] 的正方形）变换为压感为 1 时的笔尖形状的矩阵
        /// </summary>
        internal Matrix GetUnitShapeMatrix()
        {
            // A zero width or height would make the matrix singular, so both are kept positive.
            var matrix = Matrix.Identity;
            matrix.Scale(Math.Max(Width, 0.0001) / 2, Math.Max(Height, 0.0001) / 2);
            matrix.Rotate(Rotation);
            var transform = Transform;
            matrix.Append(new Matrix(transform.M11, transform.M12, transform.M21, transform.M22, 0, 0));
            return matrix.HasInverse ? matrix : new Matrix(Math.Max(Width, 0.0001) / 2, 0, 0, Math.Max(Height, 0.0001) / 2, 0, 0);
        }
    }
}
