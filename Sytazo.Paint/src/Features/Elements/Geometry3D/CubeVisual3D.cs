/*
 * Renders a box whose Size dependency property drives a CubeBuilder. Each change to Size,
 * including one made through GeometrySize, replaces the builder, and every surface gets the same
 * rectangular texture coordinates.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    public class CubeVisual3D : GeometryVisual3D
    {
        public Size3D Size
        {
            get => (Size3D)GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }

        public static readonly DependencyProperty SizeProperty =
            DependencyProperty.Register("Size",
                typeof(Size3D), typeof(CubeVisual3D), new PropertyMetadata(new Size3D(2, 2, 2),
                    (o, args) =>
                    {
                        ((CubeVisual3D)o).UpdateGeometryBuilder();
                    }));
                        

        public override Size3D GeometrySize
        {
            get => Size;
            set => Size = value;
        }

        /// <summary>
        /// Default values raise no changed callback, so the builder for the default 2 x 2 x 2 box
        /// is made here.
        /// </summary>
        public CubeVisual3D()
        {
            UpdateGeometryBuilder();
        }

        protected override GeometryVisual3D InnerDeepClone()
        {
            return new CubeVisual3D()
            {
                Size = Size
            };
        }

        /// <summary>
        /// The surface id and the isBack flag are both ignored.
        /// </summary>
        protected override PointCollection CalculateTextureCoordinates(int surfaceId, bool isBack)
        {
            return GetRectTextureCoordinates();
        }

        private void UpdateGeometryBuilder()
        {
            GeometryBuilder = new CubeBuilder(this, Size);
        }
    }
}
