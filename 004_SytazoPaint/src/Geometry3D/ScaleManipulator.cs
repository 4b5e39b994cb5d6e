/*
 * Drags the target along a single line through Position in Direction. A mouse press builds a hit
 * plane that contains that line and is turned toward the camera, then records where the pointer
 * lands on the line. Each mouse move while the mouse is captured finds the new point on the line
 * and applies the difference as a translation. The translation is either combined into
 * TargetTransform or added to Position. HitPlaneNormal and _lastPoint carry state from the press
 * to the moves.
 */
#region

using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Media3D;

#endregion

namespace Sytazo.Paint.Geometry3D
{
    public class ScaleManipulator : Manipulator
    {
        public static readonly DependencyProperty DirectionProperty =
            DependencyProperty.Register("Direction", typeof (Vector3D), typeof (ScaleManipulator), new UIPropertyMetadata(
                    (s, e) => { ((ScaleManipulator) s).OnDirectionChanged(); }));

        private Point3D _lastPoint;

        public Vector3D Direction
        {
            get { return (Vector3D) this.GetValue(DirectionProperty); }
            set { this.SetValue(DirectionProperty, value); }
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            var directionWorld = this.ToWorld(this.Direction);
            // LookDirection × direction is perpendicular to both vectors; crossing that with the
            // direction again gives a normal perpendicular to the line, so the plane holds the
            // line and is tilted toward the camera.
            var inputWorld = Vector3D.CrossProduct(this.Camera.LookDirection, directionWorld);
            var origin = this.ToWorld(this.Position);
            this.HitPlaneNormal = Vector3D.CrossProduct(inputWorld, directionWorld);
            var position2D = e.GetPosition(this.ParentViewport);
            var nearest = this.GetNearestPoint(position2D, origin, this.HitPlaneNormal);
            // If no point is found, _lastPoint keeps its earlier value and the next move measures
            // from it.
            if (!nearest.HasValue)
                return;
            this._lastPoint = this.ToLocal(nearest.Value);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!this.IsMouseCaptured)
                return;
            var origin = this.ToWorld(this.Position);
            var mousePosition = e.GetPosition(this.ParentViewport);
            var intersection = this.GetNearestPoint(mousePosition, origin, this.HitPlaneNormal);
            if (!intersection.HasValue)
                return;
            var localPoint = this.ToLocal(intersection.Value);
            // Both points are local and lie on the Direction line, so the delta is a movement
            // along Direction only.
            var delta = localPoint - this._lastPoint;

            if (this.TargetTransform != null)
            {
                var translateTransform3D = new TranslateTransform3D(delta);
                this.TargetTransform = MathHelper.CombineTransform(translateTransform3D, this.TargetTransform);
            }
            else
            {
                this.Position += delta;
            }

            // Sampled again after the move is applied, so the next delta is measured from the
            // updated state rather than from the point before it.
            intersection = this.GetNearestPoint(mousePosition, origin, this.HitPlaneNormal);
            if (intersection.HasValue)
                this._lastPoint = this.ToLocal(intersection.Value);
        }

        protected override void UpdateVisual3DModel()
        {
        }

        private void OnDirectionChanged()
        {
            this.UpdateVisual3DModel();
        }

        /// <summary>
        /// Takes the hit-plane point for the viewport position from GetHitPlanePoint and projects
        /// it onto the unbounded world-space line through Position along Direction; returns null
        /// when there is no hit-plane point.
        /// </summary>
        private Point3D? GetNearestPoint(Point position, Point3D hitPlaneOrigin, Vector3D hitPlaneNormal)
        {
            var intersection = this.GetHitPlanePoint(position, hitPlaneOrigin, hitPlaneNormal);
            if (!intersection.HasValue)
                return null;
            var lineWorld = new Ray3D(this.ToWorld(this.Position), this.ToWorld(this.Direction));
            return lineWorld.GetNearest(intersection.Value);
        }
    }
}
