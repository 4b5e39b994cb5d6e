/*
 * Describes a cone whose radius and height drive a ConeBuilder: changing either property replaces
 * the builder, which makes the base class rebuild surfaces, lines and bounds.
 */
using System.Windows;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Geometry3D
{
    public class ConeVisual3D : GeometryVisual3D
    {
        #region Dependency Properties

        public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register(
            "Radius", typeof(double), typeof(ConeVisual3D), new PropertyMetadata(1.0, (o, args) => ((ConeVisual3D)o).UpdateGeometryBuilder()));

        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register(
            "Height", typeof(double), typeof(ConeVisual3D), new PropertyMetadata(2.0, (o, args) => ((ConeVisual3D)o).UpdateGeometryBuilder()));

        #endregion Dependency Properties

        #region Properties

        public double Radius
        {
            get { return (double)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }

        public double Height
        {
            get { return (double)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }

        /// <summary>
        /// Maps to a box of 2 × Radius by Height by 2 × Radius; the setter reads only X and Y, so
        /// setting (4, 3, 10) gives Radius 2 and Height 3, and reading back yields (4, 3, 4). Each
        /// of the two assignments replaces the builder on its own.
        /// </summary>
        public override Size3D GeometrySize
        {
            get { return new Size3D(Radius * 2, Height, Radius * 2); }
            set
            {
                Radius = value.X / 2;
                Height = value.Y;
            }
        }

        #endregion Properties

        public ConeVisual3D()
        {
            UpdateGeometryBuilder();
        }

        private void UpdateGeometryBuilder()
        {
            GeometryBuilder = new ConeBuilder(this, Radius, Height);
        }
    }
}
