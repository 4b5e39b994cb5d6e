/*
 * Rotates the target freely with a virtual trackball drawn as a sphere. At drag start the pointer
 * is projected onto a unit hemisphere over the viewport. Each later sample is projected the same
 * way, and Track turns the target by the arc between the previous and current vectors, scaled by
 * Sensitivity. The previous-position fields carry the last sample between deltas. The parent
 * Viewport3DVisual used for the projection is looked up once and then cached.
 */
#region

using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Sytazo.Mathematics;
using Sytazo.Windows.Input;
using Sytazo.Windows.Interactivity;

#endregion

namespace Sytazo.Paint.Geometry3D
{
    /// <summary>
    ///     Trackball操作器
    /// </summary>
    public class UniversalManipulator : Manipulator
    {
        public static readonly DependencyProperty RadiusProperty =
            DependencyProperty.Register("Radius", typeof (double), typeof (UniversalManipulator),
                new PropertyMetadata(2D, OnRadiusChanged));

        private Point _previousPosition2D;
        private Vector3D _previousPosition3D;
        private Viewport3DVisual _parentVisual;

        /// <summary>
        ///     TrackBall灵敏度
        /// </summary>
        public double Sensitivity { get; set; } = 5;

        /// <summary>
        ///     Trackball操作器半径
        /// </summary>
        public double Radius
        {
            get { return (double) this.GetValue(RadiusProperty); }
            set { this.SetValue(RadiusProperty, value); }
        }

        protected override void OnDragStarted(DeviceDragEventArgs e)
        {
            base.OnDragStarted(e);

            this._previousPosition2D = e.GetPosition(this);
            this._previousPosition3D = this.ProjectToTrackball(this._previousPosition2D);
        }

        protected override void OnDragDelta(DeviceDragEventArgs e)
        {
            base.OnDragDelta(e);

            if (!PointerInput.IsDeviceCaptured(this))
                return;
            var currentPosition2D = e.GetPosition(this);
            var currentPosition3D = this.ProjectToTrackball(currentPosition2D);
            // Equal projections mean there is nothing to rotate, so the stored previous sample is
            // kept.
            if (currentPosition3D == this._previousPosition3D)
                return;
            this.Track(this._previousPosition3D, currentPosition3D);
            this._previousPosition2D = currentPosition2D;
            this._previousPosition3D = currentPosition3D;
        }

        protected override void UpdateVisual3DModel()
        {
            var sphere = Model3DBuilder.BuildSphere(new Point3D(), this.Radius);
            sphere.Material = new DiffuseMaterial(this.Brush);
            sphere.BackMaterial = null;
            this.Visual3DModel = sphere;
        }

        /// <summary>
        /// The axis is end × start with the angle negated, which equals a positive turn about start
        /// × end; a 2° arc with Sensitivity 5 gives -10° about end × start. Rotate appends to the
        /// existing matrix, so the turn is applied after the target's current transform rather than
        /// in its own axes.
        /// </summary>
        private void Track(Vector3D start, Vector3D end)
        {
            var axis = Vector3D.CrossProduct(end, start);
            var angle = Vector3D.AngleBetween(end, start);
            // Axes or angles within 0.00001 of zero are skipped, since they give no usable
            // rotation.
            if (Nearly.Equals(axis.Length, 0, 0.00001) || Nearly.Equals(angle, 0, 0.00001))
                return;
            var quaternion = new Quaternion(axis, -angle * this.Sensitivity);
            var matrix = this.TargetTransform.Value;
            matrix.Rotate(quaternion);
            this.TargetTransform = new MatrixTransform3D(matrix);
        }

        /// <summary>
        /// Maps the point to [-1,1] on both axes with y pointing up, then lifts it onto a unit
        /// sphere. In an 800×600 viewport, the point (600,150) gives x = 600/400 - 1 = 0.5, y = 1 -
        /// 150/300 = 0.5 and z = √0.5 ≈ 0.707. Points outside the unit circle get z = 0 and stay in
        /// the flat plane.
        /// </summary>
        private Vector3D ProjectToTrackball(Point point)
        {
            var ScaleTransformValue = this.GetParentVisual();
            var ViewSizeHor = ScaleTransformValue.Viewport.Width;
            var ViewSizeVer = ScaleTransformValue.Viewport.Height;
            var x = point.X/(ViewSizeHor/2.0);
            var y = point.Y/(ViewSizeVer/2.0);
            x = x - 1;
            y = 1 - y;
            var z2 = 1 - x*x - y*y;
            var z = z2 > 0 ? Math.Sqrt(z2) : 0;
            return new Vector3D(x, y, z);
        }

        /// <summary>
        /// Cached after the first lookup that returns a visual; a null result is looked up again on
        /// the next call, but a visual once found is never refreshed.
        /// </summary>
        private Viewport3DVisual GetParentVisual()
        {
            if (this._parentVisual == null)
            {
                this._parentVisual = Visual3DHelper.GetViewport3DVisual(this);
            }
            return this._parentVisual;
        }

        private static void OnRadiusChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((UniversalManipulator) obj).UpdateVisual3DModel();
        }
    }
}
