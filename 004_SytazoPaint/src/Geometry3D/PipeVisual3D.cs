/*
 * Shows a pipe built once by a PipeBuilder; GeometrySize is only stored, not passed to the
 * builder.
 */
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Geometry3D
{
    public class PipeVisual3D : GeometryVisual3D
    {
        public override Size3D GeometrySize { get; set; }

        public PipeVisual3D()
        {
            GeometryBuilder = new PipeBuilder(this);
        }
    }
}
