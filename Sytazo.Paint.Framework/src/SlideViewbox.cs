/*
 * Scales and positions a single child inside the area this decorator is given, with optional Back
 * and Front layers laid over the scaled child's rectangle. The child lives in an internal
 * ContainerVisual whose ScaleTransform does the zooming, while the child is arranged at its
 * unscaled size. Scale, ScaleX, ScaleY, Offset and Fitting reuse the Board content properties and
 * are bound two-way to the ancestor Board when the owner is first resolved. ArrangeOverride
 * derives scale and offset from the fitting mode and writes them back, and an outside change
 * switches Fitting to ResizeFit unless it is Stretch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Sytazo.Diagnostics;
using Sytazo.Windows;
using Sytazo.Windows.Mathematics;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 专用于缩放演示文稿内容的视野框。
    /// </summary>
    public sealed class SlideViewbox : Decorator
    {
        /// <summary>
        /// Resolving the Board and creating the bindings happen on the first read of Value, which
        /// only BoardOffset does. A Lazy caches a factory exception, so that first read must come
        /// after the viewbox sits under a Board.
        /// </summary>
        private readonly Lazy<Board> _ownerLazy;

        /// <summary>
        /// 依赖属性: Scale
        /// </summary>
        public static readonly DependencyProperty ScaleProperty =
            Board.ContentScaleProperty.AddOwner(typeof(SlideViewbox),
                new FrameworkPropertyMetadata(1.0,
                    FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    ScaleOffsetPropertyChangedCallback));

        /// <summary>
        /// 依赖属性: ScaleX
        /// </summary>
        public static readonly DependencyProperty ScaleXProperty =
            Board.ContentScaleXProperty.AddOwner(typeof(SlideViewbox),
                new FrameworkPropertyMetadata(1.0,
                    FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    ScaleOffsetPropertyChangedCallback));

        /// <summary>
        /// 依赖属性: ScaleY
        /// </summary>
        public static readonly DependencyProperty ScaleYProperty =
            Board.ContentScaleYProperty.AddOwner(typeof(SlideViewbox),
                new FrameworkPropertyMetadata(1.0,
                    FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    ScaleOffsetPropertyChangedCallback));

        /// <summary>
        /// 依赖属性: Offset
        /// </summary>
        public static readonly DependencyProperty OffsetProperty =
            Board.ContentOffsetProperty.AddOwner(typeof(SlideViewbox),
                new FrameworkPropertyMetadata(default(Vector),
                    FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    ScaleOffsetPropertyChangedCallback));

        /// <summary>
        /// 依赖属性: Fitting
        /// </summary>
        public static readonly DependencyProperty FittingProperty =
            Board.ContentFittingProperty.AddOwner(typeof(SlideViewbox),
                new FrameworkPropertyMetadata(FittingMode.AutoFit,
                    FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        /// <summary>
        /// True while ChangeSelfState writes the properties, so ScaleOffsetPropertyChangedCallback
        /// does not take those writes for an outside zoom or pan.
        /// </summary>
        private bool _isManualScaling;
        /// <summary>
        /// Arrange size from the last ResizeFit or Stretch pass, (0,0) before one has run;
        /// comparing against it detects a resized container. AutoFit does not update it.
        /// </summary>
        private Size _lastFinalSize;

        [SuppressMessage("ReSharper", "RedundantCast")]
        private double Scale
        {
            get => (double)GetValue(ScaleProperty);
            set => SetValue(ScaleProperty, value);
        }

        [SuppressMessage("ReSharper", "RedundantCast")]
        private double ScaleX
        {
            get => (double)GetValue(ScaleXProperty);
            set => SetValue(ScaleXProperty, value);
        }

        [SuppressMessage("ReSharper", "RedundantCast")]
        private double ScaleY
        {
            get => (double)GetValue(ScaleYProperty);
            set => SetValue(ScaleYProperty, value);
        }

        public Vector Offset
        {
            get => (Vector)GetValue(OffsetProperty);
            set => SetValue(OffsetProperty, value);
        }

        private FittingMode Fitting
        {
            get => (FittingMode)GetValue(FittingProperty);
            set => SetValue(FittingProperty, value);
        }

        public SlideViewbox()
        {
            UseLayoutRounding = true;

            _ownerLazy = new Lazy<Board>(() =>
            {
                // 必须构造时向上迭代 Board
                Board board = this.VisualAncestor<Board>();
                if (board is null)
                {
                    throw new InvalidOperationException(typeof(SlideViewbox).FullName + " 只能放在 " +
                                                        typeof(Board).FullName + " 控件中。");
                }

                // Each binding targets a Board content property with this viewbox as source,
                // TwoWay, so a change on either side reaches the other; a Board-side change to
                // scale or offset then runs ScaleOffsetPropertyChangedCallback here.
                BindingOperations.SetBinding(board, Board.ContentScaleProperty, new Binding(ScaleProperty.Name)
                {
                    Source = this,
                    Mode = BindingMode.TwoWay
                });
                BindingOperations.SetBinding(board, Board.ContentScaleXProperty, new Binding(ScaleXProperty.Name)
                {
                    Source = this,
                    Mode = BindingMode.TwoWay
                });
                BindingOperations.SetBinding(board, Board.ContentScaleYProperty, new Binding(ScaleYProperty.Name)
                {
                    Source = this,
                    Mode = BindingMode.TwoWay
                });
                BindingOperations.SetBinding(board, Board.ContentOffsetProperty, new Binding(OffsetProperty.Name)
                {
                    Source = this,
                    Mode = BindingMode.TwoWay
                });
                BindingOperations.SetBinding(board, Board.ContentFittingProperty, new Binding(FittingProperty.Name)
                {
                    Source = this,
                    Mode = BindingMode.TwoWay
                });

                return board;
            });
        }

        private ContainerVisual _internalVisual;

        public Vector BoardOffset
        {
            get
            {
                // Position of this viewbox's origin in Board coordinates; a viewbox placed at
                // (20,30) inside the Board gives (20,30). Offset values are kept in this Board
                // space.
                Point offset = TranslatePoint(default, _ownerLazy.Value);
                return new Vector(offset.X, offset.Y);
            }
        }

        private ContainerVisual InternalVisual =>
            _internalVisual ?? (_internalVisual = CreateInternalVisual());

        private UIElement InternalChild
        {
            get
            {
                VisualCollection visualChildren = InternalVisual.Children;
                return visualChildren.Count == 0 ? null : visualChildren[0] as UIElement;
            }
            set
            {
                VisualCollection visualChildren = InternalVisual.Children;
                // Clearing first keeps the container at a single child when the child is replaced.
                if (visualChildren.Count != 0)
                {
                    visualChildren.Clear();
                }

                visualChildren.Add(value);
            }
        }

        private Transform InternalTransform
        {
            get => InternalVisual.Transform;
            set => InternalVisual.Transform = value;
        }

        private ContainerVisual CreateInternalVisual()
        {
            var visual = new ContainerVisual();
            // Registering the container as this decorator's visual child lets the child render
            // through it and its transform; VisualChildren reports it only while Child is not
            // null.
            AddVisualChild(visual);
            return visual;
        }

        /// <summary>
        /// Replaces Decorator's own storage: the child becomes a logical child of this viewbox but
        /// a visual child of the internal container. Setting an Equals-equal value does nothing.
        /// </summary>
        public override UIElement Child
        {
            get => InternalChild;
            set
            {
                UIElement child = InternalChild;
                if (!Equals(child, value))
                {
                    RemoveLogicalChild(child);
                    if (value != null)
                    {
                        AddLogicalChild(value);
                    }

                    InternalChild = value;
                    InvalidateMeasure();
                }
            }
        }

        /// <summary>
        /// 重写 VisualChildrenCount 属性。
        /// </summary>
        protected override int VisualChildrenCount => VisualChildren.Count();

        /// <summary>
        /// 重写 GetVisualChild(Int32) 方法。
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            // Indexes Back, the child container, then Front, skipping absent ones, so Back renders
            // below the child and Front above it; VisualChildrenCount counts the same sequence.
            return VisualChildren.ElementAt(index);
        }

        /// <summary>
        /// 重写 LogicalChildren 属性。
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
                    yield return InternalVisual;
                }

                if (Front != null)
                {
                    yield return Front;
                }
            }
        }

        /// <summary>
        /// 重写 MeasureOverride(Size) 方法。
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            if (Child != null)
            {
                var sizeForBackFront = availableSize;
                // The child is measured with unlimited space so DesiredSize is its natural,
                // unscaled size; invalidating first forces a new measure even though the
                // constraint never changes.
                Child.InvalidateMeasure();
                Child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                // Outside AutoFit, Back and Front are measured at the child's scaled size: desired
                // 800 by 600 at Scale 0.5 gives 400 by 300. In AutoFit they get the whole
                // available size.
                if (Fitting != FittingMode.AutoFit)
                {
                    double scale = Scale;
                    var desiredSize = Child.DesiredSize;
                    sizeForBackFront = new Size(desiredSize.Width * scale, desiredSize.Height * scale);
                }

                Back?.Measure(sizeForBackFront);
                Front?.Measure(sizeForBackFront);
            }

            // The viewbox asks for all available space, or for zero under an unbounded constraint;
            // the child's size never enters its own desired size.
            if (double.IsInfinity(availableSize.Width) || double.IsInfinity(availableSize.Height))
            {
                return (default);
            }

            return (availableSize);
        }

        /// <summary>
        /// 重写 ArrangeOverride(Size) 方法。
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            if (Child == null)
            {
                return finalSize;
            }

            var childSize = Child.DesiredSize;
            double desiredScale;
            double? desiredScaleX = null;
            double? desiredScaleY = null;
            Vector desiredOffset;

            // 针对无效值发出追踪提示
            void TraceArrangeIncorrect(string argumentMessage)
            {
                // Logs the bad rectangle with the local sizes and scales; arrange then continues
                // with the fallback rectangle.
                string startMessage =
                    $"在{nameof(SlideViewbox)}的{nameof(ArrangeOverride)}中，发现{argumentMessage}存在不合法的值\r\n当前局部变量\r\n";
                string localVariableMessages = $" {nameof(finalSize)}={finalSize} ; {nameof(childSize)}={childSize} ; " +
                                               $"{nameof(desiredScaleX)}={desiredScaleX} ; {nameof(desiredScaleY)}={desiredScaleY}";
                Diagnostics.Trace.Tracer.Error($"{startMessage} {nameof(desiredScale)}={desiredScale} ;{localVariableMessages}");
            }

            // A child measured as 0 by 0 is not arranged, so the scale divisions below never see 0
            // by 0.
            if (childSize == default)
            {
                return finalSize;
            }

            FittingMode fitting = Fitting;
            switch (fitting)
            {
                // Fits the whole child and centers it. Example: final size 1000 by 500, child 800
                // by 600: ratios 1.25 and 0.833 give scale 0.833, scaled child 666.7 by 500,
                // offset (166.7,0) plus BoardOffset.
                case FittingMode.AutoFit:
                    desiredScale = ComputeScaleFactor(finalSize, childSize);
                    desiredOffset = ComputeCenterOffset(finalSize, childSize, desiredScale);
                    ChangeSelfState(desiredScale, desiredOffset);
                    break;

                case FittingMode.ResizeFit:
                    // Keeps the current Scale and Offset unless the container size changed since
                    // the last pass.
                    desiredOffset = Offset;
                    if (_lastFinalSize != default && finalSize != _lastFinalSize)
                    {
                        // ratio is the fit scale at the old size. If Scale still matches it within
                        // 0.001 the view was fitted and is refitted to the new size; otherwise the
                        // current Scale stays. lastScale repeats the same computation.
                        double ratio = ComputeScaleFactor(_lastFinalSize, childSize);
                        desiredScale = Nearly.Equals(ratio, Scale, 0.001) ? ComputeScaleFactor(finalSize, childSize) : Scale;

                        double lastScale = ComputeScaleFactor(_lastFinalSize, childSize);
                        double nowScaleAutofit = ComputeScaleFactor(finalSize, childSize);
                        // Recenters when the scale is below the fit scale at the new or old size,
                        // so the content is smaller than the view, or when the view was refitted;
                        // otherwise Scale and Offset keep their values.
                        if (desiredScale < nowScaleAutofit || desiredScale < lastScale ||
                            Nearly.Equals(ratio, Scale, 0.001))
                        {
                            desiredOffset = ComputeCenterOffset(finalSize, childSize, desiredScale);
                            ChangeSelfState(desiredScale, desiredOffset);
                        }
                    }
                    else
                    {
                        // Same size or first pass: ScaleX and ScaleY follow Scale, as this mode
                        // scales uniformly. These writes bypass ChangeSelfState, so the callback
                        // runs, but it only sets Fitting to ResizeFit again.
                        desiredScale = Scale;
                        ScaleX = Scale;
                        ScaleY = Scale;
                    }

                    InternalTransform = new ScaleTransform(Scale, Scale);
                    _lastFinalSize = finalSize;
                    break;

                // Each axis is scaled separately; Fitting stays Stretch because the callback
                // ignores changes in this mode.
                case FittingMode.Stretch:
                    desiredOffset = Offset;

                    if (finalSize != _lastFinalSize)
                    {
                        // Recomputed only when the size changed. Example: final 1000 by 500, child
                        // 800 by 600 gives ScaleX 1.25, ScaleY 0.833 and Scale 0.833; the zero
                        // offset becomes minus BoardOffset below, placing the content at the
                        // Board's origin.
                        var computeResult = ComputeScaleFactorXY(finalSize, childSize);
                        (desiredScale, desiredScaleX, desiredScaleY) = computeResult;
                        desiredOffset = default; // 使用默认偏移
                        ChangeSelfState(desiredScale, desiredScaleX.Value, desiredScaleY.Value, desiredOffset);
                    }
                    else
                    {
                        // Same size: ScaleX and ScaleY keep whatever values they hold, and Scale
                        // is reset to the smaller of them.
                        Scale = Math.Min(ScaleX, ScaleY);
                        desiredScale = Scale;
                        desiredScaleX = ScaleX;
                        desiredScaleY = ScaleY;
                    }

                    _lastFinalSize = finalSize; // 不要忘了更新最后大小
                    break;

                default:
                    desiredScale = Scale;
                    desiredOffset = Offset;
                    break;
            }

            // Offset is in Board coordinates; subtracting BoardOffset turns it into local arrange
            // coordinates. With BoardOffset (20,30), the AutoFit offset (186.7,30) becomes
            // (166.7,0).
            desiredOffset -= BoardOffset;
            // Uniform modes leave ScaleX and ScaleY null, so both take Scale.
            desiredScaleX ??= desiredScale;
            desiredScaleY ??= desiredScale;

            var desiredBounds =
                new Rect(desiredOffset.X, desiredOffset.Y, childSize.Width * desiredScaleX.Value,
                    childSize.Height * desiredScaleY.Value);
            desiredBounds = desiredBounds.MoveToRound();
            var childBounds = desiredBounds;
            // Rect.Scale multiplies position and size, giving the child's rectangle in unscaled
            // units that the container transform maps back; (250,0,500,500) at scale 0.5 becomes
            // (500,0,1000,1000).
            childBounds.Scale(1 / desiredScaleX.Value, 1 / desiredScaleY.Value);

            InternalTransform = new ScaleTransform(desiredScaleX.Value, desiredScaleY.Value);

            // Board.DefaultSlideSize at the origin replaces any rectangle with a NaN or infinite
            // size; a bad child rectangle resets both so all layers share the fallback.
            var defaultArrangeBounds = new Rect(default, Board.DefaultSlideSize);
            if (!CheckArrangeRectCorrect(desiredBounds))
            {
                TraceArrangeIncorrect($"{nameof(desiredBounds)}={desiredBounds}");
                desiredBounds = defaultArrangeBounds;
            }

            if (!CheckArrangeRectCorrect(childBounds))
            {
                TraceArrangeIncorrect($"{nameof(childBounds)}={childBounds}");
                desiredBounds = defaultArrangeBounds;
                childBounds = defaultArrangeBounds;
            }

            // Back and Front receive the scaled rectangle directly, while the child gets the
            // unscaled one inside the scaled container, so all three cover the same area on
            // screen.
            Back?.Arrange(desiredBounds);
            Child.Arrange(childBounds);
            Front?.Arrange(desiredBounds);

            return finalSize;
        }

        private static bool CheckArrangeRectCorrect(Rect rect)
        {
            return !double.IsNaN(rect.Width) && !double.IsInfinity(rect.Width) && !double.IsNaN(rect.Height) && !double.IsInfinity(rect.Height);
        }

        /// <summary>
        /// Writes each value only when it differs beyond a tolerance, 1e-4 for scales and 0.1 for
        /// the offset, so an arrange that lands on nearly the same values changes no property,
        /// updates no binding and does not invalidate measure again.
        /// </summary>
        private void ChangeSelfState(double ratio, Vector offset)
        {
            _isManualScaling = true;

            if (!Nearly.Equals(ratio, Scale, 1e-4))
            {
                Scale = ratio;
            }

            if (!Nearly.Equals(ratio, ScaleX, 1e-4))
            {
                ScaleX = ratio;
            }

            if (!Nearly.Equals(ratio, ScaleY, 1e-4))
            {
                ScaleY = ratio;
            }

            if (!Nearly.Equals(offset, Offset, 1e-1))
            {
                Offset = offset;
            }

            _isManualScaling = false;
        }

        private void ChangeSelfState(double ratio, double ratioX, double ratioY, Vector offset)
        {
            _isManualScaling = true;

            if (!Nearly.Equals(ratio, Scale, 1e-4))
            {
                Scale = ratio;
            }

            if (!Nearly.Equals(ratioX, ScaleX, 1e-4))
            {
                ScaleX = ratioX;
            }

            if (!Nearly.Equals(ratioY, ScaleY, 1e-4))
            {
                ScaleY = ratioY;
            }

            if (!Nearly.Equals(offset, Offset, 1e-1))
            {
                Offset = offset;
            }

            _isManualScaling = false;
        }

        #region Compute

        /// <summary>
        /// 缩放比，适用于 <see cref="F:Sytazo.Paint.Framework.FittingMode.AutoFit" />。
        /// </summary>
        public double AutoFitScaleFactor => ComputeScaleFactor(DesiredSize, Child.DesiredSize);

        /// <summary>
        /// 当前位置的显示在中央的偏移量。
        /// </summary>
        /// <seealso cref="F:Sytazo.Paint.Framework.SlideViewbox.AutoFitCenterOffset" />
        public Vector AutoCenterOffset => ComputeCenterOffset(DesiredSize, Child.DesiredSize, Scale);

        /// <summary>
        /// 缩放到最佳状态的显示在中央的偏移量。
        /// </summary>
        /// <seealso cref="F:Sytazo.Paint.Framework.SlideViewbox.AutoCenterOffset" />
        /// <seealso cref="F:Sytazo.Paint.Framework.SlideViewbox.AutoFitScaleFactor" />
        public Vector AutoFitCenterOffset => ComputeCenterOffset(DesiredSize, Child.DesiredSize, AutoFitScaleFactor);


        /// <summary>
        /// 获取指定缩放比下使显示结果居中的偏移量。
        /// </summary>
        /// <param name="scale">缩放比。</param>
        public Vector GetAutoCenterOffset(double scale) => ComputeCenterOffset(DesiredSize, Child.DesiredSize, scale);

        /// <summary>
        /// 计算最佳缩放比。
        /// </summary>
        private static double ComputeScaleFactor(Size availableSize, Size contentSize)
        {
            // The smaller axis ratio lets the whole content fit; a result of zero or below falls
            // back to 1, while a NaN from 0 divided by 0 passes through because the comparison is
            // false.
            double scaleX = availableSize.Width / contentSize.Width;
            double scaleY = availableSize.Height / contentSize.Height;
            double retFactor = Math.Min(scaleX, scaleY);
            return retFactor <= 0 ? 1 : retFactor;
        }

        private static (double scale, double scaleX, double scaleY) ComputeScaleFactorXY(Size availableSize,
            Size contentSize)
        {
            // scaleX and scaleY are returned unclamped and may be 0 or infinite; only the combined
            // scale gets the fallback to 1.
            double scaleX = availableSize.Width / contentSize.Width;
            double scaleY = availableSize.Height / contentSize.Height;
            double scale = Math.Min(scaleX, scaleY);
            scale = scale <= 0 ? 1 : scale;

            return (scale, scaleX, scaleY);
        }

        /// <summary>
        /// 计算使显示结果居中的偏移量。
        /// </summary>
        /// <remarks>
        /// <para>若可用宽度小于显示宽度，则结果偏移量X轴为正数。</para>
        /// <para>若可用高度小于显示高度，则结果偏移量Y轴为正数。</para>
        /// </remarks>
        private Vector ComputeCenterOffset(Size availableSize, Size contentSize, double scaleFactor)
        {
            // Half the leftover space on each axis, plus BoardOffset to express it in Board
            // coordinates. With width 1000 and content 800 at scale 1.5 the X offset is -100, so
            // larger content gets a negative offset.
            double offsetX = (availableSize.Width - (contentSize.Width * scaleFactor)) / 2;
            double offsetY = (availableSize.Height - (contentSize.Height * scaleFactor)) / 2;

            return new Vector(offsetX, offsetY) + BoardOffset;
        }

        #endregion

        #region StaticMembers

        /// <summary>
        /// 与 <see cref="Board.ContentScale"/> 绑定。
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void ScaleOffsetPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Any change to Scale, ScaleX, ScaleY or Offset not made by ChangeSelfState, such as a
            // zoom or pan through the Board bindings, switches Fitting to ResizeFit so the next
            // arrange keeps it instead of refitting; Stretch is left alone.
            var instance = (SlideViewbox)d;
            if (instance._isManualScaling || instance.Fitting == FittingMode.Stretch)
            {
                return;
            }

            instance.Fitting = FittingMode.ResizeFit;
        }

        private static void LayerPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (SlideViewbox)d;
            // Keeps Back and Front in the visual tree as direct children: the old layer is
            // detached and the new one attached, and null just removes.
            if (e.OldValue is Visual oldVisual)
            {
                instance.RemoveVisualChild(oldVisual);
            }
            if (e.NewValue is Visual newVisual)
            {
                instance.AddVisualChild(newVisual);
            }
        }

        #endregion

        #region 自定义依赖属性

        /// <summary>
        /// 依赖属性：Front。
        /// </summary>
        public static readonly DependencyProperty FrontProperty =
            DependencyProperty.Register(
                "Front",
                typeof(UIElement),
                typeof(SlideViewbox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure, LayerPropertyChangedCallback));

        /// <summary>
        /// 依赖属性：Back。
        /// </summary>
        public static readonly DependencyProperty BackProperty =
            DependencyProperty.Register(
                "Back",
                typeof(UIElement),
                typeof(SlideViewbox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure, LayerPropertyChangedCallback));

        /// <summary>
        /// Both layers are arranged to the scaled child rectangle but are not logical children of
        /// the viewbox.
        /// </summary>
        public UIElement Front { get => (UIElement)GetValue(FrontProperty); set => SetValue(FrontProperty, value); }
        public UIElement Back { get => (UIElement)GetValue(BackProperty); set => SetValue(BackProperty, value); }
        #endregion
    }
}
