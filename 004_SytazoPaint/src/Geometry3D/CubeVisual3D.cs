/*
 * Describes a box whose Size drives a CubeBuilder; GeometrySize is the same value, and every
 * change of Size replaces the builder so the base class rebuilds the geometry.
 */
using System.Windows;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Geometry3D
{
    public class CubeVisual3D : GeometryVisual3D
    {
        #region Dependency Properties

        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register(
            "Size", typeof (Size3D), typeof (CubeVisual3D),
            new PropertyMetadata(new Size3D(2, 2, 2), (o, args) => ((CubeVisual3D) o).UpdateGeometryBuilder()));

        #endregion Dependency Properties

        #region Properties

        public Size3D Size
        {
            get { return (Size3D) GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        public override Size3D GeometrySize
        {
            get { return Size; }
            set { Size = value; }
        }

        #endregion Properties

        /// <summary>
        /// Property-changed callbacks do not run for default values, so the first builder for the
        /// default 2 × 2 × 2 size is made here.
        /// </summary>
        public CubeVisual3D()
        {
            UpdateGeometryBuilder();
        }

        private void UpdateGeometryBuilder()
        {
            GeometryBuilder = new CubeBuilder(this, Size);
        }
    }
}
