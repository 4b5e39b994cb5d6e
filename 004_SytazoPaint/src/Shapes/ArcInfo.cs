/*
 * Holds one circle segment's polyline points and a flag that chooses them over the default arc.
 */
using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Paint.Shapes
{
    internal class ArcInfo
    {
        public bool IsChanged;

        public List<Point> Points = new List<Point>();
    }
}
