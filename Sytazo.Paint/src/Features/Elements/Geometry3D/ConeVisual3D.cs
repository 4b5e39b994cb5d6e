/*
 * Renders a cone from its Radius and Height dependency properties, and each change to either one
 * replaces GeometryBuilder with a new ConeBuilder. GetSurfaces takes the builder's surfaces and,
 * while IsExpanding, swaps the first child for side slices tagged as surface id 0.
 * CalculateTextureCoordinates maps id 0 to the side and id 1 to the bottom disc, reading the
 * builder's BottomPoints. Both of those depend on GeometryBuilder still being a ConeBuilder.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Sytazo.Linq;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    public class ConeVisual3D : GeometryVisual3D
    {
        public double Radius
        {
            get => (double)GetValue(RadiusProperty);
            set => SetValue(RadiusProperty, value);
        }

        /// <summary>
        /// Defaults to 1.0. The callback rebuilds the builder after each change, so GeometryBuilder
        /// always reflects the current Radius and Height.
        /// </summary>
        public static readonly DependencyProperty RadiusProperty =
            DependencyProperty.Register("Radius", typeof(double), typeof(ConeVisual3D),
                new PropertyMetadata(1.0, (o, args) =>
                {
                    ((ConeVisual3D)o).UpdateGeometryBuilder();
                }));

        public double Height
        {
            get => (double)GetValue(HeightProperty);
            set => SetValue(HeightProperty, value);
        }

        public static readonly DependencyProperty HeightProperty =
            DependencyProperty.Register("Height", typeof(double), typeof(ConeVisual3D),
                new PropertyMetadata(2.0, (o, args) =>
                {
                    ((ConeVisual3D)o).UpdateGeometryBuilder();
                }));

        /// <summary>
        /// Reports the bounding box, with the diameter on both X and Z. The setter reads only X and
        /// Y: Size3D(4, 3, 5) gives Radius 2 and Height 3, and Z is ignored. Each of the two
        /// assignments that changes a value rebuilds the builder.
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
        /// WPF raises no changed callback for default values, so the builder for the default cone
        /// (radius 1, height 2) has to be made here.
        /// </summary>
        public ConeVisual3D()
        {
            UpdateGeometryBuilder();
        }

        protected override Model3DGroup GetSurfaces()
        {
            Model3DGroup modelGroup = GeometryBuilder.ToSurfaces();

            // When expanded, the side is replaced by slices from ToSideSlices. Inserting at index
            // 0 after the removal puts the other children back at their original positions.
            if (IsExpanding)
            {
                // Index 0 must exist before it can be removed, so a null or empty group throws
                // here rather than failing with an index error.
                if (modelGroup == null || modelGroup.Children.Count < 1)
                {
                    throw new Exception("圆锥体模型不符合预期。");
                }

                modelGroup.Children.RemoveAt(0);

                Model3DGroup side = GeometryBuilder.ToSideSlices();
                // Tagging the slices with id 0 routes them to the side case of
                // CalculateTextureCoordinates.
                SetSurfaceId(side, 0);

                modelGroup.Children.Insert(0, side);
            }

            return modelGroup;
        }

        protected override GeometryVisual3D InnerDeepClone()
        {
            return new ConeVisual3D()
            {
                Radius = Radius,
                Height = Height
            };
        }

        protected override PointCollection CalculateTextureCoordinates(int surfaceId, bool isBack)
        {
            // BottomPoints exists only on ConeBuilder, so any other builder falls back to the base
            // coordinates.
            if (!(GeometryBuilder is ConeBuilder builder))
            {
                return base.CalculateTextureCoordinates(surfaceId, isBack);
            }

            switch (surfaceId)
            {
                case 0:
                    // The back face and the collapsed side both use the fan of coordinates spread
                    // from the apex. Only the expanded front gets the three-point triangle.
                    if (isBack)
                    {
                        return GetSideCollapseTextureCoordinates(0, false);
                    }

                    if (!IsExpanding)
                    {
                        return GetSideCollapseTextureCoordinates(0, false);
                    }

                    return GetSideTextureCoordinates();
                case 1:
                    return GetCircleTextureCoordinates(builder.BottomPoints, Radius);
                default:
                    return base.CalculateTextureCoordinates(surfaceId, isBack);
            }
        }

        private PointCollection GetSideTextureCoordinates()
        {
            return new PointCollection
            {
                new Point(0.5, 0),
                new Point(0, 1),
                new Point(1, 1)
            };
        }

        /// <summary>
        /// Starts with the apex at (0.5, 0), then adds one coordinate per bottom point, spread
        /// evenly along v = 1. The list can be reversed, and it is then rotated by angle degrees
        /// about the texture centre. With 5 bottom points the step is 1 / 4, giving u = 0, 0.25,
        /// 0.5, 0.75, 1. Returns an empty collection when the builder is not a ConeBuilder.
        /// </summary>
        private PointCollection GetSideCollapseTextureCoordinates(double angle, bool bReverse)
        {
            var texturePoints = new PointCollection();
            if (GeometryBuilder is ConeBuilder builder)
            {
                var rotateTransform = new RotateTransform(angle, 0.5, 0.5);

                var textureCoordinates = new List<Point>
                {
                    new Point(0.5, 0)
                };

                var bottomPoints = builder.BottomPoints;
                int texStepCount = bottomPoints.Count - 1;
                double texStep = 1.0 / texStepCount;

                bottomPoints.ForEach((e, i) =>
                {
                    textureCoordinates.Add(new Point(i * texStep, 1));
                });

                // Reversing moves the apex coordinate from first place to last.
                if (bReverse)
                {
                    textureCoordinates.Reverse();
                }

                foreach (var textureCoordinate in textureCoordinates)
                {
                    texturePoints.Add(rotateTransform.Transform(textureCoordinate));
                }
            }

            return texturePoints;
        }

        private void UpdateGeometryBuilder()
        {
            GeometryBuilder = new ConeBuilder(this, Radius, Height);
        }
    }
}
