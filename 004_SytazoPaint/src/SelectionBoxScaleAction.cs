/*
 * Drives a scale transform of the selection through the slide's Transformer over one drag: start,
 * one delta per move, then complete or cancel.
 */
using System;
using Sytazo.Windows.Input;

namespace Sytazo.Paint {
  internal class SelectionBoxScaleAction : SelectionBoxAction {
    internal SelectionBoxScaleAction() {
      DragStarted += OnDragStarted;
      DragDelta += OnDragDelta;
      DragCompleted += OnDragCompleted;
      Canceled += OnCanceled;
    }

    /// <summary>
    /// Holds the scaling behavior passed to StartTransform; it must be set before the drag starts.
    /// </summary>
    internal TransformBehavior SelectionBoxBehavior { get; set; }

    private void OnDragStarted(object sender, DeviceInputDragEventArgs e) {
      _transformer = Transformer.GetTransformer(CurrentSlide);
      _transformer.StartTransform(SelectionOperator, SelectionBoxBehavior, TransformStepKind.RelativeToOrigin);
    }

    private void OnDragDelta(object sender, DeviceInputDragEventArgs e) {
      // OffsetToOrigin is measured from the drag start, which matches the RelativeToOrigin step
      // kind.
      _transformer.PerformTransform(e.OffsetToOrigin);
    }

    private void OnDragCompleted(object sender, DeviceInputDragEventArgs e) {
      _transformer.CompleteTransform();
      _transformer = null;
    }

    private void OnCanceled(object sender, EventArgs e) {
      _transformer?.CompleteTransform(cancel: true);
      _transformer = null;
    }

    private Transformer _transformer;
  }
}
