/*
 * Holds an element's clip geometry before and after an erase.
 */
using System.Windows.Media;

namespace Sytazo.Paint.Operations
{
    internal class EraseOperationInfo
    {
        public Geometry OldGeometry { get; set; }

        public Geometry NewGeometry { get; set; }
    }
}
