/*
 * Groups a trackball sphere and three single-axis rotation rings for X, Y and Z into one handle
 * set that works on a shared Target. The constructor creates the four children, routes their
 * start, delta and completion events to the same handlers, adds them to Children and then binds
 * them. Each child's own Transform and its TargetTransform are bound to Target.Transform, so the
 * handles take the target's transform. Radius is passed to each child through DifferenceConverter
 * with its own offset, and Height goes to the rings unchanged.
 */
#region

using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Media3D;

#endregion

namespace Sytazo.Paint.Geometry3D
{
    public class RotationManipulators : Manipulators
    {
        /// <summary>
        /// The default of 2 matches the children's own radius defaults; the per-child offsets are
        /// applied around it.
        /// </summary>
        public static readonly DependencyProperty RadiusProperty =
            DependencyProperty.Register("Radius", typeof (double), typeof (RotationManipulators),
                new PropertyMetadata(2D));

        /// <summary>
        /// Bound onto each ring's Height, so once the bindings resolve its 0.3 default replaces the
        /// ring's own 0.2.
        /// </summary>
        public static readonly DependencyProperty HeightProperty =
            DependencyProperty.Register("Height", typeof (double), typeof (RotationManipulators),
                new PropertyMetadata(0.3D));

        /// <summary>
        /// Created once in the constructor and kept for the object's life; rebinding changes only
        /// where their bindings point.
        /// </summary>
        private readonly UniversalManipulator _universal;
        private readonly RotationManipulator _rotationX;
        private readonly RotationManipulator _rotationY;
        private readonly RotationManipulator _rotationZ;

        /// <summary>
        ///     外径
        /// </summary>
        public double Radius
        {
            get { return (double) this.GetValue(RadiusProperty); }
            set { this.SetValue(RadiusProperty, value); }
        }

        /// <summary>
        ///     高度
        /// </summary>
        public double Height
        {
            get { return (double) this.GetValue(HeightProperty); }
            set { this.SetValue(HeightProperty, value); }
        }

        /// <summary>
        /// OutterInnerDelta and RadiusDifference are read only when BindManipulatorsToRadius builds
        /// its ConverterParameter values during the constructor. Changing them later, including
        /// from an object initializer, which runs after the constructor, leaves the bound radii as
        /// they were.
        /// </summary>
        public double OutterInnerDelta { get; set; } = 0.05;

        public double RadiusDifference { get; set; } = 0.007;

        public RotationManipulators()
        {
            this._universal = new UniversalManipulator
            {
                Brush = DefaultBrushUniversal
            };
            this._rotationX = new RotationManipulator
            {
                Axis = new Vector3D(1, 0, 0),
                Brush = DefaultBrushX
            };
            this._rotationY = new RotationManipulator
            {
                Axis = new Vector3D(0, 1, 0),
                Brush = DefaultBrushY
            };
            this._rotationZ = new RotationManipulator
            {
                Axis = new Vector3D(0, 0, 1),
                Brush = DefaultBrushZ
            };

            // All four children share the same three handlers, so a drag on any handle reaches the
            // same handler code.
            this._universal.ManipulationStarted += this.OnManipulationStarted;
            this._universal.ManipulationCompleted += this.OnManipulationCompleted;
            this._universal.ManipulationDelta += this.OnManipulationDelta;

            this._rotationX.ManipulationStarted += this.OnManipulationStarted;
            this._rotationY.ManipulationStarted += this.OnManipulationStarted;
            this._rotationZ.ManipulationStarted += this.OnManipulationStarted;

            this._rotationX.ManipulationCompleted += this.OnManipulationCompleted;
            this._rotationY.ManipulationCompleted += this.OnManipulationCompleted;
            this._rotationZ.ManipulationCompleted += this.OnManipulationCompleted;

            this._rotationX.ManipulationDelta += this.OnManipulationDelta;
            this._rotationY.ManipulationDelta += this.OnManipulationDelta;
            this._rotationZ.ManipulationDelta += this.OnManipulationDelta;

            this.Children.Add(this._universal);
            this.Children.Add(this._rotationX);
            this.Children.Add(this._rotationY);
            this.Children.Add(this._rotationZ);

            // Binding runs last, after Children is filled; BindManipulatorsToTarget reads Target
            // as it is at this moment.
            this.BindManipulatorsToTarget();
            this.BindManipulatorsToRadius();
            this.BindManipulatorsToHeight();
        }

        /// <summary>
        /// Each Binding captures the Target object itself rather than a path from this object, so a
        /// new target needs fresh bindings; SetBinding on the same properties replaces the old
        /// ones.
        /// </summary>
        protected override void OnTargetChanged(ModelVisual3D oldTarget, ModelVisual3D newTarges)
        {
            this.BindManipulatorsToTarget();
        }

        /// <summary>
        /// Binds both the visual Transform and the TargetTransform of every child to the same
        /// source path, Target.Transform, so what the handles show and what they edit come from one
        /// value.
        /// </summary>
        private void BindManipulatorsToTarget()
        {
            BindingOperations.SetBinding(this._universal, Visual3D.TransformProperty, new Binding
            {
                Source = Target,
                Path = new PropertyPath("Transform")
            });
            BindingOperations.SetBinding(this._rotationX, Visual3D.TransformProperty, new Binding
            {
                Source = Target,
                Path = new PropertyPath("Transform")
            });
            BindingOperations.SetBinding(this._rotationY, Visual3D.TransformProperty, new Binding
            {
                Source = Target,
                Path = new PropertyPath("Transform")
            });
            BindingOperations.SetBinding(this._rotationZ, Visual3D.TransformProperty, new Binding
            {
                Source = Target,
                Path = new PropertyPath("Transform")
            });

            BindingOperations.SetBinding(this._universal, Manipulator.TargetTransformProperty, new Binding
            {
                Source = Target,
                Path = new PropertyPath("Transform")
            });
            BindingOperations.SetBinding(this._rotationX, Manipulator.TargetTransformProperty, new Binding
            {
                Source = Target,
                Path = new PropertyPath("Transform")
            });
            BindingOperations.SetBinding(this._rotationY, Manipulator.TargetTransformProperty,
                new Binding
                {
                    Source = Target,
                    Path = new PropertyPath("Transform")
                });
            BindingOperations.SetBinding(this._rotationZ, Manipulator.TargetTransformProperty, new Binding
            {
                Source = Target,
                Path = new PropertyPath("Transform")
            });
        }

        /// <summary>
        /// ConverterParameter values are fixed when this runs. With the default RadiusDifference of
        /// 0.007 and OutterInnerDelta of 0.05, the sphere gets -0.014. Ring X gets -0.007 for its
        /// outer radius and -0.057 for its inner radius. Ring Y takes Radius unconverted for its
        /// outer radius and -0.05 for its inner radius. Ring Z gets +0.007 and -0.043. Each inner
        /// parameter lies OutterInnerDelta below its ring's outer one, and the rings are spaced
        /// RadiusDifference apart.
        /// </summary>
        private void BindManipulatorsToRadius()
        {
            //Plate的大小应该是旋转的3个圈最大外径的范围
            BindingOperations.SetBinding(this._universal, UniversalManipulator.RadiusProperty,
                new Binding
                {
                    Source = this,
                    Path = new PropertyPath("Radius"),
                    Converter = new DifferenceConverter(),
                    ConverterParameter = -2*this.RadiusDifference
                });

            //外径半径
            BindingOperations.SetBinding(this._rotationX, RotationManipulator.OutterRadiusProperty,
                new Binding
                {
                    Source = this,
                    Path = new PropertyPath("Radius"),
                    Converter = new DifferenceConverter(),
                    ConverterParameter = -this.RadiusDifference
                });
            // No converter here: Y's outer radius is Radius itself, the middle value of the three
            // rings.
            BindingOperations.SetBinding(this._rotationY, RotationManipulator.OutterRadiusProperty,
                new Binding
                {
                    Source = this,
                    Path = new PropertyPath("Radius")
                });
            BindingOperations.SetBinding(this._rotationZ, RotationManipulator.OutterRadiusProperty,
                new Binding
                {
                    Source = this,
                    Path = new PropertyPath("Radius"),
                    Converter = new DifferenceConverter(),
                    ConverterParameter = this.RadiusDifference
                });

            //内径半径
            BindingOperations.SetBinding(this._rotationX, RotationManipulator.InnerRadiusProperty,
                new Binding
                {
                    Source = this,
                    Path = new PropertyPath("Radius"),
                    Converter = new DifferenceConverter(),
                    ConverterParameter = -this.OutterInnerDelta - this.RadiusDifference
                });
            BindingOperations.SetBinding(this._rotationY, RotationManipulator.InnerRadiusProperty,
                new Binding
                {
                    Source = this,
                    Path = new PropertyPath("Radius"),
                    Converter = new DifferenceConverter(),
                    ConverterParameter = -this.OutterInnerDelta
                });
            BindingOperations.SetBinding(this._rotationZ, RotationManipulator.InnerRadiusProperty,
                new Binding
                {
                    Source = this,
                    Path = new PropertyPath("Radius"),
                    Converter = new DifferenceConverter(),
                    ConverterParameter = -this.OutterInnerDelta + this.RadiusDifference
                });
        }

        /// <summary>
        /// Only the three rings get Height; the universal sphere has no height binding.
        /// </summary>
        private void BindManipulatorsToHeight()
        {
            BindingOperations.SetBinding(this._rotationX, RotationManipulator.HeightProperty,
                new Binding
                {
                    Source = this,
                    Path = new PropertyPath("Height")
                });
            BindingOperations.SetBinding(this._rotationY, RotationManipulator.HeightProperty,
                new Binding
                {
                    Source = this,
                    Path = new PropertyPath("Height")
                });
            BindingOperations.SetBinding(this._rotationZ, RotationManipulator.HeightProperty,
                new Binding
                {
                    Source = this,
                    Path = new PropertyPath("Height")
                });
        }
    }
}
