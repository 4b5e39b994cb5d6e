/*
 * Scales the selection by dragging a handle whose meaning is set in SelectionBoxBehavior, driving
 * the slide's Transformer directly. Drag start opens the transform, each delta passes the total
 * pointer offset since drag start, and completion or cancel closes it and drops the Transformer
 * reference.
 */
using System;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    /// <summary>
    /// 通过鼠标拖动选择框控制器按比例缩放元素的动作。
    /// </summary>
    internal class SelectionBoxScaleAction : SelectionBoxAction
    {
        private Transformer transformer;

        internal SelectionBoxScaleAction()
        {
            DragStarted += OnDragStarted;
            DragDelta += OnDragDelta;
            DragCompleted += OnDragCompleted;
            Canceled += OnCanceled;
        }


        /// <summary>
        /// 获取或设置包含此方法的选择框控制点的语义。
        /// </summary>
        internal TransformBehavior SelectionBoxBehavior { get; set; }


        private void OnDragStarted(object sender, DeviceInputDragEventArgs e)
        {
            transformer = Transformer.GetTransformer(CurrentSlide);
            // RelativeToOrigin matches the OffsetToOrigin passed in OnDragDelta, so every step
            // restates the whole drag rather than an increment.
            transformer.StartTransform(SelectionOperator, SelectionBoxBehavior, TransformStepKind.RelativeToOrigin, false);
        }


        private void OnDragDelta(object sender, DeviceInputDragEventArgs e)
        {
            transformer.PerformTransform(e.OffsetToOrigin);
        }


        private void OnDragCompleted(object sender, DeviceInputDragEventArgs e)
        {
            transformer.CompleteTransform(false);
            transformer = null;
        }


        private void OnCanceled(object sender, EventArgs e)
        {
            // The null-conditional call means a cancel before any drag start, or after completion,
            // does nothing.
            transformer?.CompleteTransform(true);
            transformer = null;
        }
    }
}
