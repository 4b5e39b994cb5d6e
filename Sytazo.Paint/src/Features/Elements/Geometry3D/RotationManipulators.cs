/*
 * Assembles a rotation gizmo from one free-rotation sphere and three single-axis rings for X, Y
 * and Z, each in its own brush. The constructor wires every child's started, completed and delta
 * events to this container's handlers and adds the children to Children. It then binds their
 * transforms, radii and heights to this object's Target, Radius and Height. The rings would
 * otherwise sit on top of each other, so each gets slightly different radius converter parameters.
 * When Target changes, the transform bindings are rebuilt against the new instance.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Sytazo.Windows.Mathematics;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    public class RotationManipulators : Manipulators
    {
        private readonly UniversalManipulator universalManipulator;
        private readonly RotationManipulator xRotationManipulator;
        private readonly RotationManipulator yRotationManipulator;
        private readonly RotationManipulator zRotationManipulator;

        #region OutterInnerDelta

        /// <summary>
        /// Gap between a ring's outer and inner radius parameters. It is read only when the
        /// constructor builds the radius bindings, so a later change, including one made in an
        /// object initializer, does not reach the rings.
        /// </summary>
        public double OutterInnerDelta
        {
            get { return this.outterInnerDelta; }
            set { this.outterInnerDelta = value; }
        }

        private double outterInnerDelta = 0.05;

        #endregion


        /// <summary>
        /// No change callback; the children follow Radius only through the bindings set up in
        /// BindManipulatorsToRadius, so later changes still propagate.
        /// </summary>
        public static readonly DependencyProperty RadiusProperty =
            DependencyProperty.Register(nameof(Radius), typeof(double), typeof(RotationManipulators),
                new PropertyMetadata(2.0));

        #region RadiusDifference

        /// <summary>
        /// Step between the three rings' radius parameters; like OutterInnerDelta, it is read once
        /// when the bindings are built.
        /// </summary>
        public double RadiusDifference
        {
            get { return this.radiusDifference; }
            set { this.radiusDifference = value; }
        }

        private double radiusDifference = 0.007;

        #endregion

        public double Radius
        {
            get => (double) this.GetValue(RadiusProperty);
            set => SetValue(RadiusProperty, value);
        }

        /// <summary>
        /// Passed unchanged to the three rings; the sphere has no height binding.
        /// </summary>
        public static readonly DependencyProperty HeightProperty =
            DependencyProperty.Register(nameof(Height), typeof(double), typeof(RotationManipulators),
                new PropertyMetadata(0.3));

        public double Height
        {
            get => (double) this.GetValue(HeightProperty);
            set => SetValue(HeightProperty, value);
        }

        public RotationManipulators()
        {
            // Each ring's Axis decides which coordinates its drags discard and which way its pipe
            // is turned.
            this.universalManipulator = new UniversalManipulator { Brush = DefaultBrushUniversal };
            this.xRotationManipulator = new RotationManipulator
                {Axis = new Vector3D(1, 0, 0), Brush = DefaultBrushX};
            this.yRotationManipulator = new RotationManipulator
                {Axis = new Vector3D(0, 1, 0), Brush = DefaultBrushY};
            this.zRotationManipulator = new RotationManipulator
                {Axis = new Vector3D(0, 0, 1), Brush = DefaultBrushZ};

            this.universalManipulator.ManipulationStarted += OnManipulationStarted;
            this.universalManipulator.ManipulationCompleted += OnManipulationCompleted;
            this.universalManipulator.ManipulationDelta += OnManipulationDelta;

            this.xRotationManipulator.ManipulationStarted += OnManipulationStarted;
            this.yRotationManipulator.ManipulationStarted += OnManipulationStarted;
            this.zRotationManipulator.ManipulationStarted += OnManipulationStarted;

            this.xRotationManipulator.ManipulationCompleted += OnManipulationCompleted;
            this.yRotationManipulator.ManipulationCompleted += OnManipulationCompleted;
            this.zRotationManipulator.ManipulationCompleted += OnManipulationCompleted;

            this.xRotationManipulator.ManipulationDelta += OnManipulationDelta;
            this.yRotationManipulator.ManipulationDelta += OnManipulationDelta;
            this.zRotationManipulator.ManipulationDelta += OnManipulationDelta;

            Children.Add(this.universalManipulator);
            Children.Add(this.xRotationManipulator);
            Children.Add(this.yRotationManipulator);
            Children.Add(this.zRotationManipulator);

            // Bindings are set only after the children exist; Radius and Height are bound through
            // this object, so later changes to them keep flowing to the children.
            BindManipulatorsToTarget();
            BindManipulatorsToRadius();
            BindManipulatorsToHeight();
        }


        protected override void OnTargetChanged(ModelVisual3D oldTarget, ModelVisual3D newTarget)
        {
            // A binding's Source is fixed when it is created, so the old bindings would keep
            // following the previous target; setting new ones on the same properties replaces
            // them.
            BindManipulatorsToTarget();
        }

        private void BindManipulatorsToTarget()
        {
            // Each child's own Transform follows the target's Transform so the gizmo is drawn
            // where the target is, and TargetTransform is bound to the same source so each child's
            // rotation code starts from the target's current transform.
            BindingOperations.SetBinding(this.universalManipulator, Visual3D.TransformProperty,
                new Binding(nameof(Target.Transform)) {Source = this.Target});
            BindingOperations.SetBinding(this.xRotationManipulator, Visual3D.TransformProperty,
                new Binding(nameof(Target.Transform)) {Source = this.Target});
            BindingOperations.SetBinding(this.yRotationManipulator, Visual3D.TransformProperty,
                new Binding(nameof(Target.Transform)) {Source = this.Target});
            BindingOperations.SetBinding(this.zRotationManipulator, Visual3D.TransformProperty,
                new Binding(nameof(Target.Transform)) {Source = this.Target});

            BindingOperations.SetBinding(this.universalManipulator, Manipulator.TargetTransformProperty,
                new Binding(nameof(Target.Transform)) {Source = this.Target});
            BindingOperations.SetBinding(this.xRotationManipulator, Manipulator.TargetTransformProperty,
                new Binding(nameof(Target.Transform)) {Source = this.Target});
            BindingOperations.SetBinding(this.yRotationManipulator, Manipulator.TargetTransformProperty,
                new Binding(nameof(Target.Transform)) {Source = this.Target});
            BindingOperations.SetBinding(this.zRotationManipulator, Manipulator.TargetTransformProperty,
                new Binding(nameof(Target.Transform)) {Source = this.Target});
        }

        private void BindManipulatorsToRadius()
        {
            // With the defaults RadiusDifference 0.007 and OutterInnerDelta 0.05, the converter
            // parameters come out as: sphere -0.014; X ring outer -0.007 and inner -0.057; Y ring
            // outer unconverted and inner -0.05; Z ring outer +0.007 and inner -0.043. Each ring's
            // inner parameter is its outer one minus OutterInnerDelta, and the rings step by
            // RadiusDifference, so no two handles get the same pair.
            BindingOperations.SetBinding(this.universalManipulator, UniversalManipulator.RadiusProperty,
                new Binding(nameof(Radius))
                {
                    Source = this, Converter = new DifferenceConverter(), ConverterParameter = -2.0 * RadiusDifference
                });
            BindingOperations.SetBinding(this.xRotationManipulator, RotationManipulator.OutterRadiusProperty,
                new Binding(nameof(Radius))
                { Source = this, Converter = new DifferenceConverter(), ConverterParameter = -RadiusDifference });
            // The only radius binding without a converter, so the Y ring's outer radius is Radius
            // itself.
            BindingOperations.SetBinding(this.yRotationManipulator, RotationManipulator.OutterRadiusProperty,
                new Binding(nameof(Radius)) {Source = this});
            BindingOperations.SetBinding(this.zRotationManipulator, RotationManipulator.OutterRadiusProperty,
                new Binding(nameof(Radius))
                { Source = this, Converter = new DifferenceConverter(), ConverterParameter = RadiusDifference });

            BindingOperations.SetBinding(this.xRotationManipulator, RotationManipulator.InnerRadiusProperty,
                new Binding(nameof(Radius))
                {
                    Source = this, Converter = new DifferenceConverter(), ConverterParameter = -OutterInnerDelta - RadiusDifference
                });
            BindingOperations.SetBinding(this.yRotationManipulator, RotationManipulator.InnerRadiusProperty,
                new Binding(nameof(Radius))
                { Source = this, Converter = new DifferenceConverter(), ConverterParameter = -OutterInnerDelta });
            BindingOperations.SetBinding(this.zRotationManipulator, RotationManipulator.InnerRadiusProperty,
                new Binding(nameof(Radius))
                {
                    Source = this, Converter = new DifferenceConverter(), ConverterParameter = -OutterInnerDelta + RadiusDifference
                });
        }

        private void BindManipulatorsToHeight()
        {
            // All three rings share one height, so they stay the same thickness whatever their
            // radii.
            BindingOperations.SetBinding(this.xRotationManipulator, RotationManipulator.HeightProperty,
                new Binding(nameof(Height)) {Source = this});
            BindingOperations.SetBinding(this.yRotationManipulator, RotationManipulator.HeightProperty,
                new Binding(nameof(Height)) {Source = this});
            BindingOperations.SetBinding(this.zRotationManipulator, RotationManipulator.HeightProperty,
                new Binding(nameof(Height)) {Source = this});
        }
    }
}
