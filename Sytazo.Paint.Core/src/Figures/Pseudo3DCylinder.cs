/*
 * Describes a cylinder in unit coordinates. V[1] is half the ellipse width, V[2].Y is each
 * ellipse's vertical radius, and V[3].Y is the distance between the two ellipses. Solid lines draw
 * the outline and the whole top ellipse, and a dashed line draws the hidden back half of the lower
 * ellipse.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Figures
{
    /// <summary>
    /// 圆柱
    /// </summary>
    public class Pseudo3DCylinder : Pseudo3DFigureBase
    {
        public Pseudo3DCylinder()
        {
            V[1] = new Vector(1, 0);
            V[2] = new Vector(1, -0.2);
            V[3] = new Vector(1, -1);
        }

        private double BottomWidth
        {
            get
            {
                return Math.Abs(V[1].X) * 2;
            }
        }

        private double BottomHeight
        {
            get
            {
                return Math.Abs(V[2].Y);
            }
        }

        private double TotalHeight
        {
            get
            {
                return Math.Abs(V[3].Y);
            }
        }

        protected override void DrawSolidGeometry(StreamGeometryContext context)
        {
            var originalPoint = new Point(0, -V[2].Y);
            // Outline trace: start at (0, 0.2), arc clockwise above the line to (2, 0.2), go down
            // 1 to (2, 1.2), arc clockwise below the line back to (0, 1.2), then return to (0,
            // 0.2).
            context.From(originalPoint)
                // 画底面
                .Arc(V[1] * 2, new Size(BottomWidth / 2, BottomHeight))
                // 画两侧
                .Line(new Vector(0, TotalHeight))
                .Arc(V[1] * -2, new Size(BottomWidth / 2, BottomHeight))
                .Line(originalPoint);

            // Two clockwise half arcs, one over and one under, close the full ellipse centered at
            // (1, 0.2).
            context.From(originalPoint)
                // 画顶面
                .Arc(V[1] * 2, new Size(BottomWidth / 2, BottomHeight))
                .Arc(originalPoint, new Size(BottomWidth / 2, BottomHeight));
        }

        protected override void DrawDashedGeometry(StreamGeometryContext context)
        {
            // Starts at (0, 1.2) and arcs clockwise to (2, 1.2) above the line, giving the half of
            // the lower ellipse that the solid outline leaves out.
            context.From(new Point(0, -V[2].Y - V[3].Y))
                .Arc(V[1] * 2, new Size(BottomWidth / 2, BottomHeight));
        }
    }
}
