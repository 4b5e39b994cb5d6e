using System.Windows;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    /// <summary>
    /// An edge of a solid: its ends in the solid's space and on the screen, the group of edges it
    /// is drawn with, and whether it is in sight.
    /// </summary>
    public struct Line3DProjection
    {
        public Point3D Start3D { get; set; }
        public Point3D End3D { get; set; }
        public Point Start { get; set; }
        public Point End { get; set; }
        public int GroupFlag { get; set; }
        public bool IsVisible { get; set; }

        public Line3DProjection(Point3D start3D, Point3D end3D, Point start, Point end, int groupFlag, bool isVisibile = true)
        {
            Start3D = start3D;
            End3D = end3D;
            Start = start;
            End = end;
            GroupFlag = groupFlag;
            IsVisible = isVisibile;
        }
    }
}
