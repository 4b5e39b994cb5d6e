/*
 * Outlines a pseudo-3D four-sided pyramid from the apex (V[3].X, 0) and the shape vectors V[1] to
 * V[3]. The solid path draws two triangular faces, and the dashed path draws three edges meeting
 * at one base corner.
 */
namespace Sytazo.Paint.Figures
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Shapes;

    /// <summary>
    /// 拟3D图形：四棱锥
    /// </summary>
    public class Pseudo3DRectangularPyramid : Pseudo3DFigureBase
    {
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public Pseudo3DRectangularPyramid()
        {
            V[1] = new Vector(1, 0.3);
            V[2] = new Vector(2, -0.7);
            V[3] = new Vector(1.5, -1.5);
        }

        /// <summary>
        /// 绘制实线路径
        /// </summary>
        protected override void DrawSolidGeometry(StreamGeometryContext context)
        {
            // 顶点
            var temp1 = new Point(V[3].X, 0);
            context.From(temp1).Line(-V[3]).Line(V[1]).Line(temp1);

            context.From(temp1).Line(V[1] - V[3]).Line(V[2]).Line(temp1);
        }

        /// <summary>
        /// 绘制虚线路径
        /// </summary>
        protected override void DrawDashedGeometry(StreamGeometryContext context)
        {
            // 底面的中心点
            var temp1 = new Point(0, -V[3].Y) + V[2];

            // Read as offsets from the current point, the defaults put the apex at (1.5, 0) and
            // the solid base corners at (0, 1.5), (1, 1.8) and (3, 1.1). temp1 comes to (2, 0.8),
            // and the three dashed edges run from it.
            context.From(temp1).Line(-V[2]);

            context.From(temp1).Line(V[1]);

            context.From(temp1).Line(new Point(V[3].X, 0));
        }
    }
}
