/*
 * Builds a WPF Storyboard that turns the viewport camera to face a given normal, then rolls it so
 * its right vector matches one built from a given up direction. Two RotateTransform3D steps in a
 * Transform3DGroup become the camera's Transform, and one DoubleAnimation per step drives that
 * step's AxisAngleRotation3D angle up from 0. Each rotation is registered under a fresh GUID name
 * in the viewport's NameScope so the storyboard can target it by name. The names are kept in a
 * list and unregistered at the start of the next build or on Dispose.
 */
using Sytazo.Diagnostics.Annotations;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    public class CameraController : IDisposable
    {
        private readonly GeometryVisual3D _geometryVisual3D;
        /// <summary>
        /// Names that the latest storyboard registered in the viewport; each new build unregisters
        /// and clears the previous ones first.
        /// </summary>
        private readonly List<string> _registeredNames = new List<string>();

        public CameraController([NotNull] GeometryVisual3D geometryVisual3D)
        {
            _geometryVisual3D = geometryVisual3D;
        }

        /// <summary>
        /// Throws ArgumentException when the viewport camera is not a ProjectionCamera. The
        /// existing camera Transform is replaced, and both angles are computed from the camera's
        /// own LookDirection and UpDirection, so the motion always starts from the untransformed
        /// camera.
        /// </summary>
        public Storyboard CreateRotationAnimation(Vector3D expandingNormal, Vector3D upDirection, Duration duration)
        {
            if (!(Visual3DHelper.GetViewport3D(_geometryVisual3D).Camera is ProjectionCamera camera))
            {
                throw new ArgumentException("ProjectionCamera is expected.");
            }

            Storyboard storyboard = new Storyboard();

            var viewport3D = Visual3DHelper.GetViewport3D(_geometryVisual3D);

            // Dispose exited animation target.
            RemoveAllRegisteredName();

            // The GUID names registered below need a NameScope on the viewport, so one is attached
            // only when none exists.
            if (NameScope.GetNameScope(viewport3D) == null)
            {
                NameScope.SetNameScope(viewport3D, new NameScope());
            }

            // 创建绕坐标轴旋转的矩阵
            Transform3DGroup transform3DGroup = new Transform3DGroup();
            var axisAngleRotation3dZ = new AxisAngleRotation3D();
            var rotateTransform3DZ = new RotateTransform3D
            {
                Rotation = axisAngleRotation3dZ
            };

            var axisAngleRotation3DUp = new AxisAngleRotation3D();
            var rotateTransform3DUp = new RotateTransform3D
            {
                Rotation = axisAngleRotation3DUp
            };

            // Children apply in order, so the roll about upAxis acts on the camera after it has
            // been turned toward the normal.
            transform3DGroup.Children.Add(rotateTransform3DZ);
            transform3DGroup.Children.Add(rotateTransform3DUp);

            camera.Transform = transform3DGroup;

            #region 视线问题

            Vector3D viewDirection = -camera.LookDirection;
            Vector3D zVector = expandingNormal;

            // A normal pointing away from the viewer is flipped, so this first turn never exceeds
            // 90 degrees.
            if (Vector3D.AngleBetween(zVector, viewDirection) > 90)
            {
                zVector = -zVector;
            }

            viewDirection.Normalize();
            zVector.Normalize();

            double angle = Vector3D.AngleBetween(zVector, viewDirection);

            if (angle > 180)
            {
                angle -= 360;
            }

            // The axis is perpendicular to both vectors, so rotating by the angle about it carries
            // the view direction onto the normal. For example, view (0,0,1) and normal (1,0,0)
            // give angle 90 and axis (0,1,0).
            Vector3D axis = Vector3D.CrossProduct(viewDirection, zVector);

            Timeline directionAnimation = CreateRotationAnimation(rotateTransform3DZ, angle, duration);
            axisAngleRotation3dZ.Axis = axis;
            storyboard.Children.Add(directionAnimation);

            #endregion 视线问题

            #region 视角问题

            // 1、 求出摄像机经过 Z 轴旋转之后的方向向量
            Transform3D transform3D = new RotateTransform3D
            {
                Rotation = new AxisAngleRotation3D(axis, angle)
            };

            // This is the rotation the first animation ends on, applied here once to find where
            // look and up will point before the roll starts.
            var newLookDirection = transform3D.Transform(camera.LookDirection);
            var newUpDirection = transform3D.Transform(camera.UpDirection);

            // 转体之后的right向量（叉乘）
            var newRightDirection = Vector3D.CrossProduct(newLookDirection, newUpDirection);

            // 定义出原本的upDirection，right向量（叉乘）
            var oldRightDirection = Vector3D.CrossProduct(upDirection, zVector);

            // 2、 经过 Z 轴旋转之后的 RightDirection 必然会逼近 oldRightDirection.
            // 现在的向量差叉乘，能得到绕哪个轴转多少角度
            newRightDirection.Normalize();
            oldRightDirection.Normalize();

            // Built the same way as the first step: the angle and axis rotate the turned right
            // vector onto the one built from upDirection and the normal.
            double upAxisAngle = Vector3D.AngleBetween(oldRightDirection, newRightDirection);
            if (upAxisAngle > 180)
            {
                upAxisAngle -= 360;
            }

            Vector3D upAxis = Vector3D.CrossProduct(newRightDirection, oldRightDirection);

            Timeline upDirectionAnimation = CreateRotationAnimation(rotateTransform3DUp, upAxisAngle, duration);
            axisAngleRotation3DUp.Axis = upAxis;
            storyboard.Children.Add(upDirectionAnimation);

            #endregion 视角问题

            return storyboard;
        }

        private Timeline CreateRotationAnimation(RotateTransform3D rotation, double angle, Duration duration)
        {
            // HoldEnd keeps the final angle after the storyboard ends, so the camera stays turned.
            DoubleAnimation animation = new DoubleAnimation
            {
                From = 0,
                To = angle,
                Duration = duration,
                FillBehavior = FillBehavior.HoldEnd,
            };

            string newName = GenerateUniqueNewName();
            Visual3DHelper
                .GetViewport3D(_geometryVisual3D)
                .RegisterName(newName, rotation);
            // The path runs through the RotateTransform3D to its AxisAngleRotation3D angle. The
            // caller sets that rotation's axis after this returns.
            Storyboard.SetTargetName(animation, newName);
            Storyboard.SetTargetProperty(animation,
                new PropertyPath("Rotation.(AxisAngleRotation3D.Angle)"));

            return animation;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            RemoveAllRegisteredName();
        }

        private void RemoveAllRegisteredName()
        {
            var viewport3D = Visual3DHelper.GetViewport3D(_geometryVisual3D);
            if (viewport3D == null) return;
            // When the visual has no viewport, the method returns early and the list is kept as it
            // is.
            foreach (var buildInName in _registeredNames) viewport3D.UnregisterName(buildInName);
            _registeredNames.Clear();
        }

        private string GenerateUniqueNewName()
        {
            string newName = $"Rotation{Guid.NewGuid():N}";
            _registeredNames.Add(newName);
            return newName;
        }
    }
}
