/*
 * Drags the target along one line, the Direction axis through Position, by projecting the pointer
 * onto that line. On press it builds a plane that holds the axis and faces the camera as far as
 * possible, then anchors the hit point. Each captured move finds the new point on the axis and
 * shifts the target, or Position, by the local difference. It then re-anchors.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using Sytazo.Windows.Input;
using Math = System.Math;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    public class ScaleManipulator : Manipulator
    {
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            var worldDirection = ToWorld(Direction);
            var crossResult = Vector3D.CrossProduct(Camera.LookDirection, worldDirection);
            var hitPlaneOrigin = ToWorld(Position);
            // (look × dir) × dir is perpendicular to the axis yet lies in the plane of view
            // direction and axis, so the hit plane keeps the axis and tilts toward the camera; it
            // is stored for the whole drag.
            HitPlaneNormal = Vector3D.CrossProduct(crossResult, worldDirection);

            var pos = e.GetPosition(ParentViewport);
            var p = GetNearestPoint(pos, hitPlaneOrigin, HitPlaneNormal);
            // When no plane point is found the anchor keeps its previous value.
            if (p is null) return;
            anchorPoint = ToLocal(p.Value);
        }

        private Point3D anchorPoint;

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (IsMouseCaptured)
            {
                var worldPosition = ToWorld(Position);
                var pos = e.GetPosition(ParentViewport);

                //重新计算鼠标位置，方向和相机一致，保证击中点一致
                var p = GetNearestPoint(pos, worldPosition, HitPlaneNormal);
                if (p is null) return;
                var delta = ToLocal(p.Value) - anchorPoint;

                //平移Transform
                if (TargetTransform is not null)
                {
                    var transform = new TranslateTransform3D(delta);

                    TargetTransform = MathHelper.CombineTransform(transform, TargetTransform);
                }
                else
                    Position += delta;

                //更新新锚点位置
                p = GetNearestPoint(pos, worldPosition, HitPlaneNormal);
                if (p is null) return;
                anchorPoint = ToLocal(p.Value);
            }
        }


        protected override void UpdateVisual3DModel()
        {
        }

        public static readonly DependencyProperty DirectionProperty =
            DependencyProperty.Register(nameof(Direction), typeof(Vector3D), typeof(ScaleManipulator),
                new UIPropertyMetadata((s, e) => { ((ScaleManipulator) s).OnDirectionChanged(); }));

        public Vector3D Direction
        {
            get { return (Vector3D) this.GetValue(DirectionProperty); }
            set { this.SetValue(DirectionProperty, value); }
        }

        private void OnDirectionChanged()
        {
            UpdateVisual3DModel();
        }

        /// <summary>
        /// 获取平面的最近点
        /// </summary>
        private Point3D? GetNearestPoint(Point position, Point3D hitPlaneOrigin, Vector3D hitPlaneNormal)
        {
            var p = GetHitPlanePoint(position, hitPlaneOrigin, hitPlaneNormal);
            if (p is null) return null;
            var ray3D = new Ray3D(ToWorld(Position), ToWorld(Direction));
            return ray3D.GetNearest(p.Value);
        }
    }
}
