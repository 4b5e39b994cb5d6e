/*
 * Resizes the selected elements while a selection-box control point is dragged. At drag start it
 * reads the permitted transforms to choose between moving a proxy through the slide's Transformer
 * and scaling the real elements through the IElementManipulationAdapter attached to the associated
 * object, then starts the transform and records the starting bounds. Each drag delta either
 * forwards the offset to the Transformer or computes clamped bounds, an incremental uniform scale
 * and an anchor corner for the adapter. Completing or canceling ends the transform, notifies the
 * adapter and refreshes every selection operator on the slide.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Sytazo.Core;
using Sytazo.Linq;
using Sytazo.Mathematics;
using Sytazo.Windows.Input;

namespace Sytazo.Paint
{
    public class SelectionBoxTransformAction : SelectionBoxAction
    {
        /// <summary>
        /// 标识 Adapter 附加属性的 <see cref="DependencyProperty"/> 实例，当指定选择框控制点以 <see cref="Thumb"/> 模式变换时需要指定该附加属性。
        /// </summary>
        public static readonly DependencyProperty AdapterProperty =
            DependencyProperty.RegisterAttached("Adapter", typeof(IElementManipulationAdapter), typeof(SelectionBoxTransformAction), new PropertyMetadata(null));

        /// <summary>
        /// 选择框最小尺寸
        /// </summary>
        private static readonly Size MinSize = new Size(1, 1);

        /// <summary>
        /// 变换器，负责具体的变换逻辑。
        /// </summary>
        private Transformer _transformer;

        /// <summary>
        /// 适配器，将适配 RenderTransform 以外的变换参数格式。
        /// </summary>
        private IElementManipulationAdapter _adapter;

        /// <summary>
        /// 变换开始前的矩形。
        /// </summary>
        private Rect _originBounds;

        /// <summary>
        /// Bounds reached at the previous drag delta, starting equal to _originBounds; each step's
        /// scale is taken relative to it, so the adapter receives incremental factors.
        /// </summary>
        private Rect _lastBounds;

        /// <summary>
        /// 支持的变换方式。
        /// </summary>
        private PermittedTransforms _permitted;

        /// <summary>
        /// 是否需要使用代理控件进行变换。
        /// </summary>
        private bool _useProxy;

        /// <summary>
        /// False only when neither ScaleTransform nor CornerScale is permitted, in which case
        /// deltas carry a scale of 1.
        /// </summary>
        private bool _canScale;

        /// <summary>
        /// 设置附加属性 <see cref="AdapterProperty"/> 值，该值将作为指定选择框控制点以 <see cref="Thumb"/> 模式变换时需要指定该附加属性。
        /// </summary>
        /// <param name="element">当指定选择框控制点以 <see cref="Thumb"/> 模式变换时需要指定该附加属性的 <see cref="DependencyObject"/> 实例。</param>
        /// <param name="value">附加属性 <see cref="AdapterProperty"/> 值。</param>
        public static void SetAdapter(DependencyObject element, IElementManipulationAdapter value)
        {
            element.SetValue(AdapterProperty, value);
        }

        /// <summary>
        /// 返回附加属性 <see cref="AdapterProperty"/> 值，该值指定了选择框控制点以 <see cref="Thumb"/> 模式变换时需要指定的该附加属性的 <see cref="DependencyObject"/> 实例。
        /// </summary>
        /// <param name="element">附加属性 <see cref="AdapterProperty"/> 值。</param>
        /// <returns>当指定选择框控制点以 <see cref="Thumb"/> 模式变换时需要指定该附加属性的 <see cref="DependencyObject"/> 实例。</returns>
        public static IElementManipulationAdapter GetAdapter(DependencyObject element)
        {
            return (IElementManipulationAdapter)element.GetValue(AdapterProperty);
        }

        public SelectionBoxTransformAction()
        {
            DragStarted += OnDragStarted;
            DragDelta += OnDragDelta;
            DragCompleted += OnDragCompleted;
            Canceled += OnCanceled;
        }

        /// <summary>
        /// 获取或设置 <see cref="Transformer.StartTransform"/> 的调用参数。
        /// </summary>
        internal TransformBehavior Behavior { get; set; }

        private void OnDragStarted(object sender, DeviceInputDragEventArgs e)
        {
            // Read from the current selection on every drag start, and the branches below set
            // _useProxy and _canScale on every path, so no flags carry over from a previous drag.
            this._permitted = SelectedElements.GetPermittedTransform();

            if (SelectedElements.First().Settings().IsElementTransformEnabled && this._permitted.HasFlag(PermittedTransforms.ScaleTransform) == true)
            {
                this._useProxy = false;
            }

            // 当控制点支持边缩放时，直接使用实际控件进行变换
            if (this._permitted.HasFlag(PermittedTransforms.ScaleTransform))
            {
                this._useProxy = false;
                this._canScale = true;
            }
            // 当仅支持角控制点缩放时，若不存在旋转的控件，使用代理控件进行变换，否则直接使用实际控件
            else if (this._permitted.HasFlag(PermittedTransforms.CornerScale))
            {
                // Corner-only scaling uses the proxy when Nearly.Equals reports every selected
                // element's rotation as 0; a single rotated element switches to scaling the real
                // elements.
                this._useProxy = SelectedElements.All(x => Nearly.Equals(x.Rotation, 0.0));
                this._canScale = true;
            }
            // 当控件不支持变化时，也不进行操作
            else
            {
                this._useProxy = false;
                this._canScale = false;
            }

            this._transformer = Transformer.GetTransformer(CurrentSlide);
            // 如果存在多个相同选择操作器，为保证变换时其它选择操作器是不变色状态，此处选择调用无法取消的 StartTransform 方法
            this._transformer.StartTransform(this.SelectionOperator, this.Behavior, TransformStepKind.RelativeToOrigin, false);
            // The adapter comes from the attached property on AssociatedObject and is required;
            // this check runs after StartTransform has been called.
            this._adapter = GetAdapter(this.AssociatedObject);
            if (this._adapter == null)
            {
                throw new InvalidOperationException("当指定选择框控制点以 RenderTransform 模式变换时，需同时指定 Adapter 的附加属性。");
            }
            this._adapter.NotifyStarted(new TransformRoutedEventArgs(Transformer.TransformStartedEvent, CurrentSlide, SelectedElements, this.Behavior, TransformBehavior.Manipulate));

            // Captured after StartTransform; ExpandBounds and every scale ratio are measured
            // against these bounds.
            this._originBounds = this.SelectionOperator.Bounds;
            this._lastBounds = this._originBounds;
        }

        private void OnDragDelta(object sender, DeviceInputDragEventArgs e)
        {
            if (this._useProxy)
            {
                // Proxy mode forwards the offset from the drag origin, matching the
                // RelativeToOrigin step kind passed to StartTransform.
                this._transformer.PerformTransform(e.OffsetToOrigin);
                return;
            }

            Point center;
            var bounds = ExpandBounds(e.OffsetToOrigin);
            // The anchor is the corner opposite the dragged one; edge behaviors such as
            // ScaleLeftCenter reach default and return, so outside proxy mode only corner drags
            // change anything, even though ExpandBounds handles edges.
            switch (this.Behavior)
            {
                case TransformBehavior.ScaleTopLeft:
                    center = this._originBounds.BottomRight;
                    break;
                case TransformBehavior.ScaleTopRight:
                    center = this._originBounds.BottomLeft;
                    break;
                case TransformBehavior.ScaleBottomRight:
                    center = this._originBounds.TopLeft;
                    break;
                case TransformBehavior.ScaleBottomLeft:
                    center = this._originBounds.TopRight;
                    break;
                default:
                    return;
            }

            // Uniform scale: the larger axis factor of the new bounds divided by that of the last
            // bounds. Example: origin 100×50, last 120×50 (factor 1.2), new 150×60 (factor 1.5)
            // give 1.25, and 1.2 × 1.25 = 1.5 overall.
            var ratio = Math.Max(bounds.Width / this._originBounds.Width, bounds.Height / this._originBounds.Height) /
                        Math.Max(this._lastBounds.Width / this._originBounds.Width, this._lastBounds.Height / this._originBounds.Height); //circular scaling
            // No translation or rotation; the same ratio on both axes keeps the aspect ratio, and
            // 1 is used when scaling is not allowed.
            var delta = new ManipulationDelta(new Vector(), 0, this._canScale ? new Vector(ratio, ratio) : new Vector(1, 1), new Vector());

            // Updated before Apply so the next delta's ratio is relative to this step.
            this._lastBounds = bounds;
            // The adapter receives a function that transforms a bounds and rotation pair by delta
            // around center, and one that returns delta and center.
            this._adapter.Apply((bounds1, rotation) =>
            {
                Transformer.Transform(ref bounds1, ref rotation, delta, center);
                return Tuple.Create(bounds1, rotation);
            }, permitted => Tuple.Create(delta, center));
        }

        private void OnDragCompleted(object sender, DeviceInputDragEventArgs e)
        {
            this._transformer.CompleteTransform();

            this._adapter.NotifyCompleted();
            SlideSelectionExtensions.GetSelectionOperators(this.CurrentSlide).ForEach(x => x.OnSelectionUpdated());
            // Clearing the adapter marks the drag as finished, which OnCanceled checks.
            this._adapter = null;
        }

        private void OnCanceled(object sender, EventArgs e)
        {
            // Returns when no drag is in progress, so a cancel before any drag start or after
            // completion does nothing.
            if (this._adapter == null)
            {
                return;
            }

            // Passes true and a CancelReason to CompleteTransform, then does the same cleanup as
            // OnDragCompleted.
            this._transformer.CompleteTransform(true, Transformer.CancelReason.NormalOperate);
            this._adapter.NotifyCompleted();
            SlideSelectionExtensions.GetSelectionOperators(this.CurrentSlide).ForEach(x => x.OnSelectionUpdated());
            this._adapter = null;
        }

        /// <summary>
        /// Moves only the sides belonging to Behavior by the offset from the drag origin; left and
        /// top sides pass -offset, so dragging them outward (a negative offset) grows the box,
        /// while right and bottom pass offset directly.
        /// </summary>
        private Rect ExpandBounds(Vector offset)
        {
            switch (this.Behavior)
            {
                case TransformBehavior.ScaleLeftCenter:
                    // Clamps so the width never drops below MinSize: width 100 with offset.X 150
                    // becomes offset.X 99, leaving a width of 1.
                    if (this._originBounds.Width - offset.X < MinSize.Width)
                    {
                        offset.X = this._originBounds.Width - MinSize.Width;
                    }
                    return this._originBounds.Expand(-offset.X, 0, 0, 0);
                case TransformBehavior.ScaleTopLeft:
                    if (this._originBounds.Width - offset.X < MinSize.Width)
                    {
                        offset.X = this._originBounds.Width - MinSize.Width;
                    }
                    if (this._originBounds.Height - offset.Y < MinSize.Height)
                    {
                        offset.Y = this._originBounds.Height - MinSize.Height;
                    }
                    return this._originBounds.Expand(-offset.X, -offset.Y, 0, 0);
                case TransformBehavior.ScaleTopCenter:
                    if (this._originBounds.Height - offset.Y < MinSize.Height)
                    {
                        offset.Y = this._originBounds.Height - MinSize.Height;
                    }
                    return this._originBounds.Expand(0, -offset.Y, 0, 0);
                case TransformBehavior.ScaleTopRight:
                    // On the right side, a width plus offset.X below 1 is clamped so the width
                    // stays 1, e.g. width 100 with offset.X −150 becomes −99.
                    if (this._originBounds.Width + offset.X < MinSize.Width)
                    {
                        offset.X = MinSize.Width - this._originBounds.Width;
                    }
                    if (this._originBounds.Height - offset.Y < MinSize.Height)
                    {
                        offset.Y = this._originBounds.Height - MinSize.Height;
                    }
                    return this._originBounds.Expand(0, -offset.Y, offset.X, 0);
                case TransformBehavior.ScaleRightCenter:
                    if (this._originBounds.Width + offset.X < MinSize.Width)
                    {
                        offset.X = MinSize.Width - this._originBounds.Width;
                    }
                    return this._originBounds.Expand(0, 0, offset.X, 0);
                case TransformBehavior.ScaleBottomRight:
                    if (this._originBounds.Width + offset.X < MinSize.Width)
                    {
                        offset.X = MinSize.Width - this._originBounds.Width;
                    }
                    if (this._originBounds.Height + offset.Y < MinSize.Height)
                    {
                        offset.Y = MinSize.Height - this._originBounds.Height;
                    }
                    return this._originBounds.Expand(0, 0, offset.X, offset.Y);
                case TransformBehavior.ScaleBottomCenter:
                    if (this._originBounds.Height + offset.Y < MinSize.Height)
                    {
                        offset.Y = MinSize.Height - this._originBounds.Height;
                    }
                    return this._originBounds.Expand(0, 0, 0, offset.Y);
                case TransformBehavior.ScaleBottomLeft:
                    if (this._originBounds.Width - offset.X < MinSize.Width)
                    {
                        offset.X = this._originBounds.Width - MinSize.Width;
                    }
                    if (this._originBounds.Height + offset.Y < MinSize.Height)
                    {
                        offset.Y = MinSize.Height - this._originBounds.Height;
                    }
                    return this._originBounds.Expand(-offset.X, 0, 0, offset.Y);
            }

            // Only scale behaviors are handled; any other value asserts in debug builds and
            // returns the original bounds.
            Debug.Assert(false);
            return this._originBounds;
        }
    }
}
