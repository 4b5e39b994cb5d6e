/*
 * Hosts a slide inside a Board and draws it under a scale transform, with optional Back and Front
 * layers arranged over the slide's on-screen rectangle. Scale, Offset and Fitting reuse the
 * board's content properties and are bound two-way to the ancestor Board the first time the board
 * is needed. In AutoFit mode each arrange computes a scale that fits the content and an offset
 * that centres it. Any outside change to Scale or Offset switches to ResizeFit, which keeps those
 * values unless the space changes while the content was fitted. The child sits in an inner
 * ContainerVisual whose transform does the scaling, while Back and Front are arranged directly in
 * display coordinates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Sytazo.Mathematics;
using Sytazo.Windows;

namespace Sytazo.Paint
{
    /// <summary>
    /// 表示 <see cref="Slide"/> 的自动呈现容器。
    /// </summary>
    public sealed class SlideViewbox : Decorator
    {
        #region 依赖项属性。

        /// <summary>
        /// 标识 Scale 依赖属性。
        /// </summary>
        public static readonly DependencyProperty ScaleProperty =
            Board.ContentScaleProperty.AddOwner
            (
                typeof(SlideViewbox),
                new FrameworkPropertyMetadata(1D, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    ScaleOffsetPropertyChangedCallback)
            );

        /// <summary>
        /// 标识 Offset 依赖属性。
        /// </summary>
        public static readonly DependencyProperty OffsetProperty =
            Board.ContentOffsetProperty.AddOwner
            (
                typeof(SlideViewbox),
                new FrameworkPropertyMetadata(new Vector(), FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    ScaleOffsetPropertyChangedCallback)
            );

        /// <summary>
        /// 标识 Fitting 依赖属性。
        /// </summary>
        public static readonly DependencyProperty FittingProperty =
            Board.ContentFittingProperty.AddOwner
            (
                typeof(SlideViewbox),
                new FrameworkPropertyMetadata(FittingMode.AutoFit, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
            );

        /// <summary>
        /// 标识 Front 依赖属性。
        /// </summary>
        public static readonly DependencyProperty FrontProperty =
            DependencyProperty.Register(nameof(Front), typeof(UIElement), typeof(SlideViewbox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure, LayerPropertyChangedCallback));

        /// <summary>
        /// 标识 Back 依赖属性。
        /// </summary>
        public static readonly DependencyProperty BackProperty =
            DependencyProperty.Register(nameof(Back), typeof(UIElement), typeof(SlideViewbox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure, LayerPropertyChangedCallback));
        #endregion

        #region 方法。

        /// <summary>
        /// 表示与 <see cref="SlideViewbox"/> 从属的 <see cref="Board"/> 对象。
        /// </summary>
        private readonly Lazy<Board> _boardLazy;

        /// <summary>
        /// 初始化 <see cref="SlideViewbox"/> 类的新实例。
        /// </summary>
        public SlideViewbox()
        {
            // The board is looked up on first access to Value rather than in the constructor,
            // since the viewbox has no visual parent yet when it is created. Lazy caches the
            // exception from its factory, so once an access fails outside a Board, later accesses
            // rethrow it.
            _boardLazy = new Lazy<Board>(() =>
            {
                Board board = this.VisualAncestor<Board>();
                if (board == null)
                {
                    throw new InvalidOperationException($"{typeof(SlideViewbox).FullName} 只能放在 {typeof(Board).FullName} 控件中。");
                }

                // 与从属画板绑定属性。
                BindingOperations.SetBinding(board, Board.ContentScaleProperty, new Binding(ScaleProperty.Name) { Source = this, Mode = BindingMode.TwoWay });
                // These bindings put the board's content properties under this viewbox as source,
                // two-way, so a change on either side reaches the other.
                BindingOperations.SetBinding(board, Board.ContentOffsetProperty, new Binding(OffsetProperty.Name) { Source = this, Mode = BindingMode.TwoWay });
                BindingOperations.SetBinding(board, Board.ContentFittingProperty, new Binding(FittingProperty.Name) { Source = this, Mode = BindingMode.TwoWay });
                return board;
            });
        }

        /// <summary>
        /// 获取当前 <see cref="SlideViewbox"/> 指定的区域与 <see cref="Board"/> 的偏移。
        /// 该属性能够获取在画板内部指定的区域于整个可视范围区域内的偏移。
        /// </summary>
        public Vector BoardOffset
        {
            get
            {
                // Gives the viewbox's top-left corner in board coordinates. Reading it forces the
                // board lookup.
                Point point = TranslatePoint(new Point(), _boardLazy.Value);
                return new Vector(point.X, point.Y);
            }
        }

        /// <summary>
        /// Created on first use and made a visual child then. It holds the slide so its Transform
        /// can scale the slide without touching the slide's own properties.
        /// </summary>
        private ContainerVisual _internalVisual;

        /// <summary>
        /// 获取内含容器。
        /// </summary>
        private ContainerVisual InternalVisual
        {
            get
            {
                if (_internalVisual == null)
                {
                    _internalVisual = new ContainerVisual();
                    AddVisualChild(_internalVisual);
                }
                return _internalVisual;
            }
        }

        /// <summary>
        /// 获取或设置内含子元素。
        /// </summary>
        private UIElement InternalChild
        {
            get
            {
                VisualCollection visual = InternalVisual.Children;
                if (visual.Count == 0)
                {
                    return null;
                }
                // Only the first visual counts as the child; the setter keeps at most one.
                return visual[0] as UIElement;
            }

            set
            {
                VisualCollection visual = InternalVisual.Children;
                if (visual.Count != 0)
                {
                    // Clears the previous child first, so the container holds only the new one.
                    visual.Clear();
                }
                visual.Add(value);
            }
        }

        /// <summary>
        /// 获取或设置内含容器的变换。
        /// </summary>
        private Transform InternalTransform
        {
            get
            {
                return InternalVisual.Transform;
            }
            set
            {
                InternalVisual.Transform = value;
            }
        }

        /// <summary>
        /// 获取或设置子元素。
        /// </summary>
        public override UIElement Child
        {
            get
            {
                return InternalChild;
            }
            set
            {
                UIElement previousChild = InternalChild;
                // Setting the same child again returns early, avoiding a logical remove and add.
                if (Equals(previousChild, value))
                {
                    return;
                }

                // The logical link moves here, while the visual link changes through
                // InternalChild.
                RemoveLogicalChild(previousChild);

                if (value != null)
                {
                    AddLogicalChild(value);
                }
                InternalChild = value;
                // A new child needs a new measure, which leads to a new arrange and a new scale.
                InvalidateMeasure();
            }
        }

        protected override int VisualChildrenCount
        {
            get
            {
                // Count and index both go through VisualChildren, so the order is Back, container,
                // Front, skipping absent parts. With no Back, index 0 is the container.
                return VisualChildren.Count();
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            return VisualChildren.ElementAt(index);
        }

        /// <summary>
        /// 获取 <see cref="SlideViewbox"/> 的逻辑子元素。
        /// </summary>
        protected override IEnumerator LogicalChildren
        {
            get
            {
                if (Child != null)
                {
                    yield return Child;
                }
            }
        }

        /// <summary>
        /// 获取 <see cref="SlideViewbox"/> 及其子元素的可视子元素。
        /// </summary>
        private IEnumerable<Visual> VisualChildren
        {
            get
            {
                if (Back != null)
                {
                    yield return Back;
                }

                if (Child != null)
                {
                    // The container, not the child, is the visual child here; the child is a
                    // visual child of the container.
                    yield return InternalVisual;
                }

                if (Front != null)
                {
                    yield return Front;
                }
            }
        }
        #endregion

        #region 布局实现。

        /// <summary>
        /// 当实现时，测量可用空间并添加任何自定义布局行为。
        /// </summary>
        /// <param name="availableSize">对元素大小的建议值。</param>
        /// <returns>返回测量之后的值。</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // With no child, an infinite direction measures to 0 and a finite one is taken in
            // full.
            if (Child == null) return new Size(double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width,
                double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height);

            Size finalSize = availableSize;

            Child.InvalidateMeasure();
            // Unlimited space lets DesiredSize be the child's natural size, which the scale is
            // computed from. InvalidateMeasure forces this even when the child is not marked
            // dirty.
            Child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

            // 当缩放模式为可变尺寸大小时，需要创建子控件在视觉空间上的大小。
            if (Fitting != FittingMode.AutoFit)
            {
                // Outside AutoFit the layers are measured at the child's scaled size. For example,
                // a 1000×500 child at Scale 0.5 gives 500×250. In AutoFit they get the full
                // available size.
                double currentScale = Scale;
                finalSize = new Size(Child.DesiredSize.Width * currentScale, Child.DesiredSize.Height * currentScale);
            }

            Back?.Measure(finalSize);
            Front?.Measure(finalSize);
            // A finite direction is taken in full. An infinite one takes the child's size at the
            // current Scale.
            return new Size(
                double.IsInfinity(availableSize.Width) ? Child.DesiredSize.Width * Scale : availableSize.Width,
                double.IsInfinity(availableSize.Height) ? Child.DesiredSize.Height * Scale : availableSize.Height);
        }

        /// <summary>
        /// 记录布局发生时的大小，以便当可用空间区域变化时呈现应有的变化。
        /// </summary>
        private Size _lastArrangeSize;

        /// <summary>
        /// 用于协调当前状态改变都必须同时进行布局更新。
        /// </summary>
        private bool _isLayoutUpdating;

        /// <summary>
        /// 当实现时，布置元素及其子级。
        /// </summary>
        /// <param name="finalSize">用于布置 <see cref="Decorator"/> 及其子级的区域。</param>
        /// <returns>返回布局之后的值。</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            if (Child == null)
            {
                return finalSize;
            }

            // 开始布局。
            Size contentSize = Child.DesiredSize;
            // 没有需要呈现的内容。
            if (contentSize == default(Size))
            {
                // A 0×0 child leaves the transform and layers as they were, and avoids dividing by
                // zero in the scale computation.
                return finalSize;
            }

            // 内容缩放的比例因子。
            double scaleFactor;
            // 内容区域的偏移量。
            Vector offsetFactor;

            switch (Fitting)
            {
                // 可以根据容器的变化自动适配。
                case FittingMode.AutoFit:
                    {
                        // For example, 800×600 of space and 1600×900 of content give min(0.5,
                        // 0.667) = 0.5, and a centred offset of (0, 75) plus BoardOffset.
                        scaleFactor = ComputeScaleFactor(finalSize, contentSize);
                        offsetFactor = ComputeCenterOffset(finalSize, contentSize, scaleFactor);
                        // Writes Scale and Offset with _isLayoutUpdating set, so the change
                        // callback does not switch the mode to ResizeFit.
                        ChangeSelfState(scaleFactor, offsetFactor);
                        break;
                    }

                // 保留 ScaleFactor 与 OffsetFactor。
                case FittingMode.ResizeFit:
                    {
                        // Refitting is considered only after a first arrange and only when the
                        // space actually changed. Otherwise the stored Scale and Offset are kept.
                        if (_lastArrangeSize != default(Size) && finalSize != _lastArrangeSize)
                        {
                            double beforeLastRefitFactor = ComputeScaleFactor(_lastArrangeSize, contentSize);
                            // If Scale still matches the fit for the previous size within 0.001,
                            // the content is treated as fitted and refits to the new size;
                            // otherwise the user's Scale is kept.
                            scaleFactor = Nearly.Equals(beforeLastRefitFactor, Scale, epsilon: 0.001) ?
                                ComputeScaleFactor(finalSize, contentSize) : Scale;
                            double minScaleFactor = ComputeScaleFactor(_lastArrangeSize, contentSize);
                            double maxScaleFactor = ComputeScaleFactor(finalSize, contentSize);
                            // Recentres when the scale is below the fit for the new or old size,
                            // or when the content was fitted; a larger, zoomed-in scale keeps its
                            // offset. For example, with an old fit of 0.5, a new fit of 0.6 and
                            // Scale 0.55, 0.55 is below 0.6, so the view is recentred at 0.55.
                            if (scaleFactor < maxScaleFactor || scaleFactor < minScaleFactor || Nearly.Equals(beforeLastRefitFactor, Scale, epsilon: 0.001))
                            {
                                offsetFactor = ComputeCenterOffset(finalSize, contentSize, scaleFactor);
                                ChangeSelfState(scaleFactor, offsetFactor);
                            }
                            else
                            {
                                offsetFactor = Offset;
                            }
                        }
                        else
                        {
                            scaleFactor = Scale;
                            offsetFactor = Offset;
                        }
                        InternalTransform = new ScaleTransform(Scale, Scale);
                        // Remembered so the next arrange can tell whether the space changed.
                        _lastArrangeSize = finalSize;
                        break;
                    }

                default:
                    {
                        // Any other mode uses the stored Scale and Offset as they are.
                        scaleFactor = Scale;
                        offsetFactor = Offset;
                        break;
                    }
            }

            // 画板偏移改为内部偏移。
            offsetFactor -= BoardOffset;
            // 触发重新布局操作。
            InternalTransform = new ScaleTransform(scaleFactor, scaleFactor);

            // 包含有缩放比例的矩形。
            Rect displayRect = new Rect(offsetFactor.X, offsetFactor.Y, contentSize.Width * scaleFactor, contentSize.Height * scaleFactor);

            // 计算逻辑上的矩形坐标。
            Rect logicalRect = new Rect(offsetFactor.X / scaleFactor, offsetFactor.Y / scaleFactor, contentSize.Width, contentSize.Height);

            // 指定背景的布局将使用可视区域进行计算。
            Back?.Arrange(displayRect);
            // 指定子元素的区域使用的是逻辑区域。
            Child.Arrange(logicalRect);
            // 指定前景的布局将使用可视区域进行计算。
            Front?.Arrange(displayRect);
            // The child was arranged at offset divided by scale because the container's
            // ScaleTransform multiplies positions back. For example, (0, 75) at scale 0.5 becomes
            // (0, 150) in the child's space and shows at (0, 75), where the layers' display
            // rectangle starts.
            return finalSize;
        }

        /// <summary>
        /// 改变自身的状态。
        /// </summary>
        /// <param name="ratio">ScaleProperty 属性要设置的值。</param>
        /// <param name="offset">Offset 属性要设置的值。</param>
        private void ChangeSelfState(double ratio, Vector offset)
        {
            // The flag marks these writes as made by layout, so ScaleOffsetPropertyChangedCallback
            // leaves Fitting alone. Tolerances of 0.0001 for scale and 0.1 for offset skip writes
            // that would only nudge the value.
            _isLayoutUpdating = true;
            if (!Nearly.Equals(ratio, Scale, 0.0001))
            {
                Scale = ratio;
            }
            if (!Nearly.Equals(offset, Offset, epsilon: 0.1))
            {
                Offset = offset;
            }
            _isLayoutUpdating = false;
        }

        /// <summary>
        /// 获取适配大小的缩放比例因子。
        /// </summary>
        public double AutoFitScaleFactor
        {
            get
            {
                // Uses the viewbox's own DesiredSize as the space and needs a child, since it
                // reads Child.DesiredSize.
                return ComputeScaleFactor(DesiredSize, Child.DesiredSize);
            }
        }

        /// <summary>
        /// 获取当前位置缩放比例下的画板偏移量。
        /// </summary>
        public Vector AutoCenterOffset
        {
            get
            {
                // Centres the content at the current Scale rather than at the fitting one.
                return ComputeCenterOffset(DesiredSize, Child.DesiredSize, Scale);
            }
        }

        /// <summary>
        /// 获取适配大小的缩放比例下的画板偏移量。
        /// </summary>
        public Vector AutoFitCenterOffset
        {
            get
            {
                return ComputeCenterOffset(DesiredSize, Child.DesiredSize, AutoFitScaleFactor);
            }
        }

        /// <summary>
        /// 获取当前比例下的画板偏移量。
        /// </summary>
        /// <param name="scale">缩放比例因子。</param>
        /// <returns>返回缩放比例因子为 <paramref name="scale"/> 指定值时的偏移量。</returns>
        public Vector GetAutoCenterOffset(double scale)
        {
            // Lets a caller get the centred offset for a scale before applying it.
            return ComputeCenterOffset(DesiredSize, Child.DesiredSize, scale);
        }

        /// <summary>
        /// 获取适合大小时的比例因子。
        /// </summary>
        /// <returns>返回计算的比例因子。</returns>
        private static double ComputeScaleFactor(Size availableSize, Size contentSize)
        {
            // 取最小比例缩放。
            double scale1 = availableSize.Width / contentSize.Width;
            double scale2 = availableSize.Height / contentSize.Height;
            // The smaller ratio keeps the whole content inside the space; 800×600 for 1600×900
            // gives 0.5 and 0.667, so 0.5. A zero content dimension gives an infinite ratio.
            return Math.Min(scale1, scale2);
        }

        /// <summary>
        /// 获取以画布中心为原点的内容居中偏移量。
        /// </summary>
        /// <returns>计算后的 <see cref="Vector"/> 值。</returns>
        private Vector ComputeCenterOffset(Size availableSize, Size contentSize, double scaleFactor)
        {
            // 只有宽度或者高度收到缩放后，画板的总宽度在发生变化，因此计算画板中心坐标经行偏移操作。
            double horizontalMargin = (availableSize.Width - contentSize.Width * scaleFactor) / 2;
            // Half the leftover space on each axis. It goes negative when the scaled content is
            // larger, for example 1600 wide at scale 1 in 800 gives −400.
            double verticalMargin = (availableSize.Height - contentSize.Height * scaleFactor) / 2;
            // BoardOffset is added so the result is in board coordinates, the form stored in
            // Offset. ArrangeOverride subtracts it again before positioning.
            return new Vector(horizontalMargin, verticalMargin) + BoardOffset;
        }

        /// <summary>
        /// 获取或设置锁定的缩放比例。
        /// </summary>
        private double Scale
        {
            get
            {
                return (double)GetValue(ScaleProperty);
            }
            set
            {
                SetValue(ScaleProperty, value);
            }
        }

        /// <summary>
        /// 获取或设置锁定的偏移量。
        /// </summary>
        public Vector Offset
        {
            get
            {
                return (Vector)GetValue(OffsetProperty);
            }
            set
            {
                SetValue(OffsetProperty, value);
            }
        }

        /// <summary>
        /// 获取或设置锁定的布局模式。
        /// </summary>
        private FittingMode Fitting
        {
            get
            {
                return (FittingMode)GetValue(FittingProperty);
            }
            set
            {
                SetValue(FittingProperty, value);
            }
        }

        private static void ScaleOffsetPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SlideViewbox slidebox = (SlideViewbox)d;
            // Any Scale or Offset change not made by ChangeSelfState, including one coming through
            // the board binding, switches to ResizeFit so arranging keeps the new values.
            if (!slidebox._isLayoutUpdating) slidebox.Fitting = FittingMode.ResizeFit;
        }

        private static void LayerPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SlideViewbox slidebox = (SlideViewbox)d;
            Visual oldVisual = e.OldValue as Visual;
            // Front and Back become visual children of the viewbox directly, not of the container,
            // so they are not scaled. The old layer is removed before the new one is added.
            if (oldVisual != null) slidebox.RemoveVisualChild(oldVisual);
            Visual newVisual = e.NewValue as Visual;
            if (newVisual != null) slidebox.AddVisualChild(newVisual);
        }

        /// <summary>
        /// 获取或设置前景内容。
        /// </summary>
        public UIElement Front
        {
            get
            {
                return (UIElement)GetValue(FrontProperty);
            }
            set
            {
                SetValue(FrontProperty, value);
            }
        }

        /// <summary>
        /// 获取或设置背景内容。
        /// </summary>
        public UIElement Back
        {
            get
            {
                return (UIElement)GetValue(BackProperty);
            }
            set
            {
                SetValue(BackProperty, value);
            }
        }
        #endregion
    }
}
