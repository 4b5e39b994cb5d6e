/*
 * Moves or resizes the selection when a selection-box handle is dragged, choosing one of two paths
 * at drag start. On the direct path the slide's Transformer receives the pointer offset since drag
 * start on each delta. On the other path the IElementManipulationAdapter attached to the handle
 * receives a uniform scale around the corner opposite the dragged one, and a performance collector
 * records UI delay. Both paths open the Transformer transform at start, close it on completion or
 * cancel, notify the adapter and refresh the slide's selection operators. Bounds captured at start
 * anchor all later size math.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Sytazo.Linq;
using Sytazo.Paint.Features.Settings;
using Sytazo.Paint.Features.Transformation.Manipulation;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Performance;
using Sytazo.Windows.Input;
using Sytazo.Windows.Mathematics;
using Vector = System.Windows.Vector;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    /// <summary>
    /// 通过鼠标拖动选择框控制器改变选择框元素位置或大小的动作。
    /// </summary>
    public class SelectionBoxTransformAction : SelectionBoxAction
    {
        /// <summary>
        /// 标识 Adapter 附加属性。
        /// </summary>
        public static readonly DependencyProperty AdapterProperty = DependencyProperty.RegisterAttached(
            "Adapter", typeof(IElementManipulationAdapter), typeof(SelectionBoxTransformAction),
            new PropertyMetadata(default(IElementManipulationAdapter)));


        /// <summary>
        /// 设置变换操作者。
        /// </summary>
        /// <param name="element">要设置的 <see cref="DependencyObject"/>。</param>
        /// <param name="value">要设置的 <see cref="IElementManipulationAdapter"/>。</param>
        public static void SetAdapter(DependencyObject element, IElementManipulationAdapter value)
        {
            element.SetValue(AdapterProperty, value);
        }


        /// <summary>
        /// 获取变换操作者。
        /// </summary>
        /// <param name="element">要获取的 <see cref="DependencyObject"/>。</param>
        /// <returns>指定 <see cref="DependencyObject"/> 上设置的 <see cref="IElementManipulationAdapter"/>。</returns>
        public static IElementManipulationAdapter GetAdapter(DependencyObject element)
        {
            return (IElementManipulationAdapter)element.GetValue(AdapterProperty);
        }

        /// <summary>
        /// Smallest width and height that ExpandBounds lets a resized box reach.
        /// </summary>
        private static readonly Size MinimumSize = new Size(1, 1);

        private Transformer transformer;
        private IElementManipulationAdapter adapter;
        /// <summary>
        /// bounds holds the selection bounds at drag start and stays fixed during the drag;
        /// _oldBounds holds the box from the previous delta, used to turn the cumulative size into
        /// a per-step factor.
        /// </summary>
        private Rect bounds;
        private Rect _oldBounds;
        private IContinuousProgressPerformanceCollector _performanceCollector;
        /// <summary>
        /// True selects the direct Transformer path in OnDragDelta; false selects the adapter path
        /// with performance collection.
        /// </summary>
        private bool _onlyNonStrokeMedias;
        private bool _scalePermitted;


        public SelectionBoxTransformAction()
        {
            DragStarted += OnDragStarted;
            DragDelta += OnDragDelta;
            DragCompleted += OnDragCompleted;
            Canceled += OnCanceled;
        }


        internal TransformBehavior Behavior { get; set; }


        private void OnDragStarted(object sender, DeviceInputDragEventArgs e)
        {
            // The combined permissions of the whole selection decide whether scaling is allowed at
            // all.
            var permitted = SelectedElements.GetPermittedTransform();

            var nonStrokeMediaWithRenderOption =
                SelectedElements.Select(x => x.GetPermittedTransform())
                                .Any(x => x.HasFlag(PermittedTransforms.ScaleTransform));
            // Rotation counts as zero within 1e-05; allRotated is true only if every element is
            // rotated.
            var allRotated = SelectedElements.All(x => !Nearly.Equals(x.Rotation, 0, 1e-05));
            _scalePermitted = permitted.HasFlag(PermittedTransforms.FullScale) ||
                              permitted.HasFlag(PermittedTransforms.ScaleTransform);
            // The direct transformer path is used only if scaling is permitted, no element reports
            // ScaleTransform itself, and not all elements are rotated.
            _onlyNonStrokeMedias = _scalePermitted && !(nonStrokeMediaWithRenderOption || allRotated);
            // Turning element transform off in the first element's board settings forces the
            // direct path, whatever the checks above found.
            _onlyNonStrokeMedias = !SelectedElements.First().GetSettings<ElementBoardSettings>().
                                IsElementTransformEnabled || _onlyNonStrokeMedias;

            if (!_onlyNonStrokeMedias)
            {
                // Started only for the adapter path, which is why ending it in completion and
                // cancel is null-conditional.
                _performanceCollector = UIPerformance.GetPerformanceCollector(SelectedElements.First()).
                                    StartElementOperations("Transform", "Transform", SelectedElements);
            }


            transformer = Transformer.GetTransformer(CurrentSlide);
            // Opened on both paths, so completion and cancel can always close it.
            transformer.StartTransform(SelectionOperator, Behavior, TransformStepKind.RelativeToOrigin, false);

            // 开始对图形进行变换。
            adapter = GetAdapter(AssociatedObject);
            if (adapter == null)
            {
                throw new InvalidOperationException("当指定选择框控制点以 RenderTransform 模式变换时，需同时指定 Adapter 的附加属性。");
            }

            adapter.NotifyStarted(new TransformRoutedEventArgs(Transformer.TransformStartedEvent,
                                                               CurrentSlide, SelectedElements,
                                                               Behavior, Behavior));

            // _oldBounds starts equal to bounds, so the first delta's factor is measured against
            // the start box.
            bounds = SelectionOperator.Bounds;
            _oldBounds = bounds;
        }


        private void OnDragDelta(object sender, DeviceInputDragEventArgs e)
        {
            // Direct path: the Transformer recomputes from the total offset since drag start.
            if (_onlyNonStrokeMedias)
            {
                transformer.PerformTransform(e.OffsetToOrigin);
                return;
            }

            _performanceCollector?.CollectUIDelay(DispatcherPriority.Background);

            // innerBounds is the start box resized by the whole offset, clamped to the minimum
            // size.
            var innerBounds = ExpandBounds(e.OffsetToOrigin);
            Point center;
            // The anchor is the start box's corner opposite the dragged one. Edge-center handles
            // return here, so on this path they send nothing to the adapter.
            switch (Behavior)
            {
                case TransformBehavior.ScaleTopLeft:
                    center = bounds.BottomRight;
                    break;
                case TransformBehavior.ScaleTopRight:
                    center = bounds.BottomLeft;
                    break;
                case TransformBehavior.ScaleBottomRight:
                    center = bounds.TopLeft;
                    break;
                case TransformBehavior.ScaleBottomLeft:
                    center = bounds.TopRight;
                    break;

                case TransformBehavior.ScaleTopCenter:
                case TransformBehavior.ScaleLeftCenter:
                case TransformBehavior.ScaleRightCenter:
                case TransformBehavior.ScaleBottomCenter:
                default:
                    return;
            }

            // s is this step's size factor divided by the previous step's, each the larger of the
            // width and height ratios to the start box; e.g. start 100x50, first box 120x60 gives
            // 1.2/1 = 1.2, next box 150x75 gives 1.5/1.2 = 1.25, and 1.2 × 1.25 = 1.5 matches the
            // total. Equal x and y factors keep the aspect ratio.
            var s = Math.Max(innerBounds.Width / bounds.Width, innerBounds.Height / bounds.Height) /
                Math.Max(_oldBounds.Width / bounds.Width, _oldBounds.Height / bounds.Height);
            // Without scale permission the delta carries (1, 1) and leaves the size unchanged.
            var delta = new ManipulationDelta(default, 0, _scalePermitted ? new Vector(s, s) : new Vector(1, 1), default);
            // Stored only after s is computed, so the next delta divides by this step's factor.
            _oldBounds = innerBounds;

            // As in the rotate action, the adapter gets a function that scales a bounds/rotation
            // pair around the anchor, and the delta with that anchor.
            adapter.Apply((b, rotation) =>
            {
                Transformer.Transform(ref b, ref rotation, delta, center);
                return Tuple.Create(b, rotation);
            }, permitted => Tuple.Create(delta, center));
        }


        private void OnDragCompleted(object sender, DeviceInputDragEventArgs e)
        {
            _performanceCollector?.End();
            _performanceCollector = null;

            transformer.CompleteTransform(false);
            adapter.NotifyCompleted();
            // Selection operators recompute from the transformed elements; clearing adapter makes
            // a later cancel return early.
            CurrentSlide.GetSelectionOperators().ForEach(x => x.OnSelectionUpdated());
            adapter = null;
        }


        private void OnCanceled(object sender, EventArgs e)
        {
            // No drag is open, because adapter is set at drag start and cleared when a drag
            // completes or cancels.
            if (adapter is null)
            {
                return;
            }

            _performanceCollector?.End();
            _performanceCollector = null;

            // Passes true, where completion passes false.
            transformer.CompleteTransform(true);
            adapter.NotifyCompleted();
            CurrentSlide.GetSelectionOperators().ForEach(x => x.OnSelectionUpdated());
            adapter = null;
        }


        /// <summary>
        /// Builds the box for the dragged handle from the start bounds and the total offset. For
        /// each edge the handle moves, the offset is clamped so the resulting dimension stays at
        /// least MinimumSize; left and top sides get the negated offset, right and bottom sides get
        /// the offset itself.
        /// </summary>
        private Rect ExpandBounds(Vector offset)
        {
            switch (Behavior)
            {
                case TransformBehavior.ScaleLeftCenter:
                    // e.g. width 100 with the left edge dragged 150 to the right: 100 - 150 is
                    // below 1, so offset.X becomes 99 and -99 goes to the left side.
                    if (bounds.Width - offset.X < MinimumSize.Width)
                    {
                        offset.X = bounds.Width - MinimumSize.Width;
                    }

                    return bounds.Expand(-offset.X, 0, 0, 0);
                case TransformBehavior.ScaleTopLeft:
                    if (bounds.Width - offset.X < MinimumSize.Width)
                    {
                        offset.X = bounds.Width - MinimumSize.Width;
                    }

                    if (bounds.Height - offset.Y < MinimumSize.Height)
                    {
                        offset.Y = bounds.Height - MinimumSize.Height;
                    }

                    return bounds.Expand(-offset.X, -offset.Y, 0, 0);
                case TransformBehavior.ScaleTopCenter:
                    if (bounds.Height - offset.Y < MinimumSize.Height)
                    {
                        offset.Y = bounds.Height - MinimumSize.Height;
                    }

                    return bounds.Expand(0, -offset.Y, 0, 0);
                case TransformBehavior.ScaleTopRight:
                    // On a right side the offset adds to the width, so the clamp is reversed;
                    // width 100 with offset.X of -150 gives -50, so offset.X becomes -99.
                    if (bounds.Width + offset.X < MinimumSize.Width)
                    {
                        offset.X = MinimumSize.Width - bounds.Width;
                    }

                    if (bounds.Height - offset.Y < MinimumSize.Height)
                    {
                        offset.Y = bounds.Height - MinimumSize.Height;
                    }

                    return bounds.Expand(0, -offset.Y, offset.X, 0);
                case TransformBehavior.ScaleRightCenter:
                    if (bounds.Width + offset.X < MinimumSize.Width)
                    {
                        offset.X = MinimumSize.Width - bounds.Width;
                    }

                    return bounds.Expand(0, 0, offset.X, 0);
                case TransformBehavior.ScaleBottomRight:
                    if (bounds.Width + offset.X < MinimumSize.Width)
                    {
                        offset.X = MinimumSize.Width - bounds.Width;
                    }

                    if (bounds.Height + offset.Y < MinimumSize.Height)
                    {
                        offset.Y = MinimumSize.Height - bounds.Height;
                    }

                    return bounds.Expand(0, 0, offset.X, offset.Y);
                case TransformBehavior.ScaleBottomCenter:
                    if (bounds.Height + offset.Y < MinimumSize.Height)
                    {
                        offset.Y = MinimumSize.Height - bounds.Height;
                    }

                    return bounds.Expand(0, 0, 0, offset.Y);
                case TransformBehavior.ScaleBottomLeft:
                    if (bounds.Width - offset.X < MinimumSize.Width)
                    {
                        offset.X = bounds.Width - MinimumSize.Width;
                    }

                    if (bounds.Height + offset.Y < MinimumSize.Height)
                    {
                        offset.Y = MinimumSize.Height - bounds.Height;
                    }

                    return bounds.Expand(-offset.X, 0, 0, offset.Y);
                default:
                    // Rotate and any other non-scale behavior leave the start box unchanged.
                    return bounds;
            }
        }
    }
}
