/*
 * Builds a closed polygon geometry point by point for hit testing: the first Add starts the figure
 * at that point, and every Add, the first included, appends to one polyline segment.
 * InvisibleSelectionBox holds a set of elements as a selection box.
 */
using System.Linq;
using System.Windows;
using Sytazo.Diagnostics.Annotations;
using System.Windows.Media;
using Sytazo.Paint.SelectionBoxs;

namespace Sytazo.Paint
{
    //用于构建命中测试几何图形的工具
    public class HitTestGeometryBuilder
    {
        private PathGeometry _pathGeometry;

        private PolyLineSegment _polyLineSegment;

        public Geometry Geometry => _pathGeometry;

        public void Add(Point point)
        {
            if (_pathGeometry == null)
            {
                _polyLineSegment = new PolyLineSegment();
                _pathGeometry = new PathGeometry(new PathFigureCollection
                {
                    new PathFigure(point, new [] { _polyLineSegment }, true)
                });
            }

            _polyLineSegment.Points.Add(point);
        }

        public void Reset()
        {
            // Only the geometry is dropped; the next Add replaces the segment as well.
            _pathGeometry = null;
        }
    }

    public class InvisibleSelectionBox: SingleSelectionBoxBase
    {
        public InvisibleSelectionBox(System.Collections.Generic.IEnumerable<Element> elements)
        {
            // An IList is kept as is; any other sequence is copied once into an array.
            SelectedElements = elements as System.Collections.Generic.IList<Element> ?? elements.ToArray();
        }
    }
}
