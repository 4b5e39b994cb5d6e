/*
 * Rotates the target freely like a virtual trackball, drawn as a sphere. Pointer positions are
 * mapped onto a unit hemisphere over the viewport. Each drag step rotates the target about the
 * cross product of the previous and current vectors, by their angle times Sensitivity. The
 * rotation is folded into TargetTransform about the target's own offset and reported through
 * OnManipulationDelta. Changing Radius rebuilds the sphere.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Sytazo.Windows.Input;
using Sytazo.Windows.Mathematics;
using Math = System.Math;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    public class UniversalManipulator : Manipulator
    {
        public static readonly DependencyProperty RadiusProperty =
            DependencyProperty.Register(nameof(Radius), typeof(double), typeof(UniversalManipulator),
                new PropertyMetadata(2.0, OnRadiusChanged));

        public double Radius
        {
            get { return (double) GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }

        #region Sensitivity
        /// <summary>
        /// 灵敏度
        /// </summary>
        public double Sensitivity
        {
            get { return this.sensitivity; }
            set { this.sensitivity = value; }
        }
        /// <summary>
        /// The default of 5 turns a 2 degree trackball move into a 10 degree turn of the target.
        /// </summary>
        private double sensitivity = 5.0d;
        #endregion

        private static void OnRadiusChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var manipulator = ((UniversalManipulator) obj);
            manipulator.UpdateVisual3DModel();
        }

        private Point lastPosition;
        private Vector3D lastVector;

        protected override void OnDragStarted(DeviceDragEventArgs e)
        {
            base.OnDragStarted(e);
            var p = e.GetPosition(this);

            this.lastPosition = p;
            this.lastVector = ProjectToTrackball(lastPosition);
        }

        protected override void OnDragDelta(DeviceDragEventArgs e)
        {
            if (PointerInput.IsDeviceCaptured(this))
            {
                var p = e.GetPosition(this);
                var vector = ProjectToTrackball(p);
                // An unchanged vector ends early. Otherwise both fields advance even when Track
                // ignores a tiny move, so moves below its threshold are dropped rather than
                // accumulated.
                if (vector == this.lastVector) return;
                Track(this.lastVector, vector);
                this.lastPosition = p;
                this.lastVector = vector;
            }
        }

        protected override void UpdateVisual3DModel()
        {
            var sphere = Model3DBuilder.BuildSphere(new Point3D(), Radius);
            sphere.Material = new DiffuseMaterial(this.Brush);
            sphere.BackMaterial = null;
            Visual3DModel = sphere;
        }

        private void Track(Vector3D start, Vector3D end)
        {
            var axis = Vector3D.CrossProduct(end, start);
            var angle = Vector3D.AngleBetween(end, start);
            // An axis or angle within 1e-5 of zero means nearly parallel vectors, which give no
            // usable rotation.
            if (Nearly.Equals(axis.Length, 0.0, 1e-5) || Nearly.Equals(angle, 0.0, 1e-5))
                return;

            // The axis is end × start, so the negated angle turns the same way as start × end with
            // a positive angle, scaled by Sensitivity.
            var q = new Quaternion(axis, -angle * Sensitivity);

            if (TargetTransform is not null)
            {
                var m = TargetTransform.Value;
                double offsetX = m.OffsetX;
                double offsetY = m.OffsetY;
                double offsetZ = m.OffsetZ;

                m.Translate(new Vector3D(-offsetX, -offsetY, -offsetZ));
                m.Rotate(q);
                m.Translate(new Vector3D(offsetX, offsetY, offsetZ));

                TargetTransform = new MatrixTransform3D(m);
            }

            OnManipulationDelta(
                new Manipulation3DEventArgs {Type = Manipulation3DType.Rotate, Axis = axis, Delta = -angle * Sensitivity});
        }

        /// <summary>
        /// Example for a 400 by 300 viewport and point (300, 75): x = 300/200 - 1 = 0.5, y = 1 -
        /// 75/150 = 0.5, v = 0.5, z ≈ 0.707. Points outside the unit circle keep z = 0, so their
        /// vector lies in the screen plane and is longer than 1.
        /// </summary>
        private Vector3D ProjectToTrackball(Point point)
        {
            var viewportVisual = GetParentVisual();
            double width = viewportVisual.Viewport.Width;
            double height = viewportVisual.Viewport.Height;

            //将鼠标位置转换到 [-1,1] * [-1,1]区域
            double x = point.X / (width / 2);
            double y = point.Y / (height / 2);
            x -= 1;
            y = 1 - y;

            double v = 1 - x * x - y * y;

            //如果鼠标位置在最长直径上最后到达（半径之外），那么设为0
            double z = v > 0 ? Math.Sqrt(v) : 0.0;
            return new Vector3D(x, y, z);
        }

        private Viewport3DVisual parentVisual;

        /// <summary>
        /// Looks up the Viewport3DVisual on first use and reuses it afterwards; ProjectToTrackball
        /// reads its Viewport size.
        /// </summary>
        private Viewport3DVisual GetParentVisual()
        {
            if (this.parentVisual is null)
            {
                this.parentVisual = Visual3DHelper.GetViewport3DVisual(this);
            }

            return this.parentVisual;
        }
    }
}
