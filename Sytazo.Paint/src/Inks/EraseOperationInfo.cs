/*
 * Holds one element together with two clip geometries, old and new, which ErasedElementOperation
 * assigns to that element's ClipGeometry on undo and on redo.
 */
using System.Windows.Media;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks
{
    internal class EraseOperationInfo
    {
        private readonly Element _element;
        private Geometry _oldGeometry;
        private Geometry _newGeometry;

        public EraseOperationInfo(Element element)
        {
            _element = element;
        }

        public Element Element => _element;

        public Geometry OldGeometry
        {
            get { return _oldGeometry; }
            set { _oldGeometry = value; }
        }

        public Geometry NewGeometry
        {
            get { return _newGeometry; }
            set { _newGeometry = value; }
        }
    }
}
