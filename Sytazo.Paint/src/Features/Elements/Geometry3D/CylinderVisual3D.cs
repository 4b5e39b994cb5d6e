/*
 * Renders a cylinder from its Radius and Height dependency properties, and each change replaces
 * GeometryBuilder with a new CylinderBuilder. GetSurfaces takes the builder's surfaces and, while
 * IsExpanding, replaces the child at index 2 with side slices tagged as surface id 2.
 * CalculateTextureCoordinates maps ids 0 and 1 to discs built from the builder's TopPoints, and id
 * 2 to the side. For the side it uses per-point strip coordinates when collapsed and plain
 * rectangle coordinates when expanded.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Sytazo.Linq;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    public class CylinderVisual3D : GeometryVisual3D
    {
        public double Radius
        {
            get => (double)GetValue(RadiusProperty);
            set => SetValue(RadiusProperty, value);
        }

        public static readonly DependencyProperty RadiusProperty =
            DependencyProperty.Register("Radius", typeof(double), typeof(CylinderVisual3D),
                new PropertyMetadata(1.0, (o, args) =>
                {
                    ((CylinderVisual3D)o).UpdateGeometryBuilder();
                }));

        public double Height
        {
            get => (double)GetValue(HeightProperty);
            set => SetValue(HeightProperty, value);
        }

        public static readonly DependencyProperty HeightProperty =
            DependencyProperty.Register("Height", typeof(double), typeof(CylinderVisual3D),
                new PropertyMetadata(2.0, (o, args) =>
                {
                    ((CylinderVisual3D)o).UpdateGeometryBuilder();
                }));

        /// <summary>
        /// X and Z both report the diameter. The setter uses X for the radius and Y for the height,
        /// so Size3D(6, 2, 1) yields Radius 3 and Height 2.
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
        /// Default values raise no changed callback, so the builder for the default cylinder is
        /// created here.
        /// </summary>
        public CylinderVisual3D()
        {
            UpdateGeometryBuilder();
        }

        protected override Model3DGroup GetSurfaces()
        {
            Model3DGroup modelGroup = GeometryBuilder.ToSurfaces();

            if (IsExpanding)
            {
                // At least three children are required because index 2 is removed; a null group or
                // a shorter one throws.
                if (modelGroup == null || modelGroup.Children.Count < 3)
                {
                    throw new Exception("圆柱体模型不符合预期。");
                }

                modelGroup.Children.RemoveAt(2);

                Model3DGroup side = GeometryBuilder.ToSideSlices();
                SetSurfaceId(side, 2);

                // Add appends, so with exactly three children the slices return to index 2. Any
                // children past index 2 shift down ahead of them.
                modelGroup.Children.Add(side);
            }

            return modelGroup;
        }

        protected override GeometryVisual3D InnerDeepClone()
        {
            return new CylinderVisual3D()
            {
                Radius = Radius,
                Height = Height
            };
        }

        protected override PointCollection CalculateTextureCoordinates(int surfaceId, bool isBack)
        {
            if (!(GeometryBuilder is CylinderBuilder builder))
            {
                return base.CalculateTextureCoordinates(surfaceId, isBack);
            }

            // Both caps are mapped from TopPoints together with Radius.
            IList<Point3D> topPoints = builder.TopPoints;
            switch (surfaceId)
            {
                case 0:
                    return GetCircleTextureCoordinates(topPoints, Radius);
                case 1:
                    return GetCircleTextureCoordinates(topPoints, Radius);
                case 2:
                    // When collapsed, the side is a single strip and needs per-point coordinates.
                    // When expanded, it is the set of slices added in GetSurfaces, which take
                    // rectangle coordinates.
                    if (!IsExpanding)
                    {
                        return GetSideTextureCoordinates();
                    }

                    return GetRectTextureCoordinates();
                default:
                    return base.CalculateTextureCoordinates(surfaceId, isBack);
            }
        }

        /// <summary>
        /// Emits two coordinates per top point at u = i / (count - 1), one at v = 0 and one at v =
        /// 1. The first point, and any point at or past Smoothness - 1, put v = 0 first; points in
        /// between put v = 1 first. With 5 points and Smoothness 5 the step is 0.25, giving (0,0)
        /// (0,1) (0.25,1) (0.25,0) … (0.75,1) (0.75,0) (1,0) (1,1). The result is empty if the
        /// builder is not a CylinderBuilder.
        /// </summary>
        private PointCollection GetSideTextureCoordinates()
        {
            var points = new PointCollection();

            if (GeometryBuilder is CylinderBuilder builder)
            {
                var pointCollection = builder.TopPoints;
                double texStep = 1.0 / (pointCollection.Count - 1);
                pointCollection.ForEach((e, i) =>
                {
                    if (i == 0)
                    {
                        points.Add(new Point(i * texStep, 0));
                        points.Add(new Point(i * texStep, 1));
                    }else if (i < Smoothness - 1)
                    {
                        points.Add(new Point(i * texStep, 1));
                        points.Add(new Point(i * texStep, 0));
                    }
                    else
                    {
                        points.Add(new Point(i * texStep, 0));
                        points.Add(new Point(i * texStep, 1));
                    }
                });
            }

            return points;
        }

        private void UpdateGeometryBuilder()
        {
            GeometryBuilder = new CylinderBuilder(this, Radius, Height);
        }
    }
}
