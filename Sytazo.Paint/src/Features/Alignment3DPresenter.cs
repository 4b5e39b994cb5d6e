/*
 * Fills and outlines the vertices of an Alignment3DData as one path on the board. It uses a static
 * pen and brush that every instance shares, and it maps each vertex through BoardPoint first.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Mathematics;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
    internal class Alignment3DPresenter : AlignmentPresenter<Alignment3DData>
    {

        public static Pen Pen { get; set; } = new Pen(Brushes.DodgerBlue, SnapDrawingExtensions.GetRoundDpiScaledThickness(2d));

        public static Brush Brush { get; set; } = new SolidColorBrush(Colors.DodgerBlue)
        {
            Opacity = 0.2
        };

        protected override void OnRender(DrawingContext dc, Alignment3DData data)
        {
            // With no vertices nothing is drawn, and this guard is what keeps First() below from
            // throwing.
            if (data.Vertexes.Any())
            {
                var realPoints = data.Vertexes.Select(x => BoardPoint(x.X, x.Y)).ToArray();
                // Two points make an open path, so the result is a single segment. Three or more
                // points close the path, so the brush fills the polygon.
                var isClosed = realPoints.Length > 2;
                dc.DrawGeometry(Brush, Pen, new PathGeometry(new[]
                {
                    new PathFigure(realPoints.First(), new[]{ new PolyLineSegment(realPoints.Skip(1),true) }, isClosed )
                }));
            }
        }
    }
}
