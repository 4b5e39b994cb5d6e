/*
 * Supplies the five vertices of a regular pentagon for a size-based figure. The radius is chosen
 * so that radius·cos(π/10) equals half of size, and the first vertex points straight up from a
 * center placed one radius down. For size 100 this gives radius 52.57, center (50, 52.57) and
 * first vertex (50, 0).
 */
using System;
using System.Windows;
using Sytazo.Windows.Storage;

namespace Sytazo.Paint.Figures
{
    [SavableTypeExport("Pentagon")]
    public class PentagonFigure : DefinedPointsFigure
    {
        public PentagonFigure()
            : base(5)
        {
        }

        protected override Point[] GetDefinedPoints(double size)
        {
            var radius = size / 2 / Math.Cos(Math.PI / 10);
            var center = new Point(size / 2.0, radius);
            var direction = new Vector(0, -1);

            return PolygonHelper.GetPolygonPoints(5, radius, center, direction);
        }
    }
}
