/*
 * A generic contract over any Geometry subtype T that returns an adjusted T from an input
 * geometry, a location point and a base size. The parameter is named rectangleGeometry, but it
 * accepts any T.
 */
using EllipseGeometry = System.Windows.Media.EllipseGeometry;
using Geometry = System.Windows.Media.Geometry;
using LineGeometry = System.Windows.Media.LineGeometry;
using PathGeometry = System.Windows.Media.PathGeometry;
using Rect = System.Windows.Rect;
using RectangleGeometry = System.Windows.Media.RectangleGeometry;
using Size = System.Windows.Size;

namespace Sytazo.Paint.Images
{

    internal interface IGeometryAdjuster<T> where T : Geometry
    {
        T Adjust(T rectangleGeometry, System.Windows.Point location, Size baseSize);
    }
}
