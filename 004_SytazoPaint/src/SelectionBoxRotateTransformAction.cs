/*
 * Rotates the current selection while the rotate handle is dragged. DragStarted opens a Rotate
 * session on the slide's Transformer, reads the Adapter attached to the handle and picks the
 * pivot. Each DragDelta turns pointer motion into an angle about that pivot and hands it to the
 * adapter. DragCompleted or Canceled closes the session, notifies the adapter, refreshes the
 * slide's selection operators and sets _adapter back to null. A single element that shows its
 * rotate origin pivots on that origin, marked by a dot adorner; any other selection pivots on its
 * bounds centre.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Linq;
using Sytazo.Mathematics;
using Sytazo.Paint.Shapes;
using Sytazo.Windows.Input;

namespace Sytazo.Paint {
    /// <summary>
    ///     选择框旋转动作。
    /// </summary>
    internal class SelectionBoxRotateTransformAction : SelectionBoxAction {
        #region Execution Control

        /// <summary>  
        ///     构造 <see cref="SelectionBoxRotateTransformAction"/> 实例。
        /// </summary>
        internal SelectionBoxRotateTransformAction() {
            DragStarted  += this.OnDragStarted;
            DragDelta    += this.OnDragDelta;
            DragCompleted += this.OnDragCompleted;
            Canceled     += this.OnCanceled;
        }

        private void OnDragStarted(object sender, DeviceInputDragEventArgs e) {
            this._hasRotated = false;
            this._permitted  = this.SelectedElements.GetPermittedTransform();
            this._center = this.SelectionOperator.Bounds.Center();
            this._transformer = Transformer.GetTransformer(CurrentSlide);
            this._transformer.StartTransform(this.SelectionOperator, TransformBehavior.Rotate);
            this._adapter = SelectionBoxTransformAction.GetAdapter(this.AssociatedObject);
            // Apply, NotifyCompleted and AlignAngle all go through _adapter, so the handle must
            // carry the Adapter attached property.
            if (this._adapter == null) {
                throw new InvalidOperationException("当指定选择框控制点以 RenderTransform 模式变换时，需同时指定 Adapter 的附加属性。");
            }
            this._adapter.NotifyStarted(new TransformRoutedEventArgs(Transformer.TransformStartedEvent, CurrentSlide, this.SelectedElements, TransformBehavior.Rotate, TransformBehavior.Manipulate));

            this._origin = this._center;
            if (this.SelectedElements.Count <= 1 && this.SelectedElements.First().ShowRotateOrigin) {
                var elem = this.SelectedElements.First();
                // GetVisualOriginPoint yields the origin as fractions of the bounds, and
                // multiplying by the size gives element-local pixels. For example, 200×100 bounds
                // with (0.5, 0.25) give (100, 25), which TranslatePoint then maps into slide
                // coordinates.
                var point = elem.Bounds.GetVisualOriginPoint(elem.Rotation, elem.LogicalOriginPoint);
                var visualOriginPoint = new Point(elem.Bounds.Width * point.X, elem.Bounds.Height * point.Y);
                this._origin = elem.TranslatePoint(visualOriginPoint, CurrentSlide);
                AddAdorner(this._origin);
            }
        }

        private void OnDragDelta(object sender, DeviceInputDragEventArgs e) {
            this._hasRotated = true;
            // This is the signed angle in degrees from the previous pointer vector to the current
            // one, both measured from the pivot. For example, pivot (0,0), previous (10,0) and
            // current (0,10) give 90. Each delta therefore carries only the increment since the
            // last event.
            var angle = Vector.AngleBetween(e.Position - e.OffsetToLast - this._origin, e.Position - this._origin);
            // The delta has zero translation and expansion and a scale of (1,1).
            // Transformer.Transform divides that scale's length √2 by √2, so zoom is 1 and only
            // rotation is applied.
            var delta = new ManipulationDelta(default(Vector), angle, new Vector(1, 1), new Vector(0, 0));
            this._adapter.Apply((bounds, rotation) =>
            {
                Transformer.Transform(ref bounds, ref rotation, delta, this._origin);
                return new Tuple<Rect, double>(bounds, rotation);

            }, permitted =>
            {
                return new Tuple<ManipulationDelta, Point>(delta, this._origin);
            });

        }
        /// <summary>
        /// Reverses the mapping in OnDragStarted. The pivot is taken into element-local pixels,
        /// divided by the element size into fractions, then converted to a logical origin under the
        /// current rotation, so the element's stored origin ends up where the drag pivoted.
        /// </summary>
        private void SetElementToCorrectLocation(Element element) {
            var point = CurrentSlide.TranslatePoint(this._origin, element);
            var realLogicalOriginPoint = new Point(point.X / element.Bounds.Width, point.Y / element.Bounds.Height);
            element.LogicalOriginPoint = element.Bounds.GetLogicalOriginPoint(element.Rotation, realLogicalOriginPoint);
        }

        private void AddAdorner(Point p) {
            var brush = BrushCreator.Create(BrushStyle.RotateOrigin);
            if (brush == null) {
                return;
            }
            this._slideLayer = AdornerLayer.GetAdornerLayer(CurrentSlide);
            this._adorner = new ShapeAdorner(CurrentSlide, false);
            var drawVisual = new DrawingVisual();
            using (var context = drawVisual.RenderOpen()) {
                context.DrawEllipse(brush, null, p, 10, 10);
            }
            this._adorner.AddVisual(drawVisual);
            this._slideLayer.Add(this._adorner);
        }

        private void ClearAdorner() {
            if (this._adorner == null) {
                return;
            }
            this._adorner.ClearValue();
            this._slideLayer.Remove(this._adorner);
        }

        private void OnDragCompleted(object sender, DeviceInputDragEventArgs e) {
            if (this.SelectedElements.Count == 1) {
                this.SetElementToCorrectLocation(this.SelectedElements.First());
            }
            this.ClearAdorner();
            this._transformer.CompleteTransform(false);
            this._adapter.NotifyCompleted();

            // Snapping needs at least one delta and a true CheckAlignNeeded. FindNearestAngle
            // returns the nearest angle and its distance, and align is called only when that
            // distance is below the slide's ManipulationRotateAlignThreshold.
            if (this._hasRotated && this.CheckAlignNeeded()) {
                _adapter = SelectionBoxTransformAction.GetAdapter(AssociatedObject);
                this._adapter.AlignAngle((originAngle, align) =>
                {
                    var nearest = SelectionRotateTransformer.FindNearestAngle(originAngle);
                    if (nearest.Item2 < this.CurrentSlide.Settings().ManipulationRotateAlignThreshold) {
                        align(nearest.Item1);
                    }
                });
            }
            this.CurrentSlide.GetSelectionOperators().ForEach(x => x.OnSelectionUpdated());
            // A null _adapter marks that no drag is in progress; OnCanceled tests it, so a cancel
            // after completion does nothing.
            this._adapter = null;
        }

        private void OnCanceled(object sender, EventArgs e) {
            if (this._adapter == null) return;
            this._transformer.CompleteTransform(true);
            this._adapter.NotifyCompleted();
            this.CurrentSlide.GetSelectionOperators().ForEach(x => x.OnSelectionUpdated());
            this._adapter = null;
            this.ClearAdorner();
        }

        #endregion

        #region Fields

        private Transformer _transformer;

        private IElementManipulationAdapter _adapter;

        private PermittedTransforms _permitted;

        private Point _center;

        private bool _hasRotated;

        private ShapeAdorner _adorner;

        private AdornerLayer _slideLayer;

        private Point _origin;
        #endregion Fields

        #region 旋转矫正

        /// <summary>
        /// A multi-selection always qualifies. A single element qualifies only when its logical
        /// origin lies within 0.01 of (0.5, 0.5) on both axes: (0.505, 0.5) passes and (0.52, 0.5)
        /// does not, so rotation about an off-centre origin is not snapped.
        /// </summary>
        private bool CheckAlignNeeded() {
            if (this.SelectedElements.Count > 1) return true;
            var element = this.SelectedElements.First();
            return Math.Abs(element.LogicalOriginPoint.X - 0.5) < 0.01 && Math.Abs(element.LogicalOriginPoint.Y - 0.5) < 0.01;
        }

        #endregion

    }
}
