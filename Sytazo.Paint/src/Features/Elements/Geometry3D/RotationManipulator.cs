/*
 * Rotates a target about one fixed axis while a ring handle is dragged, and draws that ring. Drag
 * start stores the pointer's viewport position. Each drag delta lifts the previous and current
 * positions into local 3D points and flattens them across the axis. It then turns the signed angle
 * between them, seen from Center, into a rotation. That rotation is folded into TargetTransform
 * and reported through OnManipulationDelta, and the current position becomes the previous one, so
 * each step is incremental. Changing either radius or the height rebuilds the ring.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

using Sytazo.Windows.Input;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{    
    public class RotationManipulator : Manipulator
    {
        /// <summary>
        /// 进行旋转的绝对灵敏度
        /// </summary>
        public static readonly double Sensitivity = 30;

        #region Center

        /// <summary>
        /// Center only offsets the vectors being compared and is passed on in the delta event; with
        /// no change callback, setting it does not rebuild the ring.
        /// </summary>
        public static readonly DependencyProperty CenterProperty =
            DependencyProperty.Register(nameof(Center), typeof(Point3D), typeof(RotationManipulator),
                new PropertyMetadata(default(Point3D)));

        public Point3D Center
        {
            get { return (Point3D) GetValue(CenterProperty); }
            set { SetValue(CenterProperty, value); }
        }

        #endregion

        #region InnerRadius

        public static readonly DependencyProperty InnerRadiusProperty =
            DependencyProperty.Register(nameof(InnerRadius), typeof(double), typeof(RotationManipulator),
                new PropertyMetadata(1.95, OnSizeChanged));

        public double InnerRadius
        {
            get { return (double) GetValue(InnerRadiusProperty); }
            set { SetValue(InnerRadiusProperty, value); }
        }

        #endregion

        #region OutterRadius

        public static readonly DependencyProperty OutterRadiusProperty =
            DependencyProperty.Register(nameof(OutterRadius), typeof(double), typeof(RotationManipulator),
                new PropertyMetadata(2.0, OnSizeChanged));

        public double OutterRadius
        {
            get { return (double) GetValue(OutterRadiusProperty); }
            set { SetValue(OutterRadiusProperty, value); }
        }

        #endregion

        #region Height

        public static readonly DependencyProperty HeightProperty =
            DependencyProperty.Register(nameof(Height), typeof(double), typeof(RotationManipulator),
                new PropertyMetadata(0.2, OnSizeChanged));

        public double Height
        {
            get { return (double) GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }

        #endregion

        private Point lastPosition;

        protected override void OnDragStarted(DeviceDragEventArgs e)
        {
            base.OnDragStarted(e);
            var p = e.GetPosition(this.ParentViewport);

            this.lastPosition = p;
        }

        protected override void OnDragDelta(DeviceDragEventArgs e)
        {
            if (PointerInput.IsDeviceCaptured(this))
            {
                var p = e.GetPosition(this.ParentViewport);
                Viewport3DHelper.Point2DtoPoint3D(this.ParentViewport, this.lastPosition, out Point3D lastPoint, out _);
                Viewport3DHelper.Point2DtoPoint3D(this.ParentViewport, p, out Point3D newPoint, out _);
                lastPoint = ToLocal(lastPoint);
                newPoint = ToLocal(newPoint);

                #region AxisFilters

                // Zeroing each coordinate where Axis is nonzero drops both points onto the plane
                // across the axis; for Axis (0,0,1) only X and Y remain, so the angle measured
                // below is the turn about Z.
                if (!Axis.X.Equals(0))
                {
                    lastPoint.X = 0;
                    newPoint.X = 0;
                }

                if (!Axis.Y.Equals(0))
                {
                    lastPoint.Y = 0;
                    newPoint.Y = 0;
                }

                if (!Axis.Z.Equals(0))
                {
                    lastPoint.Z = 0;
                    newPoint.Z = 0;
                }

                #endregion

                var v1 = newPoint - this.Center;
                var v2 = lastPoint - this.Center;
                var angle = Vector3D.AngleBetween(v1, v2);
                var c = Vector3D.CrossProduct(v1, v2);

                // AngleBetween is unsigned; each nonzero cross-product component multiplies it by
                // -Sensitivity times that component's sign. For Axis Z, last (1,0,0) and new (cos
                // 2°, sin 2°, 0) give c = (0,0,-sin 2°), so the angle becomes +60, a
                // counterclockwise turn about +Z. Parallel vectors leave c zero and the angle
                // unscaled.
                if (!c.X.Equals(0))
                {
                    angle *= -Sensitivity * c.X / Math.Abs(c.X);
                }

                if (!c.Y.Equals(0))
                {
                    angle *= -Sensitivity * c.Y / Math.Abs(c.Y);
                }

                if (!c.Z.Equals(0))
                {
                    angle *= -Sensitivity * c.Z / Math.Abs(c.Z);
                }


                if (this.TargetTransform is not null)
                {
                    // Stripping the translation, rotating and then restoring it turns the target
                    // about its own offset point rather than the world origin; Axis is carried
                    // through the matrix so it follows the target's current orientation. With no
                    // TargetTransform only the event is raised.
                    var m = this.TargetTransform.Value;
                    var offsetX = m.OffsetX;
                    var offsetY = m.OffsetY;
                    var offsetZ = m.OffsetZ;

                    m.Translate(new Vector3D(-offsetX, -offsetY, -offsetZ));
                    m.Rotate(new Quaternion(Axis * m, angle));
                    m.Translate(new Vector3D(offsetX, offsetY, offsetZ));

                    this.TargetTransform = new MatrixTransform3D(m);
                }
                OnManipulationDelta(
                    new Manipulation3DEventArgs
                        {Type = Manipulation3DType.Rotate, Axis = this.Axis, Delta = angle, Center = this.Center});
                this.lastPosition = p;
            }
        }

        private static void OnSizeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var manipulator = ((RotationManipulator) obj);
            manipulator.UpdateVisual3DModel();
        }

        /// <summary>
        /// The pipe is built from the current radii and height, then rotated so +Y lines up with
        /// Axis, using Y × Axis as the rotation axis and the angle between them.
        /// </summary>
        protected override void UpdateVisual3DModel()
        {
            var builder = new PipeBuilder(this, InnerRadius, OutterRadius, Height);
            var c = builder.ToSurface();

            c.Material = new DiffuseMaterial(this.Brush);

            var rotationAxis = Vector3D.CrossProduct(new Vector3D(0, 1, 0), Axis);
            var angle = Vector3D.AngleBetween(new Vector3D(0, 1, 0), Axis);
            c.Transform = new RotateTransform3D(new AxisAngleRotation3D(rotationAxis, angle));
            this.Visual3DModel = c;
        }
    }
}
