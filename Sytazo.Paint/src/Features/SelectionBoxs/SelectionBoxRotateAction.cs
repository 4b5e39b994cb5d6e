/*
 * Drives a rotate drag on the selection box through the slide's Transformer, measuring angles
 * around the selected element's origin. Drag start begins a Rotate transform relative to the
 * origin and computes that origin in slide coordinates from the first selected element. Each delta
 * forwards an angle and a distance. Completion calls CompleteTransform(false) and cancel calls
 * CompleteTransform(true). While dragging, a dot marks the origin when the element's rotation
 * center is visible.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Elements.Shapes;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Input;
using AdornerLayer = System.Windows.Documents.AdornerLayer;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    class SelectionBoxRotateAction: SelectionBoxAction
    {
        private Point m_originPoint;
        private Transformer Transformer;
        private ShapeAdorner m_shapeAdorner;
        private AdornerLayer m_adornerLayer;

        internal SelectionBoxRotateAction()
        {
            DragStarted += OnDragStarted;
            DragDelta += OnDragDelta;
            DragCompleted += OnDragCompleted;
            Canceled += OnCanceled;
        }

        private void OnDragStarted(object sender, DeviceInputDragEventArgs e)
        {
            Transformer = Transformer.GetTransformer(CurrentSlide);
            Transformer.StartTransform(SelectionOperator, TransformBehavior.Rotate, TransformStepKind.RelativeToOrigin, false);

            // The origin comes from the first selected element only, converted from its logical
            // origin to slide coordinates the same way the origin handle is placed.
            var element = SelectedElements.First();
            var visualOriginPoint = Sytazo.Paint.Framework.ElementExtensions.GetVisualOriginPoint(element.Bounds, element.Rotation,
                element.LogicalOriginPoint);
            var point = new Point(element.Bounds.Width * visualOriginPoint.X,
                element.Bounds.Height * visualOriginPoint.Y);
            m_originPoint = element.TranslatePoint(point, CurrentSlide);

            if (element.RotationCenter.IsVisible)
            {
                AddAdorner(m_originPoint);
            }
        }

        private void OnDragDelta(object sender, DeviceInputDragEventArgs e)
        {
            // AngleBetween gives the signed angle in degrees from the drag-start vector to the
            // current one, both measured from the origin; start (10, 0) and current (0, 10)
            // relative to the origin give 90.
            var angle = Vector.AngleBetween(e.OriginPosition - m_originPoint, e.Position - m_originPoint);
            var length = (e.Position - m_originPoint).Length;
            Transformer.PerformTransform(angle, length);
        }

        private void OnDragCompleted(object sender, DeviceInputDragEventArgs e)
        {
            ClearAdorner();
            Transformer.CompleteTransform(false);
            Transformer = null;
        }

        private void AddAdorner(Point p)
        {
            var _ = (FrameworkElement)SelectionBox;
            var brush = BrushStyleCreator.GetOrCreate(BrushStyle.RotateOrigin);
            // Without a brush no adorner is created, so m_shapeAdorner stays null and ClearAdorner
            // does nothing.
            if (brush is null)
            {
                return;
            }

            m_adornerLayer = AdornerLayer.GetAdornerLayer(CurrentSlide);
            m_shapeAdorner = new ShapeAdorner(CurrentSlide, false);
            var visual = new DrawingVisual();
            using (var dc = visual.RenderOpen())
            {
                // The 7.5-radius dot is drawn at p, which is in slide coordinates, matching the
                // adorner placed over CurrentSlide.
                dc.DrawEllipse(brush, null, p, 7.5, 7.5);
            }

            m_shapeAdorner.AddVisual(visual);
            m_adornerLayer.Add(m_shapeAdorner);
        }

        private void ClearAdorner()
        {
            if (m_shapeAdorner is null)
            {
                return;
            }

            m_shapeAdorner.ClearValue();
            m_adornerLayer.Remove(m_shapeAdorner);
        }

        private void OnCanceled(object sender, EventArgs e)
        {
            // The null check covers a cancel that arrives before any drag has started or after
            // completion has cleared the transformer.
            Transformer?.CompleteTransform(true);
            Transformer = null;
            ClearAdorner();
        }
    }
}
