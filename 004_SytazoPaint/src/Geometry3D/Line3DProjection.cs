using System.Windows;

namespace Sytazo.Paint.Geometry3D
{
    public struct Line3DProjection
    {
        public Point Start { get; set; }
        public Point End { get; set; }
        public bool IsVisible { get; set; }

        public Line3DProjection(Point start, Point end, bool isVisibile = true)
        {
            Start = start;
            End = end;
            IsVisible = isVisibile;
        }
    }
}
