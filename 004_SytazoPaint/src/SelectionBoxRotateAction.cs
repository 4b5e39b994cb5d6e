/*
 * Turns a drag on the selection box into a rotation of the selected elements through the slide's
 * Transformer. The drag start fixes the pivot from the first selected element's origin in slide
 * coordinates and may mark it with a dot adorner. Each delta passes the angle measured from the
 * drag start, and completion or cancel ends the transform and removes the adorner.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Sytazo.Mezzo.Extensions;
using Sytazo.Paint.Extensions;
using Sytazo.Paint.Shapes;
using Sytazo.Windows.Input;

namespace Sytazo.Paint {
  internal class SelectionBoxRotateAction : SelectionBoxAction {
    internal SelectionBoxRotateAction() {
      DragStarted += OnDragStarted;
      DragDelta += OnDragDelta;
      DragCompleted += OnDragCompleted;
      Canceled += OnCanceled;
    }

    private void OnDragStarted(object sender, DeviceInputDragEventArgs e) {
      _transformer = Transformer.GetTransformer(CurrentSlide);
      _transformer.StartTransform(SelectionOperator, TransformBehavior.Rotate, TransformStepKind.RelativeToOrigin);

      // 开始旋转(Dragging)的bounds
      var element = SelectedElements.First();

      // The pivot is a fraction of the element's bounds, scaled to local units, then mapped into
      // slide coordinates. For a 200 by 100 element with fractional origin (0.5, 0.5), the local
      // point is (100, 50).
      var elementBounds = element.Bounds;
      var rotation      = element.Rotation;
      var originSource  = element.LogicalOriginPoint;

      // 在容器内的原点
      var logicalOrigin = elementBounds.GetVisualOriginPoint(rotation, originSource);

      // 在容器内的旋转原点,容器内的坐标
      var contentOrigin = new Point(
                                    elementBounds.Width * logicalOrigin.X,
                                    elementBounds.Height * logicalOrigin.Y
                                   );

      // 旋转原点转换到slide中的坐标
      _origin = element.TranslatePoint(contentOrigin, CurrentSlide);

      if (element.ShowRotateOrigin) {
        AddAdorner(_origin);
      }
    }

    /// <summary>
    /// 旋转过程中，slide坐标的鼠标原点和拖动点
    /// </summary>
    private void OnDragDelta(object sender, DeviceInputDragEventArgs e) {
      // Both vectors start at the pivot, so the angle is the total turn since the drag began, not
      // since the last delta. Vector.AngleBetween gives signed degrees, e.g. (10, 0) to (0, 10)
      // yields 90.
      var baseVector     = e.OriginPosition - _origin;
      var targetVector   = e.Position - _origin;
      var rotation       = Vector.AngleBetween(baseVector, targetVector);
      // The pointer's current distance from the pivot is passed along with the angle.
      var rotationOrigin = (e.Position - _origin).Length;
      _transformer.PerformTransform(rotation, rotationOrigin);
    }

    private void OnDragCompleted(object sender, DeviceInputDragEventArgs e) {
      ClearAdorner();
      _transformer.CompleteTransform();
      _transformer = null;
    }

    private void AddAdorner(Point p) {
      var box     = SelectionBox;
      var fe      = (FrameworkElement)(object)box;
      var brush   = BrushCreator.Create(BrushStyle.RotateOrigin);
      // With no brush for this style no adorner is shown, and ClearAdorner then has nothing to
      // remove.
      if (brush == null) {
        return;
      }
      _slideLayer = AdornerLayer.GetAdornerLayer(CurrentSlide);
      _adorner    = new ShapeAdorner(CurrentSlide);
      var drawing = new DrawingVisual();

      using (var dc = drawing.RenderOpen()) {
        // Draws a dot 15 units wide centred on the pivot.
        dc.DrawEllipse(brush, null, p, 7.5, 7.5);
      }
      _adorner.AddVisual(drawing);
      _slideLayer.Add(_adorner);
    }

    private void ClearAdorner() {
      if (_adorner == null) {
        return;
      }
      _adorner.ClearValue();
      _slideLayer.Remove(_adorner);
    }

    private void OnCanceled(object sender, EventArgs e) {
      // Null-conditional because a cancel can arrive when no drag is in progress.
      _transformer?.CompleteTransform(cancel: true);
      _transformer = null;
      ClearAdorner();
    }

    private Point _origin;

    private Transformer _transformer;

    private ShapeAdorner _adorner;

    private AdornerLayer _slideLayer;
  }
}
