/*
 * Rotates a target about one fixed axis when a ring-shaped handle is dragged. A drag start records
 * the pointer's viewport position. Each drag delta maps the previous and current positions into 3D
 * and drops their coordinates along the axis. It then measures the turn between them around
 * Center, prepends that rotation to TargetTransform and keeps the current position for the next
 * step. Changing InnerRadius, OutterRadius or Height calls UpdateVisual3DModel, which rebuilds the
 * ring mesh and turns it from the Y axis onto Axis.
 */
#region

using System;
using System.Windows;
using System.Windows.Media.Media3D;
using Sytazo.Windows.Input;

#endregion

namespace Sytazo.Paint.Geometry3D
{
    /// <summary>
    ///     旋转操作器, 一个旋转操作器只能绕一个轴进行旋转
    /// </summary>
    public class RotationManipulator : Manipulator
    {
        /// <summary>
        /// Shared by every instance and can be changed at run time; each drag step's raw angle is
        /// scaled by it, so with 10 a 3° pointer swing turns the target 30°.
        /// </summary>
        public static double DefaultRotateAngleMultiple = 10;

        /// <summary>
        /// Center has no change callback, so setting it does not rebuild the ring; it only moves
        /// the pivot that OnDragDelta measures and rotates around.
        /// </summary>
        public static readonly DependencyProperty CenterProperty =
            DependencyProperty.Register("Center", typeof (Point3D), typeof (RotationManipulator), new PropertyMetadata());

        /// <summary>
        /// With defaults 1.95, 2 and 0.2 the ring is a thin band; any change to one of these three
        /// sizes rebuilds the model through OnSizeChanged.
        /// </summary>
        public static readonly DependencyProperty InnerRadiusProperty =
            DependencyProperty.Register("InnerRadius", typeof (double), typeof (RotationManipulator), new PropertyMetadata(
                    1.95, OnSizeChanged));

        public static readonly DependencyProperty OutterRadiusProperty =
            DependencyProperty.Register("OutterRadius", typeof (double), typeof (RotationManipulator), new PropertyMetadata(
                    2D, OnSizeChanged));

        public static readonly DependencyProperty HeightProperty =
            DependencyProperty.Register("Height", typeof (double), typeof (RotationManipulator), new PropertyMetadata(0.2,
                    OnSizeChanged));

        /// <summary>
        /// Viewport position of the last processed pointer sample, so each delta rotates only by
        /// the movement since the previous one.
        /// </summary>
        private Point _previousViewportPoint;

        public Point3D Center
        {
            get { return (Point3D) this.GetValue(CenterProperty); }
            set { this.SetValue(CenterProperty, value); }
        }

        /// <summary>
        ///     内半径
        /// </summary>
        public double InnerRadius
        {
            get { return (double) this.GetValue(InnerRadiusProperty); }
            set { this.SetValue(InnerRadiusProperty, value); }
        }

        /// <summary>
        ///     外半径
        /// </summary>
        public double OutterRadius
        {
            get { return (double) this.GetValue(OutterRadiusProperty); }
            set { this.SetValue(OutterRadiusProperty, value); }
        }

        /// <summary>
        ///     高
        /// </summary>
        public double Height
        {
            get { return (double) this.GetValue(HeightProperty); }
            set { this.SetValue(HeightProperty, value); }
        }

        protected override void OnDragStarted(DeviceDragEventArgs e)
        {
            base.OnDragStarted(e);
            // Seeds the previous position; without it the first delta would be measured from a
            // stale point left over from an earlier drag.
            this._previousViewportPoint = e.GetPosition(this.ParentViewport);
        }

        protected override void OnDragDelta(DeviceDragEventArgs e)
        {
            // Deltas that arrive while this manipulator does not hold the device capture are
            // ignored.
            if (!PointerInput.IsDeviceCaptured(this))
                return;
            var pointOnViewport = e.GetPosition(this.ParentViewport);

            Point3D currentPoint, temp;
            // Only the first output point of the helper is used in both calls; the second goes
            // into temp and is discarded.
            Viewport3DHelper.Point2DtoPoint3D(this.ParentViewport, pointOnViewport, out currentPoint, out temp);
            Point3D previousPoint;
            Viewport3DHelper.Point2DtoPoint3D(this.ParentViewport, this._previousViewportPoint, out previousPoint, out temp);

            currentPoint = this.ToLocal(currentPoint);
            previousPoint = this.ToLocal(previousPoint);

            // Zeroes the coordinates along each non-zero Axis component, so both points lie in a
            // plane perpendicular to the axis and the angle measured below is the turn around it.
            if (!(this.Axis.X).Equals(0))
            {
                currentPoint.X = 0;
                previousPoint.X = 0;
            }
            if (!(this.Axis.Y).Equals(0))
            {
                currentPoint.Y = 0;
                previousPoint.Y = 0;
            }
            if (!(this.Axis.Z).Equals(0))
            {
                currentPoint.Z = 0;
                previousPoint.Z = 0;
            }

            // AngleBetween is unsigned, so the sign of the cross product sets the direction: with
            // Axis (0,0,1), an angle of 3° and a cross product of (0,0,0.5), only the Z branch
            // runs and the angle becomes 3 × -10 × 1 = -30°.
            var startVector = previousPoint - this.Center;
            var endVector = currentPoint - this.Center;
            var angle = Vector3D.AngleBetween(startVector, endVector);
            var axis = Vector3D.CrossProduct(startVector, endVector);
            if (!(axis.X).Equals(0))
                angle *= -DefaultRotateAngleMultiple*axis.X/Math.Abs(axis.X);
            if (!(axis.Y).Equals(0))
                angle *= -DefaultRotateAngleMultiple*axis.Y/Math.Abs(axis.Y);
            if (!(axis.Z).Equals(0))
                angle *= -DefaultRotateAngleMultiple*axis.Z/Math.Abs(axis.Z);

            // RotateAtPrepend places the rotation before the existing transform, so the target
            // turns about Center in its own coordinates; a new MatrixTransform3D is then assigned.
            if (this.TargetTransform != null)
            {
                var matrix = this.TargetTransform.Value;
                matrix.RotateAtPrepend(new Quaternion(this.Axis, angle), this.Center);
                this.TargetTransform = new MatrixTransform3D(matrix);
            }

            // Stored only after the rotation is applied, so the next delta starts from this
            // sample.
            this._previousViewportPoint = pointOnViewport;

            base.OnDragDelta(e);
        }

        private static void OnSizeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((RotationManipulator) obj).UpdateVisual3DModel();
        }

        /// <summary>
        /// Rotates the built model by the angle between the Y axis and Axis, around their cross
        /// product, which carries the model's Y axis onto Axis; for Axis (1,0,0) that is 90° about
        /// (0,0,-1).
        /// </summary>
        protected override void UpdateVisual3DModel()
        {
            var model =
                new PipeBuilder(this, this.OutterRadius, this.InnerRadius, this.Height).ToSurface();
            model.Material = new DiffuseMaterial(this.Brush);
            var yAxis = new Vector3D(0, 1, 0);
            var crossProduct = Vector3D.CrossProduct(yAxis, this.Axis);
            var angleBetween = Vector3D.AngleBetween(yAxis, this.Axis);
            model.Transform = new RotateTransform3D(new AxisAngleRotation3D(crossProduct, angleBetween));
            this.Visual3DModel = model;
        }
    }
}
