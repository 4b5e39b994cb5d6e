/*
 * Describes a cone in unit coordinates. V[1] is half the base width, V[2].Y is the base ellipse's
 * vertical radius, and V[3] runs from the base's left end to the apex. Solid lines draw both sides
 * and the front half of the base ellipse, and a dashed line draws its back half.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Figures
{
    /// <summary>
    /// 圆锥
    /// </summary>
    public class Pseudo3DCone : Pseudo3DFigureBase
    {
        public Pseudo3DCone()
        {
            V[1] = new Vector(1, 0);
            V[2] = new Vector(1, -0.2);
            V[3] = new Vector(1, -1.25);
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

        protected override void DrawSolidGeometry(StreamGeometryContext context)
        {
            // The start (0, 1.25) puts the apex at (1, 0). The sides then run to (2, 1.25), and a
            // clockwise arc with radii (1, 0.2) returns to (0, 1.25) below the base line.
            var originalPoint = new Point(0, -V[3].Y);
            context.From(originalPoint)
                // 画背面
                .Line(V[3])
                // 画底面
                .Line(originalPoint + V[1] * 2)
                .Arc(originalPoint, new Size(BottomWidth / 2, BottomHeight));
        }

        /// <summary>
        /// Uses the same endpoints as the solid arc, but runs clockwise from left to right, so the
        /// arc passes above the base line.
        /// </summary>
        protected override void DrawDashedGeometry(StreamGeometryContext context)
        {
            context.From(new Point(0, -V[3].Y))
                .Arc(V[1] * 2, new Size(BottomWidth / 2, BottomHeight));
        }
    }
}
