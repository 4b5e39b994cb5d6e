/*
 * Renders a prism from its SideCount, Radius and Height dependency properties. A change to any of
 * them, made directly or through GeometrySize, replaces GeometryBuilder with a new PrismBuilder
 * built from all three current values. Every surface, front or back, gets rectangular texture
 * coordinates.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    public class PrismVisual3D : GeometryVisual3D
    {
        /// <summary>
        /// Default values raise no changed callback, so the default builder (three sides, radius 1,
        /// height 2) is made here.
        /// </summary>
        public PrismVisual3D()
        {
            UpdateGeometryBuilder();
        }

        public static readonly DependencyProperty SideCountProperty =
            DependencyProperty.Register("SideCount", typeof(int), typeof(PrismVisual3D),
                new PropertyMetadata(3, (o, args) =>
                {
                    ((PrismVisual3D)o).UpdateGeometryBuilder();
                }));

        public int SideCount
        {
            get => (int)GetValue(SideCountProperty);
            set => SetValue(SideCountProperty, value);
        }

        public static readonly DependencyProperty RadiusProperty =
            DependencyProperty.Register("Radius", typeof(double), typeof(PrismVisual3D),
                new PropertyMetadata(1.0, (o, args) =>
                {
                    ((PrismVisual3D)o).UpdateGeometryBuilder();
                }));

        public double Radius
        {
            get => (double)GetValue(RadiusProperty);
            set => SetValue(RadiusProperty, value);
        }

        public static readonly DependencyProperty HeightProperty =
            DependencyProperty.Register("Height", typeof(double), typeof(PrismVisual3D),
                new PropertyMetadata(2.0, (o, args) =>
                {
                    ((PrismVisual3D)o).UpdateGeometryBuilder();
                }));

        public double Height
        {
            get => (double)GetValue(HeightProperty);
            set => SetValue(HeightProperty, value);
        }

        /// <summary>
        /// Reports the bounding box with the diameter on X and Z. Setting it reads only X and Y:
        /// Size3D(2, 5, 9) gives Radius 1 and Height 5, and each value that actually changes builds
        /// a fresh PrismBuilder.
        /// </summary>
        public override Size3D GeometrySize
        {
            get
            {
                return new Size3D(Radius * 2, Height, Radius * 2);
            }

            set
            {
                Radius = value.X / 2;
                Height = value.Y;
            }
        }

        /// <summary>
        /// The copy sets all three values, and each one that differs from its default triggers its
        /// own rebuild. The last rebuild therefore holds the complete set.
        /// </summary>
        protected override GeometryVisual3D InnerDeepClone()
        {
            return new PrismVisual3D()
            {
                Radius = Radius,
                Height = Height,
                SideCount = SideCount
            };
        }

        private void UpdateGeometryBuilder()
        {
            GeometryBuilder = new PrismBuilder(this, SideCount, Radius, Height);
        }

        /// <summary>
        /// The surface id and the isBack flag are ignored, so the side faces and the end caps share
        /// the same rectangle mapping.
        /// </summary>
        protected override PointCollection CalculateTextureCoordinates(int surfaceId, bool isBack)
        {
            return GetRectTextureCoordinates();
        }
    }
}
