/*
 * Describes a dihedral angle as two parallelograms that share a vertical edge. The first face
 * opens up-left along V[1], the second up-right along V[2], and V[3] is the shared edge. There is
 * no dashed part.
 */
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Figures
{
    /// <summary>
    /// 伪三维二面角
    /// </summary>
    public class Pseudo3DDihedron : Pseudo3DFigureBase
    {
        public Pseudo3DDihedron()
        {
            V[1] = new Vector(-0.5, -0.25);
            V[2] = new Vector(0.5, -0.25);
            V[3] = new Vector(0, 1);
        }

        protected override void DrawSolidGeometry(StreamGeometryContext context)
        {
            // Subtracting V[1] from the origin gives (0.5, 0.25), so the first face's far corner
            // lands at (0, 0). The shared edge runs down to (0.5, 1.25).
            var originalPoint = new Point() - V[1];
            context.From(originalPoint)
                .Line(V[1])
                .Line(V[3])
                .Line(-V[1])
                .Line(-V[3]);

            context.From(originalPoint)
                .Line(V[2])
                .Line(V[3])
                .Line(-V[2])
                .Line(-V[3]);
        }
    }
}
