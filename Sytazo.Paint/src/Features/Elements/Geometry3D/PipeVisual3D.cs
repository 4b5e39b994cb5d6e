/*
 * Wraps a PipeBuilder that is created once in the constructor. GeometrySize is a plain field, so
 * setting it rebuilds nothing, and a clone starts as a new default pipe.
 */
using System.Windows;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    public class PipeVisual3D : GeometryVisual3D
    {
        private Size3D geometrySize;
        public override Size3D GeometrySize
        {
            get => geometrySize;
            set => geometrySize = value;
        }

        public PipeVisual3D()
        {
            GeometryBuilder = new PipeBuilder(this);
        }

        protected override GeometryVisual3D InnerDeepClone()
        {
            return new PipeVisual3D();
        }
    }
}
