namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    using Sytazo.Paint.Framework;

    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Media3D;

    /// <summary>
    /// 具有 3D 轴对齐包围盒的几何体.
    /// </summary>
    [Transform(PermittedTransforms.CornerScale | PermittedTransforms.Translate | PermittedTransforms.Rotate |
               PermittedTransforms.FlippingFlag)]
    public abstract class Geometry3DElement : Element, IPermittedTransform
    {
        #region 构造函数

        /// <summary>
        /// Subclasses supply the concrete geometry, fill logic and viewport.
        /// </summary>
        protected Geometry3DElement()
        {
        }

        #endregion
        /// <summary>
        /// 0：压扁  1：展开
        /// </summary>
        private int expandType;

        /// <summary>
        /// 动画的时间（展开过程或最大化过程）
        /// </summary>
        private Duration expandDuration = new Duration(TimeSpan.FromSeconds(2));

        /// <summary>
        /// Each subclass provides its own visual; hit testing and filling work on this geometry.
        /// </summary>
        public abstract GeometryVisual3D Geometry { get; }

        /// <summary>
        /// Returns whether a surface was found at the 2D point and filled.
        /// </summary>
        public abstract bool FillSurface(Brush brush, Point point);

        public abstract bool FillSurface(Brush brush, Model3D surface);

        public abstract bool FillSurface(SurfaceInfo surfaceInfo, Model3D surface);

        /// <summary>
        /// Returns whether an edge was found at the 2D point and filled.
        /// </summary>
        public abstract bool FillLine(Brush brush, Point point);

        public abstract bool FillLine(Brush brush, Line3DProjection line);

        #region 依赖属性部分代码

        #region DefaultGeometry3DSize

        /// <summary>
        /// 默认大小
        /// </summary>
        public static readonly Size3D DefaultGeometry3DSize = new Size3D(2, 2, 2);

        #endregion


        #region Geometry3DSize

        /// <summary>
        /// 获取一个表示几何3D大小的值
        /// </summary>
        public Size3D Geometry3DSize
        {
            get => (Size3D)GetValue(Geometry3DSizeProperty);
            set
            {
                // NaN or infinite components would break the 3D layout, so any such size falls
                // back to the 2×2×2 default rather than being rejected.
                if (MathHelper.HasAnyNaN(value) || MathHelper.HasAnyInfinity(value))
                {
                    // The whole size is replaced, not just the bad component: (5, NaN, 3) becomes
                    // (2, 2, 2).
                    value = DefaultGeometry3DSize;
                }

                SetValue(Geometry3DSizeProperty, value);
            }
        }

        /// <summary>
        /// 依赖属性
        /// </summary>
        public static readonly DependencyProperty Geometry3DSizeProperty =
            DependencyProperty.Register("Geometry3DSize", typeof(Size3D), typeof(Geometry3DElement),
                new PropertyMetadata(default(Size3D), (o, args) =>
                {
                    var geometry3DElement = (Geometry3DElement)o;
                    // Static callback sends the change to the instance so subclasses can rebuild
                    // their mesh by overriding OnGeometrySizeChanged.
                    geometry3DElement.OnGeometrySizeChanged((Size3D)args.OldValue, (Size3D)args.NewValue);
                }));


        /// <summary>
        /// 当3D几何体变化时
        /// </summary>
        /// <param name="oldSize"></param>
        /// <param name="newSize"></param>
        protected virtual void OnGeometrySizeChanged(Size3D oldSize, Size3D newSize)
        {
        }

        #endregion

        #region Thickness

        /// <summary>
        /// 获取一个表示线条粗细的值
        /// </summary>
        public double EdgeThickness
        {
            get => (double)GetValue(EdgeThicknessProperty);
            set => SetValue(EdgeThicknessProperty, value);
        }

        /// <summary>
        /// 依赖属性
        /// </summary>
        public static readonly DependencyProperty EdgeThicknessProperty =
            DependencyProperty.Register("EdgeThickness", typeof(double), typeof(Geometry3DElement),
                new PropertyMetadata((double)2, (o, args) =>
                {
                    var geometry3DElement = (Geometry3DElement)o;
                    // Subclasses override OnThicknessChanged to redraw edges; the default of 2 is
                    // applied without raising this callback.
                    geometry3DElement.OnThicknessChanged((double)args.OldValue, (double)args.NewValue);
                }));

        /// <summary>
        /// 当边缘粗细变化时
        /// </summary>
        /// <param name="oldThickness"></param>
        /// <param name="newThickness"></param>
        protected virtual void OnThicknessChanged(double oldThickness, double newThickness)
        {
        }

        #endregion
        #region EdgeBrush

        /// <summary>
        /// 获取一个表示笔刷的值
        /// </summary>
        public Brush EdgeBrush
        {
            get => (Brush)GetValue(EdgeBrushProperty);
            set => SetValue(EdgeBrushProperty, value);
        }

        /// <summary>
        /// 依赖属性
        /// </summary>
        public static readonly DependencyProperty EdgeBrushProperty =
            DependencyProperty.Register("EdgeBrush", typeof(Brush), typeof(Geometry3DElement),
                new PropertyMetadata(Brushes.Black));

        #endregion

        #region IsRotationManipulateEnabled

        /// <summary>
        /// 获取一个表示是否可以使用原生的NET旋转操作的值
        /// </summary>
        public bool IsRotationManipulateEnabled
        {
            get => (bool)GetValue(IsRotationManipulateEnabledProperty);
            set => SetValue(IsRotationManipulateEnabledProperty, value);
        }

        /// <summary>
        /// 依赖属性
        /// </summary>
        public static readonly DependencyProperty IsRotationManipulateEnabledProperty =
            DependencyProperty.Register("IsRotationManipulateEnabled", typeof(bool), typeof(Geometry3DElement),
                new PropertyMetadata(false));

        #endregion

        #region IsResizingManipulationEnabled

        /// <summary>
        /// 获取一个表示是否可以使用原生的NET图形缩放操作的值
        /// </summary>
        public bool IsResizingManipulationEnabled
        {
            get => (bool)GetValue(IsResizingManipulationEnabledProperty);
            set => SetValue(IsResizingManipulationEnabledProperty, value);
        }

        /// <summary>
        /// 依赖属性
        /// </summary>
        public static readonly DependencyProperty IsResizingManipulationEnabledProperty =
            DependencyProperty.Register("IsResizingManipulationEnabled", typeof(bool), typeof(Geometry3DElement),
                new PropertyMetadata(false));

        #endregion
        #endregion
        #region 折叠/展开部分代码

        /// <summary>
        /// 当操作开始时
        /// </summary>
        public event EventHandler<Manipulation3DEventArgs> Manipulation3DStarted;

        /// <summary>
        /// 当操作完成时
        /// </summary>
        public event EventHandler<Manipulation3DEventArgs> Manipulation3DCompleted;

        /// <summary>
        /// 当展开或最大化时
        /// </summary>
        public event EventHandler<ExpandEventArgs> Expanding;

        /// <summary>
        /// 当已经展开或最大化时
        /// </summary>
        public event EventHandler<ExpandEventArgs> Expanded;

        /// <summary>
        /// 当压扁时
        /// </summary>
        public event EventHandler<FoldEventArgs> Folding;

        /// <summary>
        /// 当已经压扁时
        /// </summary>
        public event EventHandler<FoldEventArgs> Folded;

        /// <summary>
        /// 触发3D操作开始事件
        /// </summary>
        protected void OnManipulation3DStarted()
        {
            // A new empty args object is created for each event; handlers get no detail about the
            // manipulation.
            Manipulation3DStarted?.Invoke(this, new Manipulation3DEventArgs());
        }

        /// <summary>
        /// 触发3D操作结束事件
        /// </summary>
        protected void OnManipulation3DCompleted()
        {
            Manipulation3DCompleted?.Invoke(this, new Manipulation3DEventArgs());
        }

        /// <summary>
        /// 触发 <see cref="Expanding" /> 事件
        /// </summary>
        /// <param name="e"></param>
        protected void OnExpanding(ExpandEventArgs e)
        {
            // Raised synchronously on the caller's thread; with no subscribers nothing happens.
            Expanding?.Invoke(this, e);
        }

        /// <summary>
        /// 触发 <see cref="Expanded" /> 事件
        /// </summary>
        /// <param name="e"></param>
        protected void OnExpanded(ExpandEventArgs e)
        {
            Expanded?.Invoke(this, e);
        }

        /// <summary>
        /// 触发 <see cref="Folding" /> 事件
        /// </summary>
        /// <param name="e"></param>
        protected void OnFolding(FoldEventArgs e)
        {
            Folding?.Invoke(this, e);
        }

        /// <summary>
        /// 触发 <see cref="Folded" /> 事件
        /// </summary>
        /// <param name="e"></param>
        protected void OnFolded(FoldEventArgs e)
        {
            Folded?.Invoke(this, e);
        }

        /// <summary>
        /// 展开类型（0：压扁，1：展开）
        /// </summary>
        public int ExpandType
        {
            get => expandType;
            set
            {
                expandType = value;
                // Permitted transforms depend on ExpandType, so cached permissions must be
                // recomputed on every set, even when the value is unchanged.
                this.InvalidatePermittedTransform();
            }
        }

        /// <summary>
        /// 动画时长
        /// </summary>
        public Duration ExpandDuration
        {
            get { return expandDuration; }
            set { expandDuration = value; }
        }

        /// <summary>
        /// Assigned only by subclasses; while null, all expand, fold and stop calls do nothing
        /// except update state.
        /// </summary>
        private GeometryViewport3D _viewport3D;

        /// <summary>
        /// 图形视口
        /// </summary>
        public GeometryViewport3D Viewport3D
        {
            get
            {
                return _viewport3D;
            }
            protected set
            {
                _viewport3D = value;
            }
        }

        #region 展开和压扁

        /// <summary>
        /// 展开或最大化
        /// </summary>
        /// <param name="duration">动画时长</param>
        /// <param name="type">0：压缩为平面，1：展开为立体</param>
        public void Expand(Duration duration, int type = 1)
        {
            // Stored first so a later ExpandDirectly reuses this duration when it computes its own
            // half span.
            ExpandDuration = duration;
            ExpandType = type;
            // The viewport gets half the requested time, e.g. a 2 s duration becomes 1000 ms.
            // Duration.TimeSpan throws for Automatic or Forever, so callers must pass a fixed
            // span.
            var halfTotalTime = duration.TimeSpan.TotalMilliseconds / 2;
            var halfDuration = new Duration(TimeSpan.FromMilliseconds(halfTotalTime));
            // With no viewport assigned the call is skipped, yet ExpandType and the permitted
            // transforms are still updated.
            Viewport3D?.Expand(halfDuration, type);
        }

        /// <summary>
        /// 直接展开或最大化
        /// </summary>
        public void ExpandDirectly(int type = 1)
        {
            // Uses the last stored ExpandDuration (default 2 s, giving 1000 ms) because no
            // duration is passed in; the value is unchanged here.
            var halfTotalTime = expandDuration.TimeSpan.TotalMilliseconds / 2;
            var halfDuration = new Duration(TimeSpan.FromMilliseconds(halfTotalTime));
            ExpandType = type;
            Viewport3D?.ExpandDirectly(halfDuration, type);
        }

        /// <summary>
        /// 折叠或压扁
        /// </summary>
        /// <param name="duration"></param>
        public void Fold(Duration duration)
        {
            // Same halving as Expand, but ExpandDuration is not updated, so a later ExpandDirectly
            // still uses the last duration passed to Expand.
            var halfTotalTime = duration.TimeSpan.TotalMilliseconds / 2;
            var halfDuration = new Duration(TimeSpan.FromMilliseconds(halfTotalTime));
            ExpandType = 0;
            Viewport3D?.Fold(halfDuration);
        }

        /// <summary>
        /// 直接折叠或压扁
        /// </summary>
        public void FoldDirectly()
        {
            // Sets the flattened state before the viewport call so permissions already allow move,
            // rotate and mirror, even with no viewport.
            ExpandType = 0;
            Viewport3D?.FoldDirectly();
        }

        #endregion

        public void Stop()
        {
            // Stops any running expand or fold animation; ExpandType keeps the value set by the
            // last call.
            Viewport3D?.Stop();
        }

        #endregion

        #region 裁剪部分代码

        /// <inheritdoc cref="Element.GetLayoutClip(Size)" />
        protected override Geometry GetLayoutClip(Size layoutSlotSize)
        {
            // Returning null turns off layout clipping, so parts of the 3D shape that extend past
            // the layout slot, for example while expanding, stay visible.
            return null;
        }

        #endregion

        /// <summary>
        /// Expanded (ExpandType != 0) allows only scaling; flattened (0) allows scale, mirror,
        /// translation and rotation. This overrides the wider set from the class attribute, so
        /// changing ExpandType must re-run permission checks.
        /// </summary>
        public PermittedTransforms PermittedTransform => this.ExpandType != 0 ? PermittedTransforms.CornerScale : PermittedTransforms.CornerScale | PermittedTransforms.FlippingFlag | PermittedTransforms.Translate | PermittedTransforms.Rotate;
    }
}
