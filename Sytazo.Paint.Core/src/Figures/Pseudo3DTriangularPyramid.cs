/*
 * Describes a triangular pyramid in unit coordinates. V[1] is the front base edge, V[2] runs to
 * the hidden back base vertex, and V[3] runs from the front-left vertex to the apex. Solid lines
 * draw the front triangle, and dashed lines join the hidden vertex to the other three.
 */
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Figures
{
    /// <summary>
    /// 伪三维三角体
    /// </summary>
    /// <remarks>它的左上角作为绘制起点, 底部的几何轮廓必须大概与其他伪三维几何体一致才比较美观</remarks>
    public class Pseudo3DTriangularPyramid : Pseudo3DFigureBase
    {
        public Pseudo3DTriangularPyramid()
        {
            V[1] = new Vector(1, 0);
            V[2] = new Vector(0.5, -0.2);
            V[3] = new Vector(0.5, -1);
        }

        protected override void DrawSolidGeometry(StreamGeometryContext context)
        {
            // Trace: from (0, 1) right to (1, 1), up to the apex (0.5, 0), then back down to (0,
            // 1).
            context.From(new Point(0, -V[3].Y))
                .Line(V[1])
                .Line(V[3] - V[1])
                .Line(-V[3]);
        }

        protected override void DrawDashedGeometry(StreamGeometryContext context)
        {
            // The hidden vertex is (0.5, 0.8). Subtracting V[2] from each target vector aims the
            // dashed lines at (0, 1), (1, 1) and the apex (0.5, 0).
            var center = new Point(0, -V[3].Y) + V[2];
            context.From(center)
                .Line(-V[2]);

            context.From(center)
                .Line(V[1] - V[2]);

            context.From(center)
                .Line(V[3] - V[2]);
        }
    }
}
