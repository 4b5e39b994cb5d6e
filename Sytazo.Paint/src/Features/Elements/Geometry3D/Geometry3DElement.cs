/*
 * Gives a drawing element a 3D shape that can be flattened into a plane or opened out into a
 * solid, with the base class holding the dependency properties, the expand/fold state and the
 * events. The generic subclass builds a TGeometry and wraps it in a GeometryViewport3D, then binds
 * the element's size and edge properties two-way to them. Expand and Fold calls pass through the
 * base class, which halves the duration and hands the call to the viewport. The viewport's
 * Expanding/Folding events come back into the subclass, which records the viewport's visual offset
 * first and moves Location afterwards, so the shape stays where it was on the slide. State is
 * saved into and restored from a TSaveInfo, and hit testing goes through the viewport or the
 * builder's bounds geometry.
 */
namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    using Sytazo.Paint.Framework;

    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Media3D;
    using Sytazo.Paint.Features.Storage.SaveInfo;
    using Sytazo.Storage;
    using Sytazo.Windows.Mathematics.Geometries;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows.Controls;
    using System.Windows.Data;

    /// <summary>
    /// 具有 3D 轴对齐包围盒的几何体.
    /// </summary>
    [Transform(PermittedTransforms.CornerScale | PermittedTransforms.Translate | PermittedTransforms.Rotate |
               PermittedTransforms.FlippingFlag)]
    public abstract class Geometry3DElement : Element, IPermittedTransform
    {
        #region 构造函数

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
        /// The generic subclass below returns its Geometry3D instance here.
        /// </summary>
        public abstract GeometryVisual3D Geometry { get; }

        /// <summary>
        /// The generic subclass forwards each fill overload to Geometry3D and returns that call's
        /// bool result unchanged.
        /// </summary>
        public abstract bool FillSurface(Brush brush, Point point);

        public abstract bool FillSurface(Brush brush, Model3D surface);

        public abstract bool FillSurface(SurfaceInfo surfaceInfo, Model3D surface);

        public abstract bool FillLine(Brush brush, Point point);

        /// <summary>
        /// The point overload of FillLine is forwarded by the subclass with an extra fixed argument
        /// of 15; this overload passes the line projection through as is.
        /// </summary>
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
                // A NaN or infinite component anywhere replaces the whole value with
                // DefaultGeometry3DSize, so (NaN, 1, 1) is stored as (2, 2, 2). Bindings and
                // direct SetValue calls skip this check, because WPF does not call the CLR wrapper
                // for them.
                if (MathHelper.HasAnyNaN(value) || MathHelper.HasAnyInfinity(value))
                {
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
                    // Sends every size change to the virtual hook, where subclasses can react; the
                    // base hook does nothing.
                    var geometry3DElement = (Geometry3DElement)o;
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
                    // Sends the change to OnThicknessChanged, which the generic subclass overrides
                    // to grow or shrink the element around its centre.
                    var geometry3DElement = (Geometry3DElement)o;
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
            // Each raise builds a new empty args object, so handlers only learn which element sent
            // it.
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
            // The subclass passes the viewport's own ExpandEventArgs through here unchanged.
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
                // There is no range check; PermittedTransform treats any nonzero value as
                // expanded.
                expandType = value;
                // Tells the framework to read PermittedTransform again, because the allowed
                // transforms depend on ExpandType.
                this.InvalidatePermittedTransform();
            }
        }

        /// <summary>
        /// 动画时长
        /// </summary>
        public Duration ExpandDuration
        {
            // Expand writes this and ExpandDirectly reads it; Fold and FoldDirectly leave it
            // untouched.
            get { return expandDuration; }
            set { expandDuration = value; }
        }

        /// <summary>
        /// Stays null in the base class until a subclass constructor assigns it, which is why every
        /// forwarding call below uses ?.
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
            // The duration and type are stored before anything is animated, so GetSaveInfo and
            // PermittedTransform see the new state even when there is no viewport.
            ExpandDuration = duration;
            ExpandType = type;
            // The viewport gets half of the total: a 2 s duration becomes 1000 ms. The duration
            // must carry a TimeSpan; Duration.Automatic or Forever makes TimeSpan throw
            // InvalidOperationException.
            var halfTotalTime = duration.TimeSpan.TotalMilliseconds / 2;
            var halfDuration = new Duration(TimeSpan.FromMilliseconds(halfTotalTime));
            Viewport3D?.Expand(halfDuration, type);
        }

        /// <summary>
        /// 直接展开或最大化
        /// </summary>
        public void ExpandDirectly(int type = 1)
        {
            // No duration parameter here; the stored ExpandDuration is halved instead, so with the
            // default 2 s the viewport gets 1000 ms.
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
            // Fold halves the duration passed in but does not store it in ExpandDuration, unlike
            // Expand.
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
            // Sets the folded state and asks the viewport to flatten without taking a duration.
            ExpandType = 0;
            Viewport3D?.FoldDirectly();
        }

        #endregion

        public void Stop()
        {
            // Forwards to the viewport; nothing happens when no viewport is attached.
            Viewport3D?.Stop();
        }

        #endregion

        #region 裁剪部分代码

        /// <inheritdoc cref="Element.GetLayoutClip(Size)" />
        protected override Geometry GetLayoutClip(Size layoutSlotSize)
        {
            // Returning null turns off layout clipping, so 3D content can draw outside the layout
            // slot.
            return null;
        }

        #endregion

        /// <summary>
        /// When expanded (any nonzero ExpandType) only corner scaling is allowed; when folded, all
        /// four flags from the class attribute are allowed.
        /// </summary>
        public PermittedTransforms PermittedTransform => this.ExpandType != 0 ? PermittedTransforms.CornerScale : PermittedTransforms.CornerScale | PermittedTransforms.FlippingFlag | PermittedTransforms.Translate | PermittedTransforms.Rotate;
    }

    /// <summary>
    /// 表示三维几何图形。
    /// </summary>
    public abstract class Geometry3DElement<TGeometry, TSaveInfo> : Geometry3DElement, ISavable<TSaveInfo>, ISelectionSensitive, IGeometry3DMeasureFrame
        where TGeometry : GeometryVisual3D, new() where TSaveInfo : Geometry3DSaveInfo, new()
    {
        /// <summary>
        /// True only while SetSaveInfo runs, so that restoring EdgeThickness does not shift Width,
        /// Height and Location.
        /// </summary>
        private bool _isInitializing;
        /// <summary>
        /// Visibilities read from a save info before the element is loaded;
        /// OnGeometry3DElementLoaded applies them once and clears them.
        /// </summary>
        private IList<bool>? _pendingVisibilies;
        /// <summary>
        /// The manipulator centre in slide coordinates, taken when a manipulation starts and used
        /// when it completes to keep that point fixed.
        /// </summary>
        private Point _relativeCenterPointInSlide;
        /// <summary>
        /// The viewport's visual offset taken when folding starts; null means nothing was captured,
        /// and OnFolded then leaves Location alone.
        /// </summary>
        private Vector? _viewportOffsetWhenFolding;
        /// <summary>
        /// The element's bounds centre taken together with the folding offset and used as the
        /// rotation centre when repositioning.
        /// </summary>
        private Point _slideCenterWhenFolding;
        /// <summary>
        /// The counterpart of the folding offset for expansion; OnExpanding sets it to null when
        /// the element is not loaded.
        /// </summary>
        private Vector? _viewportOffsetWhenExpanding;
        private Point _slideCenterWhenExpanding;
        /// <summary>
        /// Set by Selected and Unselected; while true, the point hit test reports a hit without
        /// asking the viewport.
        /// </summary>
        private bool _isSelected;

        /// <inheritdoc />
        public override GeometryVisual3D Geometry => Geometry3D;

        /// <summary>
        /// 获取三维几何模型。
        /// </summary>
        public TGeometry Geometry3D { get; }

        /// <summary>
        /// 测量工具附加在此容器中。
        /// </summary>
        public ContentControl MeasureFrame { get; }

        /// <summary>
        /// 获取二维刚性形状。
        /// </summary>
        [Obsolete("已经改名成 DefineOutline。")]
        public override Geometry RigidGeometryDefinition
        {
            get
            {
                // Outside an expansion (or with no geometry) the base outline is used.
                if (Geometry is not { IsExpanding: true })
                {
                    return base.RigidGeometryDefinition;
                }
                // During an expansion the outline comes from the builder's bounds of the 3D
                // content; an empty result falls back to the base outline.
                var boundsGeometry = Geometry.GeometryBuilder.CalculateBoundsGeometry(Geometry.Content);
                if (boundsGeometry.IsEmpty())
                {
                    return base.RigidGeometryDefinition;
                }
                return boundsGeometry;
            }
        }

        /// <summary>
        /// 初始化 <see cref="Geometry3DElement{TGeometry,TSaveInfo}"/> 类的实例。
        /// </summary>
        protected Geometry3DElement()
        {
            // The geometry has to exist before the viewport, because the viewport is built around
            // it; both become children so they take part in layout and rendering.
            Geometry3D = new TGeometry();
            Viewport3D = new GeometryViewport3D(Geometry3D);
            MeasureFrame = new ContentControl
            {
                Name = nameof(MeasureFrame),
            };

            Children.Add(Viewport3D);
            Children.Add(MeasureFrame);

            // These two-way bindings keep the element's Width, Height, edge brush, edge thickness
            // and manipulator flags in step with the viewport and geometry. Setting either side
            // updates the other, and the element starts out with the source values.
            SetBinding(WidthProperty, new Binding(nameof(GeometryViewport3D.Width)) { Source = Viewport3D, Mode = BindingMode.TwoWay });
            SetBinding(HeightProperty, new Binding(nameof(GeometryViewport3D.Height)) { Source = Viewport3D, Mode = BindingMode.TwoWay });
            SetBinding(EdgeBrushProperty, new Binding(nameof(GeometryVisual3D.LineBrush)) { Source = Geometry3D, Mode = BindingMode.TwoWay });
            SetBinding(EdgeThicknessProperty, new Binding(nameof(GeometryVisual3D.LineThickness)) { Source = Geometry3D, Mode = BindingMode.TwoWay });
            SetBinding(IsRotationManipulateEnabledProperty, new Binding(nameof(Viewport3D.IsRotationManipulatorVisible)) { Source = Viewport3D, Mode = BindingMode.TwoWay });
            SetBinding(IsResizingManipulationEnabledProperty, new Binding(nameof(Viewport3D.IsResizingManipulatorVisible)) { Source = Viewport3D, Mode = BindingMode.TwoWay });

            // The viewport's events are caught here so the element can record and restore its
            // position before re-raising its own events.
            Viewport3D.ManipulationStarted += OnManipulationStarted;
            Viewport3D.ManipulationCompleted += OnManipulationCompleted;
            Viewport3D.Expanding += OnExpanding;
            Viewport3D.Expanded += OnExpanded;
            Viewport3D.Folding += OnFolding;
            Viewport3D.Folded += OnFolded;

            // Visibilities and geometry refreshes that need a loaded element are done in the
            // Loaded handler.
            Loaded += OnGeometry3DElementLoaded;
        }

        /// <summary>
        /// 获取保存信息。
        /// </summary>
        /// <returns>保存信息。</returns>
        public virtual TSaveInfo GetSaveInfo()
        {
            // Every field is cast into the storage project's standard types; the viewports and
            // brush may be null.
            var saveInfo = new TSaveInfo();

            saveInfo.ExpandType = ExpandType;
            saveInfo.ExpandDuration = (Sytazo.Storage.Standard.TimeSpan)ExpandDuration.TimeSpan;
            saveInfo.ExpandedViewport = (Sytazo.Storage.Standard.Rect?)Viewport3D.ExpandedViewport;
            saveInfo.FoldedViewport = (Sytazo.Storage.Standard.Rect?)Viewport3D.FoldedViewport;
            saveInfo.Size = (Sytazo.Storage.Standard.Size3D)Geometry3DSize;
            saveInfo.Transform3D = (Sytazo.Storage.Standard.Matrix3D)Geometry3D.Transform.Value;

            saveInfo.EdgeThickness = EdgeThickness;
            saveInfo.EdgeBrush = (Sytazo.Storage.Standard.Brush?)EdgeBrush;

            // Each surface brush is converted by the cast operator of SurfaceSaveInfo, and each
            // line brush entry becomes an edge whose GroupId is the dictionary key.
            saveInfo.Surfaces = Geometry3D.SurfaceBrushes.Select(x => (SurfaceSaveInfo)x).ToList();
            saveInfo.Edges = Geometry.LineBrushes.Select(x => new EdgeSaveInfo
            {
                GroupId = x.Key,
                Stroke = (Sytazo.Storage.Standard.Brush?)x.Value,
            }).ToList();
            // The visibilities come from the builder's DeepCloneVisibiles, not from the live
            // collection object.
            saveInfo.Visibilies = Geometry3D.GeometryBuilder.DeepCloneVisibiles();

            return saveInfo;
        }

        /// <summary>
        /// 应用保存信息。
        /// </summary>
        /// <param name="saveInfo">保存信息。</param>
        public virtual void SetSaveInfo(TSaveInfo saveInfo)
        {
            // Stays set until the end of the method, so OnThicknessChanged ignores the
            // EdgeThickness write below.
            _isInitializing = true;

            // ExpandType is restored first so PermittedTransform is updated; a missing
            // ExpandDuration keeps the current one.
            ExpandType = saveInfo.ExpandType;
            if (saveInfo.ExpandDuration != null)
            {
                ExpandDuration = new Duration((System.TimeSpan)saveInfo.ExpandDuration);
            }
            // A missing viewport rectangle becomes an empty Rect.
            Viewport3D.ExpandedViewport = saveInfo.ExpandedViewport != null ? (Rect)saveInfo.ExpandedViewport : new Rect();
            Viewport3D.FoldedViewport = saveInfo.FoldedViewport != null ? (Rect)saveInfo.FoldedViewport : new Rect();
            if (saveInfo.FoldedViewport == null)
            {
                // Without a saved folded viewport, one is derived from the saved size minus the
                // edge thickness: Width 102, Height 82 and thickness 2 give Rect(0, 0, 100, 80).
                var thickness = saveInfo.EdgeThickness;
                var envelopeSize = new Size(saveInfo.Width - thickness, saveInfo.Height - thickness);
                Viewport3D.FoldedViewport = new Rect(new Point(), envelopeSize);
            }
            // Goes through the property setter, so a saved size with NaN or infinity is replaced
            // by the default.
            Geometry3DSize = (Size3D)saveInfo.Size;
            Geometry3D.Transform = new MatrixTransform3D((Matrix3D)saveInfo.Transform3D);

            // Because _isInitializing is true, this write does not move or resize the element.
            EdgeThickness = saveInfo.EdgeThickness;
            EdgeBrush = (Brush?)saveInfo.EdgeBrush;
            // Surfaces must not be null, because LINQ Select throws ArgumentNullException on a
            // null source. When Edges is null the current line brushes are kept, and a repeated
            // GroupId makes ToDictionary throw.
            Geometry3D.SurfaceBrushes = saveInfo.Surfaces.Select(x => (SurfaceInfo)x).ToList();
            if (saveInfo.Edges != null)
            {
                Geometry3D.LineBrushes = saveInfo.Edges.ToDictionary(x => x.GroupId, y => (Brush)y.Stroke);
            }
            // A loaded element applies the visibilities now; otherwise they wait for Loaded.
            _pendingVisibilies = IsLoaded ? null : saveInfo.Visibilies;
            if (saveInfo.Visibilies != null && IsLoaded)
            {
                Geometry3D.GeometryBuilder.ApplyVisibiles(saveInfo.Visibilies);
                Geometry3D.ForceToUpdateIgnoringVisibility();
            }
            // A direct expand or fold runs only when the viewport's state differs from the
            // restored one; ExpandDirectly then halves the restored ExpandDuration.
            if (Viewport3D.ExpandType != ExpandType)
            {
                if (ExpandType != 0)
                {
                    // An element that is not loaded yet gets a forced geometry update before it is
                    // expanded.
                    if (!IsLoaded)
                    {
                        Geometry3D.ForceToUpdateIgnoringVisibility();
                    }
                    ExpandDirectly(ExpandType);
                }
                else
                {
                    FoldDirectly();
                }
            }

            _isInitializing = false;
        }

        /// <inheritdoc />
        protected override void OnThicknessChanged(double oldThickness, double newThickness)
        {
            // Values restored by SetSaveInfo already match the saved Width, Height and Location,
            // so nothing is adjusted here.
            if (_isInitializing)
            {
                return;
            }

            // The size grows by the change in thickness and the location moves back by half,
            // keeping the centre fixed. Going from 2 to 4 adds 2 to Width and Height and moves
            // Location by (-1, -1).
            var widthChanged = newThickness - oldThickness;
            var heightChanged = newThickness - oldThickness;
            Width += widthChanged;
            Height += heightChanged;
            Location = new Point(Location.X - widthChanged / 2, Location.Y - heightChanged / 2);
        }

        /// <inheritdoc />
        protected override HitTestResult? HitTestCore(PointHitTestParameters hitTestParameters)
        {
            if (hitTestParameters == null)
            {
                throw new ArgumentNullException(nameof(hitTestParameters));
            }

            // 如果当前对象被选中, 那么认为点击的位置都是在其内部（不点击边框，会”移出“）。
            if (_isSelected)
            {
                // While selected, any point tested against this element counts as a hit on it.
                return new PointHitTestResult(this, hitTestParameters.HitPoint);
            }

            if (Viewport3D == null)
            {
                return null;
            }

            // The point is moved into viewport coordinates and the viewport's result is returned
            // as is, so the visual hit may be a descendant of the viewport rather than this
            // element.
            return VisualTreeHelper.HitTest(Viewport3D, TranslatePoint(hitTestParameters.HitPoint, Viewport3D));
        }

        #region ISelectionSensitive

        /// <summary>
        /// 选中元素。
        /// </summary>
        public void Selected() => _isSelected = true;

        /// <summary>
        /// 取消选中元素。
        /// </summary>
        public void Unselected() => _isSelected = false;

        #endregion

        /// <inheritdoc />
        protected override GeometryHitTestResult? HitTestCore(GeometryHitTestParameters hitTestParameters)
        {
            // CheckNull throws NullReferenceException, and its message holds the checked
            // expression's text.
            CheckNull(hitTestParameters, nameof(hitTestParameters));
            CheckNull(hitTestParameters.HitGeometry, $"{nameof(hitTestParameters)}.{nameof(hitTestParameters.HitGeometry)}");

            // A hit geometry no larger than 6x6 in both directions is never a hit; 5x10 goes on
            // because its height exceeds 6, while 6x6 returns null.
            if (hitTestParameters.HitGeometry.Bounds.Width > HitTestMinimalSize.Width
                || hitTestParameters.HitGeometry.Bounds.Height > HitTestMinimalSize.Height)
            {
                var viewport = Viewport3D;
                CheckNull(viewport);

                Geometry geometry = null;

                // When expanded, the hit area is the whole viewport rectangle; otherwise it is the
                // builder's bounds of the flattened shape.
                switch (Geometry.IsExpanded)
                {
                    case true:
                        geometry = new RectangleGeometry { Rect = new Rect(0, 0, viewport.Width, viewport.Height) };
                        break;

                    default:
                        CheckNull(viewport.Content, $"{nameof(viewport)}.{nameof(viewport.Content)}");
                        CheckNull(viewport.Content.GeometryBuilder,
                            $"{nameof(viewport)}.{nameof(viewport.Content)}.{nameof(viewport.Content.GeometryBuilder)}");
                        CheckNull(viewport.Content.GeometryBuilder.BoundsGeometry,
                            $"{nameof(viewport)}.{nameof(viewport.Content)}.{nameof(viewport.Content.GeometryBuilder)}.{nameof(viewport.Content.GeometryBuilder.BoundsGeometry)}");
                        geometry = viewport.Content.GeometryBuilder.BoundsGeometry;
                        break;
                }

                CheckNull(geometry.Transform, $"{nameof(geometry)}.{nameof(geometry.Transform)}");
                // The test shape is turned by Rotation about the element centre so it matches what
                // is drawn. In the folded case this sets the Transform on the builder's
                // BoundsGeometry object itself.
                geometry.Transform = new RotateTransform { CenterX = ActualWidth / 2, CenterY = ActualHeight / 2, Angle = Rotation };

                var intersectionDetail = hitTestParameters.HitGeometry.FillContainsWithDetail(geometry);

                // Intersecting, inside and containing all count as a hit carrying that detail;
                // Empty and NotCalculated fall through to null.
                switch (intersectionDetail)
                {
                    case IntersectionDetail.Intersects:
                    case IntersectionDetail.FullyInside:
                    case IntersectionDetail.FullyContains:
                        return new GeometryHitTestResult(this, intersectionDetail);
                }
            }

            return null;
        }

        #region IGeometry3DEditor

        /// <inheritdoc />
        public override bool FillSurface(Brush brush, Point point)
        {
            return Geometry3D.FillSurface(brush, point);
        }

        /// <inheritdoc />
        public override bool FillSurface(Brush brush, Model3D surface)
        {
            return Geometry3D.FillSurface(brush, surface);
        }

        /// <inheritdoc />
        public override bool FillSurface(SurfaceInfo surfaceInfo, Model3D surface)
        {
            return Geometry3D.FillSurface(surfaceInfo, surface);
        }

        /// <inheritdoc />
        public override bool FillLine(Brush brush, Point point)
        {
            // The point is forwarded together with the fixed value 15 that the geometry's FillLine
            // takes.
            return Geometry3D.FillLine(brush, point, 15);
        }

        /// <inheritdoc />
        public override bool FillLine(Brush brush, Line3DProjection line)
        {
            return Geometry3D.FillLine(brush, line);
        }

        #endregion

        /// <summary>
        /// 获取<see cref="FrameworkElement"/>的布局裁剪区域，以强调其大小。
        /// </summary>
        /// <returns>要设置为<see cref="UIElement.Clip" />值的<see cref="Geometry" /> 。</returns>
        /// <param name="layoutSlotSize">此元素的 <see cref="FrameworkElement.ArrangeOverride(Size)" /> 方法使用的布局槽的大小。</param>
        protected override Geometry? GetLayoutClip(Size layoutSlotSize) => null;

        #region Private members

        private void OnGeometry3DElementLoaded(object sender, RoutedEventArgs e)
        {
            // A folded element forces its geometry to update once it is loaded.
            if (ExpandType == 0)
            {
                Geometry3D.ForceToUpdate();
            }
            // Visibilities deferred by SetSaveInfo are applied here once and then cleared, so a
            // later Loaded does not apply them again.
            if (_pendingVisibilies != null)
            {
                Geometry3D.GeometryBuilder.ApplyVisibiles(_pendingVisibilies);
                _pendingVisibilies = null;
                Geometry3D.ForceToUpdateIgnoringVisibility();
            }
        }

        private void OnExpanding(object sender, ExpandEventArgs e)
        {
            // The viewport offset and the slide centre are captured only when loaded; otherwise
            // the null offset tells OnExpanded not to reposition.
            if (IsLoaded)
            {
                _viewportOffsetWhenExpanding = Viewport3D.GetVisualOffset();
                _slideCenterWhenExpanding = Geometry2D.Center(Bounds);
            }
            else
            {
                _viewportOffsetWhenExpanding = null;
            }

            OnExpanding(e);
        }

        private void OnExpanded(object sender, ExpandEventArgs e)
        {
            // Moves the element so the content stays where it was before expansion, then clears
            // the capture so it is used once.
            if (IsLoaded && _viewportOffsetWhenExpanding.HasValue)
            {
                HoldCurrentPosition(_viewportOffsetWhenExpanding.Value, _slideCenterWhenExpanding);
                _viewportOffsetWhenExpanding = null;
            }

            OnExpanded(e);
        }

        private void OnFolding(object sender, FoldEventArgs e)
        {
            // The offset and centre before folding are recorded so OnFolded can keep the visual
            // position.
            if (IsLoaded)
            {
                _viewportOffsetWhenFolding = Viewport3D.GetVisualOffset();
                _slideCenterWhenFolding = Geometry2D.Center(Bounds);
            }
            OnFolding(e);
        }

        private void OnFolded(object sender, FoldEventArgs e)
        {
            // Like OnExpanded: the capture is used to reposition once and then cleared.
            if (IsLoaded && _viewportOffsetWhenFolding.HasValue)
            {
                HoldCurrentPosition(_viewportOffsetWhenFolding.Value, _slideCenterWhenFolding);
                _viewportOffsetWhenFolding = null;
            }

            OnFolded(e);
        }

        private void OnManipulationStarted(object sender, EventArgs e)
        {
            // The manipulator centre is converted into slide coordinates now, because the
            // manipulation will move it inside the viewport.
            _relativeCenterPointInSlide = ViewportPointToSlide(Viewport3D.ManipulatorCenter);
            OnManipulation3DStarted();
        }


        private void OnManipulationCompleted(object sender, EventArgs e)
        {
            // Shifts Location so the point taken at the start stays in place on the slide, then
            // raises the element event.
            KeepCenterInSlide(_relativeCenterPointInSlide, Viewport3D.ManipulatorCenter);
            OnManipulation3DCompleted();
        }

        /// <summary>
        /// 将视口中的点转换成幻灯片中的点。
        /// </summary>
        /// <param name="pointInViewport">视口中的点。</param>
        /// <param name="centerInViewport">转换时依赖的中心点。用于呈现旋转视觉效果。</param>
        /// <returns>幻灯片中的点。</returns>
        private Point ViewportPointToSlide(Point pointInViewport, Point? centerInViewport = null)
        {
            // The point moves by Location first, then turns by Rotation about the given centre, or
            // the bounds centre if none is given. With Location (10, 20), point (5, 5) and
            // Rotation 0 the result is (15, 25).
            pointInViewport.Offset(Location.X, Location.Y);
            centerInViewport ??= Geometry2D.Center(Bounds);
            var relatedX = centerInViewport.Value.X;
            var relatedY = centerInViewport.Value.Y;

            return new RotateTransform(Rotation, relatedX, relatedY).Transform(pointInViewport);
        }

        /// <summary>
        /// 保持几何图形的中心在旋转时（可操纵器的中心）保持不变。
        /// </summary>
        /// <param name="oldCenterInSlide">旋转前的中心点。</param>
        /// <param name="newCenterInViewport">将要旋转到的新中心点。</param>
        private void KeepCenterInSlide(Point oldCenterInSlide, Point newCenterInViewport)
        {
            // Both offsets are turned by -Rotation into the rotated frame. With Rotation 0 the
            // rotations and the half-size terms cancel, so Location becomes the old centre minus
            // the new viewport centre: (50, 60) minus (30, 40) gives (20, 20).
            var offsetFromCenter = Geometry2D.Rotate(new Point(0, 0) - newCenterInViewport, -Rotation);
            var centerAfterRotation = oldCenterInSlide + offsetFromCenter;
            var offsetFromLocation = Geometry2D.Rotate(new Point(0, 0) - new Point(Width / 2, Height / 2), -Rotation);
            var locationAfterRotation = centerAfterRotation - offsetFromLocation;

            Location = new Point(locationAfterRotation.X - Width / 2, locationAfterRotation.Y - Height / 2);
        }

        /// <summary>
        /// 修改位置，保持当前视觉位置不变。
        /// </summary>
        /// <param name="oldOffsetInViewport">旧偏移量。</param>
        /// <param name="oldCenterInSlide">旧中心点。</param>
        private void HoldCurrentPosition(Vector oldOffsetInViewport, Point oldCenterInSlide)
        {
            // 该点相对于幻灯片的偏移量至此不变。
            Vector offsetFromSlide = oldOffsetInViewport - Viewport3D.GetVisualOffset();
            // 计算旋转前的中心点相对于幻灯片的绝对坐标。
            Point oldPointInSlide = ViewportPointToSlide(new Point(0, 0) + offsetFromSlide, oldCenterInSlide);
            // 根据偏移量计算新位置。
            double radians = MathHelper.DegreesToRadians(Rotation);
            // The matrix below turns by Rotation degrees and translates to oldPointInSlide, so it
            // maps the element's centre into slide coordinates relative to that point.
            double sin = Math.Sin(radians);
            double cos = Math.Cos(radians);
            MatrixTransform rotation = new MatrixTransform(cos, sin, -sin, cos, oldPointInSlide.X, oldPointInSlide.Y);
            Point currentCenter = new Point(Width / 2, Height / 2);
            // Turning oldPointInSlide back about that centre gives the unrotated Location. With
            // Rotation 0, an old offset of (10, 10) and a new offset of (4, 4), the element moves
            // by (6, 6).
            Point newCenterInSlide = rotation.Transform(currentCenter);
            RotateTransform inverseTransform = new RotateTransform(-Rotation, newCenterInSlide.X, newCenterInSlide.Y);
            Point newLocation = inverseTransform.Transform(oldPointInSlide);
            // 更改位置。
            Location = newLocation;
        }

        /// <summary>
        /// Hit geometries this small in both directions are ignored by the geometry hit test.
        /// </summary>
        private static readonly Size HitTestMinimalSize = new(6, 6);

        /// <summary>
        /// CallerArgumentExpression fills in the text of the checked argument, and NotNull lets the
        /// nullable analysis treat the value as non-null after the call returns.
        /// </summary>
        private static void CheckNull<T>([AllowNull][NotNull] T? value, [CallerArgumentExpression("value")] string? argumentExpression = null) where T : class
        {
            if (value == null)
            {
                throw new NullReferenceException($"{argumentExpression} is null.");
            }
        }

        #endregion
    }
}
