/*
 * Supplies the six vertices of a regular hexagon for a size-based figure. The radius is half of
 * size, the first vertex points along (-1, 0), and the center sits radius·sin(60°) down. For size
 * 100 this gives radius 50, center (50, 43.3) and first vertex (0, 43.3).
 */
using System;
using System.Windows;
using Sytazo.Windows.Storage;

namespace Sytazo.Paint.Figures
{
    [SavableTypeExport("Hexagon", "HexagonFigure")]
    public class HexagonFigure : DefinedPointsFigure
    {
        public HexagonFigure()
            : base(6)
        {
        }

        protected override Point[] GetDefinedPoints(double size)
        {
            var radius = size / 2;
            var center = new Point(size / 2.0, radius * Math.Sin(Math.PI / 3));
            var direction = new Vector(-1, 0);

            return PolygonHelper.GetPolygonPoints(6, radius, center, direction);
        }
    }
}
