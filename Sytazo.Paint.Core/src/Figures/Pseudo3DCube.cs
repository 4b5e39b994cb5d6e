/*
 * Describes a cube in unit coordinates. V[1] is the width, V[2] the downward height and V[3] the
 * receding depth. Three solid faces outline the visible sides, and three dashed edges meet at the
 * hidden back corner.
 */
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Figures
{
    /// <summary>
    /// 伪三维正方体
    /// </summary>
    public class Pseudo3DCube : Pseudo3DFigureBase
    {
        public Pseudo3DCube()
        {
            V[1] = new Vector(1, 0);
            V[2] = new Vector(0, 1);
            V[3] = new Vector(0.4, -0.2);
        }

        private Point OrignalPoint
        {
            get
            {
                return new Point(0, -V[3].Y);
            }
        }

        protected override void DrawSolidGeometry(StreamGeometryContext context)
        {
            // Front face: the square from (0, 0.2) to (1, 1.2).
            context.From(OrignalPoint)
                .Line(V[2])
                .Line(V[1])
                .Line(-V[2])
                .Line(-V[1]);

            // Top face: a parallelogram reaching up to y = 0 through (0.4, 0) and (1.4, 0).
            context.From(OrignalPoint)
                .Line(V[3])
                .Line(V[1])
                .Line(-V[3])
                .Line(-V[1]);

            // Right face: starts at the front top-right corner (1, 0.2) and uses the height and
            // depth vectors.
            context.From(OrignalPoint + V[1])
                .Line(V[2])
                .Line(V[3])
                .Line(-V[2])
                .Line(-V[3]);
        }

        protected override void DrawDashedGeometry(StreamGeometryContext context)
        {
            // The hidden corner is (0.4, 1.0). The dashed edges go up to (0.4, 0), forward to (0,
            // 1.2) and right to (1.4, 1.0).
            var center = OrignalPoint + V[3] + V[2];
            context.From(center)
                .Line(-V[2]);

            context.From(center)
                .Line(-V[3]);

            context.From(center)
                .Line(V[1]);
        }
    }
}
