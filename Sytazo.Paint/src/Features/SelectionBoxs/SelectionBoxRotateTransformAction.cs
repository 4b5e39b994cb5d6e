/*
 * Rotates the current selection while a selection-box handle is dragged. Drag start opens a Rotate
 * transform on the slide's Transformer and fetches the IElementManipulationAdapter attached to the
 * handle. It then picks the rotation center: the selection bounds' center, or a single element's
 * custom rotation center, which is marked with a dot adorner. Each drag delta turns the pointer's
 * movement into an angle around that center and hands it to the adapter. Completion writes the
 * center back into a single element's logical origin, removes the adorner, closes the transform
 * and may snap the angle; cancel closes the transform with the opposite flag and refreshes the
 * selection operators.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Linq;
using Sytazo.Paint.Features.Elements.Shapes;
using Sytazo.Paint.Features.Transformation.Manipulation;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Windows.Input;
using Sytazo.Windows.Mathematics.Geometries;
using Vector = System.Windows.Vector;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    /// <summary>
    /// 通过鼠标拖动选择框控制器改变选择框旋转角度的动作。
    /// </summary>
    internal class SelectionBoxRotateTransformAction : SelectionBoxAction
    {
        /// <summary>
        /// adapter is non-null only from drag start until completion or cancel, and OnCanceled uses
        /// that to ignore a cancel outside a drag.
        /// </summary>
        internal SelectionBoxRotateTransformAction()
        {
            DragStarted += OnDragStarted;
            DragDelta += OnDragDelta;
            DragCompleted += OnDragCompleted;
            Canceled += OnCanceled;
        }

        private void OnDragStarted(object sender, DeviceInputDragEventArgs e)
        {
            _anyManipulation = false;

            _permitTransform = SelectedElements.GetPermittedTransform();
            _pivotPoint = SelectionOperator.Bounds.Center();
            // RelativeToLastStep matches OnDragDelta, where each delta carries only the angle
            // turned since the previous pointer position, not since drag start.
            transformer = Transformer.GetTransformer(CurrentSlide);
            transformer.StartTransform(
                SelectionOperator, TransformBehavior.Rotate,
                TransformStepKind.RelativeToLastStep, false);

            // 开始对图形进行变换。
            adapter = SelectionBoxTransformAction.GetAdapter(AssociatedObject);
            if (adapter == null)
            {
                throw new InvalidOperationException("当指定选择框控制点以 RenderTransform 模式变换时，需同时指定 Adapter 的附加属性。");
            }

            adapter.NotifyStarted(
                new TransformRoutedEventArgs(Transformer.TransformStartedEvent,
                                             CurrentSlide,
                                             SelectedElements,
                                             TransformBehavior.Rotate, TransformBehavior.Rotate));

            // Defaults to the selection bounds' center; it is replaced below when the selection's
            // first element exposes a visible custom rotation center.
            _center = _pivotPoint;
            // 如果只有一个自定义旋转中心的元素，那么使用该旋转中心作为变换的旋转中心
            if (SelectedElements.Count <= 1 &&
                SelectedElements.First().RotationCenter.IsVisible)
            {
                var element = SelectedElements.First();
                // canvasCenter is a fraction of the element size, so scaling by Width and Height
                // gives local coordinates; e.g. a 200x100 element with fraction (0.25, 0.5) gives
                // local (50, 50), which is then translated into slide coordinates.
                var canvasCenter = Sytazo.Paint.Framework.ElementExtensions.GetVisualOriginPoint(element.Bounds, element.Rotation, element.LogicalOriginPoint);
                var localCenter = new Point(element.Bounds.Width * canvasCenter.X,
                                            element.Bounds.Height * canvasCenter.Y);

                _center = element.TranslatePoint(localCenter, CurrentSlide);
                AddAdorner(_center);
            }
        }

        private void OnDragDelta(object sender, DeviceInputDragEventArgs e)
        {
            _anyManipulation = true;
            // The angle is the signed angle in degrees from the previous pointer vector to the
            // current one, both measured from the center; e.g. center (0,0), previous (10,0),
            // current (0,10) gives 90. Scale (1,1) and zero translation keep the delta a pure
            // rotation.
            var delta = new ManipulationDelta(
                default,
                Vector.AngleBetween(e.Position - e.OffsetToLast - _center, e.Position - _center),
                new Vector(1, 1),
                default);

            // The adapter gets both a function that rotates a bounds/rotation pair around the
            // center and the delta with its center; the permitted flags passed to the second
            // lambda are not used.
            adapter.Apply(
                (bounds, rotation) =>
                {
                    Transformer.Transform(ref bounds, ref rotation, delta, _center);
                    return Tuple.Create(bounds, rotation);
                },
                permitted => Tuple.Create(delta, _center));
        }

        private void OnDragCompleted(object sender, DeviceInputDragEventArgs e)
        {
            // Keeps the custom rotation center by converting the slide-space center back into the
            // element's fractional logical origin.
            if (SelectedElements.Count == 1)
            {
                SetElementToCorrectLocation(SelectedElements.First(), _center);
            }

            ClearAdorner();
            transformer.CompleteTransform(false);
            adapter.NotifyCompleted();

            // Snapping runs only after at least one delta, and for a single element only when its
            // origin sits at the middle.
            if (_anyManipulation && CheckAlignNeeded())
            {
                adapter = SelectionBoxTransformAction.GetAdapter(AssociatedObject);
                adapter.AlignAngle((originAngle, align) =>
                {
                    // Item1 is the nearest target angle; the rotation snaps to it only when Item2
                    // is below the slide's rotate-align threshold.
                    var min = SelectionRotateTransformer.FindNearestMinAngle(originAngle);
                    var nearestAngle = min.Item1;
                    var threshold = CurrentSlide.GetSettings<ThresholdBoardSettings>()
                                        .ManipulationRotateAlignThreshold;
                    if (min.Item2 < threshold)
                    {
                        align?.Invoke(nearestAngle);
                    }
                });
            }
            // Selection operators recompute from the rotated elements; clearing adapter makes a
            // later cancel return early.
            CurrentSlide.GetSelectionOperators().ForEach(x => x.OnSelectionUpdated());
            adapter = null;
        }

        /// <summary>
        /// Inverse of the mapping in OnDragStarted: the point becomes element-local, is divided by
        /// the element size into fractions, then converted by GetLogicalOriginPoint; e.g. local
        /// (50, 50) on a 200x100 element gives (0.25, 0.5) before conversion.
        /// </summary>
        private void SetElementToCorrectLocation(Element element, Point origin)
        {
            var inElementPoint = CurrentSlide.TranslatePoint(origin, element);
            var newOrigin = new Point(inElementPoint.X / element.Bounds.Width,
                                      inElementPoint.Y / element.Bounds.Height);
            element.LogicalOriginPoint = Sytazo.Paint.Framework.ElementExtensions.GetLogicalOriginPoint(element.Bounds, element.Rotation, newOrigin);
        }

        private void AddAdorner(Point p)
        {
            // Without a RotateOrigin brush no adorner is drawn.
            if (BrushStyleCreator.GetOrCreate(BrushStyle.RotateOrigin) is not { } brush)
                return;

            adornerLayer = AdornerLayer.GetAdornerLayer(CurrentSlide);
            adorner = new ShapeAdorner(CurrentSlide, false);
            var visual = new DrawingVisual();
            using (var dc = visual.RenderOpen())
            {
                // A dot of radius 10 at the rotation center, drawn with no pen.
                dc.DrawEllipse(brush, default, p, 10, 10);
            }

            adorner.AddVisual(visual);
            adornerLayer.Add(adorner);
        }

        private void ClearAdorner()
        {
            if (adorner is null)
                return;
            adorner.ClearValue();
            adornerLayer.Remove(adorner);
        }

        private bool CheckAlignNeeded()
        {
            // Multiple elements rotate around the bounds center, so alignment is always checked
            // for them; a single element qualifies only when both logical origin coordinates lie
            // within 0.01 of 0.5.
            if (SelectedElements.Count > 1)
                return true;
            var element = SelectedElements.First();
            return Math.Abs(element.LogicalOriginPoint.X - 0.5) < 0.01 &&
                   Math.Abs(element.LogicalOriginPoint.Y - 0.5) < 0.01;
        }

        private void OnCanceled(object sender, EventArgs e)
        {
            // No drag is open, because adapter is set only at drag start and cleared on completion
            // or cancel.
            if (adapter is null)
            {
                return;
            }
            // Passes true, where normal completion passes false.
            transformer.CompleteTransform(true);
            adapter.NotifyCompleted();
            CurrentSlide.GetSelectionOperators().ForEach(x => x.OnSelectionUpdated());
            adapter = null;

            ClearAdorner();
        }

        private Transformer transformer;

        private IElementManipulationAdapter adapter;

        private PermittedTransforms _permitTransform;

        private Point _pivotPoint;

        private bool _anyManipulation;

        private ShapeAdorner adorner;

        private AdornerLayer adornerLayer;

        private Point _center;
    }
}
