/*
 * Hosts a drawable board item made of three stacked child panels: an effect layer, a content layer
 * and a cover layer. Only the non-empty panels are exposed as visual children, and the layers are
 * drawn in that order. Position is not taken from layout. It is held in a translate transform on
 * the element itself, followed by an extra matrix. Rotation is a single rotate transform shared by
 * the three panels. Changes to Bounds, Location and Size keep the position, explicit Width/Height,
 * erase/mask clips and notifications in step. A reentrancy flag lets Bounds apply location and
 * size together and raise one combined BoundsChanged. The first arrange offsets the cover panel to
 * match any transformed bounds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using Sytazo.ComponentModel;
using Sytazo.Core;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework.Automation.Peers;
using Sytazo.Paint.Framework.Level;
using Sytazo.Windows;
using Sytazo.Windows.Controls;
using Sytazo.Windows.Mathematics;
using Size = System.Windows.Size;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 表示用于维护元素的一般定义及内容并可参与布局和绘制的元素。
    /// </summary>
    [ContentProperty(nameof(Children))]
    [DefaultProperty(nameof(Children))]
    [DebuggerTypeProxy(typeof(ElementDebuggerTypeProxy))]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class Element : FrameworkElement, IExtensible<Element>, INotifyPropertyChanged, IIdDefinition, IDefaultRotationInfoHost, ILevelElement
    {
        /// <summary>
        /// 标识 <see cref="Child"/> 依赖属性。
        /// </summary>
        [Obsolete("请使用 Children 属性替代以尽可能减少 Visual 个数。")]
        public static readonly DependencyProperty ChildProperty = DependencyProperty.Register
        (
            nameof(Child),
            typeof (UIElement),
            typeof (Element),
            new FrameworkPropertyMetadata
            (
                default(UIElement),
                FrameworkPropertyMetadataOptions.AffectsMeasure, 
                (o, args) =>
                {
                    var element = (Element) o;

                    var oldChild = (UIElement) args.OldValue;
                    var newChild = (UIElement) args.NewValue;

                    // Clearing removes every item in Children, including items added through
                    // Children directly, not just the previous Child. Setting Child to null
                    // therefore empties the content panel.
                    if (!ReferenceEquals(oldChild, null))
                        element.logicalChild.Children.Clear();

                    if (!ReferenceEquals(newChild, null))
                        element.logicalChild.Children.Add(newChild);
                }
            )
        );

        /// <summary>
        /// 标识 <see cref="Background"/> 依赖属性。
        /// </summary>
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register(
            nameof(Background),
            typeof (Brush),
            typeof (Element),
            new PropertyMetadata(default(Brush),
                (d, e) => { ((Element) d).logicalChild.SetValue(ElementLogicalPanel.BackgroundProperty, e.NewValue); }));

        /// <summary>
        /// 标识 <see cref="BoundsChanged"/> 路由事件。
        /// </summary>
        public static readonly RoutedEvent BoundsChangedEvent =
            EventManager.RegisterRoutedEvent(nameof(BoundsChangedEvent), RoutingStrategy.Bubble, typeof(ValueChangedRoutedEventHandler<Rect>), typeof(Element));

        /// <summary>
        /// 标识 <see cref="BoundsChanged2"/> 路由事件。
        /// </summary>
        public static readonly RoutedEvent BoundsChanged2Event =
            EventManager.RegisterRoutedEvent(nameof(BoundsChanged2Event), RoutingStrategy.Bubble, typeof(ValueChangedRoutedEventHandler<Rect>), typeof(Element));

        /// <summary>
        /// 标识 <see cref="Rotated"/> 路由事件。
        /// </summary>
        public static readonly RoutedEvent RotatedEvent = EventManager.RegisterRoutedEvent(nameof(RotatedEvent),
            RoutingStrategy.Bubble, typeof(ValueChangedRoutedEventHandler<double>), typeof(Element));

        private readonly ExtensionCollection<Element> extensionCollection;
        private string idCache;
        /// <summary>
        /// While true, Location and Size change their values without raising BoundsChanged, and
        /// OnBoundsChanged, OnSizeChanged and OnRotationChanged return early. The Bounds setter
        /// uses this so that it can raise one event for location and size together.
        /// </summary>
        private bool isNotRaisingBoundsOrRotationChanged;

        /// <summary>
        /// Shared through one TransformGroup by the effect, content and cover panels, so all three
        /// rotate together around LogicalOriginPoint.
        /// </summary>
        private readonly RotateTransform rotateTransform = new RotateTransform();
        /// <summary>
        /// The element's position: X and Y are what Location returns, and they are the offset of
        /// the element's own RenderTransform.
        /// </summary>
        private readonly TranslateTransform translateTransform = new TranslateTransform();
        /// <summary>
        /// Applied after the translation in the element's RenderTransform group, so this matrix
        /// acts on coordinates that are already offset by Location.
        /// </summary>
        private readonly MatrixTransform renderTransformForExtraTransform = new MatrixTransform();

        /// <summary>
        /// Used only by the Size getter, as a last fallback when neither explicit Width/Height nor
        /// a measured DesiredSize is available.
        /// </summary>
        private Size? fakeSize;

        private readonly IRotationCenterInfo rotationCenterInfo;
        private readonly bool isRotateOriginShownByDefault = false;
        private readonly ElementOutline outline;
        /// <summary>
        /// Reused instance returned by DefineOutline. Its Rect is rewritten only when Size changes.
        /// </summary>
        private readonly RectangleGeometry outlineGeometryCache = new RectangleGeometry();

        /// <summary>
        /// Built in the constructor in fixed order (effects, content, cover). It is used there to
        /// give every panel the same origin and rotation.
        /// </summary>
        private readonly IList<UIElement> outlinerControlCollection;
        private readonly EffectContainer effectContainer;
        /// <summary>
        /// Content panel: it holds Children, carries Background and ClipGeometry, and is what
        /// GetChildrenVisual, GetContentPresenter and SetGlow hand out.
        /// </summary>
        private readonly ElementLogicalPanel logicalChild;

        /// <summary>
        /// 获取含内容的所有元素的逻辑子元素数组的枚举数。
        /// </summary>
        /// <returns>含内容的所有元素的逻辑子元素数组的枚举数。</returns>
        protected override IEnumerator LogicalChildren
        {
            // Yields content children first, then cover children. Items in the effect container
            // are not reported as logical children.
            get
            {
                foreach (var child in logicalChild.Children)
                    yield return child;

                foreach (var cover in logicalCover.Children)
                    yield return cover;
            }
        }

        /// <summary>
        /// 当属性值更改时发生。
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so ShortId always truncates a
        /// generated id to 7 characters.
        /// </summary>
        private static string NewId()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// 初始化 <see cref="Element"/> 类的新实例。
        /// </summary>
        public Element()
        {
            // The panels are created first because the effect container, LogicalOriginPoint loop,
            // transforms and later members all refer to them. Each panel receives AddVisualChild
            // and RemoveVisualChild to attach itself to this element.
            this.outlinerControlCollection = new List<UIElement>
            {
                (this.effectContainer = new EffectContainer(this, AddVisualChild, RemoveVisualChild)),
                (this.logicalChild = new ElementLogicalPanel(this, AddVisualChild, RemoveVisualChild)),
                (this.logicalCover = new ElementLogicalPanel(this, AddVisualChild, RemoveVisualChild))
            };

            // Must be assigned before the loop below, which copies this value into each panel's
            // RenderTransformOrigin.
            LogicalOriginPoint = new Point(0.5, 0.5);

            // One group instance is assigned to all three panels, so changing
            // rotateTransform.Angle rotates effects, content and cover at once.
            var renderTransform = new TransformGroup();
            renderTransform.Children.Add(rotateTransform);
            foreach (var uiElement in (this.outlinerControlCollection))
            {
                uiElement.RenderTransformOrigin = this.LogicalOriginPoint;
                uiElement.RenderTransform = renderTransform;
            }

            // The translation comes first and the extra matrix second. The RenderTransform
            // property declared below writes the same dependency property as the base one.
            var tmpTransform = new TransformGroup();
            tmpTransform.Children.Add(translateTransform);
            tmpTransform.Children.Add(renderTransformForExtraTransform);
            RenderTransform = tmpTransform;
            
            this.outline = new ElementOutline(this);
            this.extensionCollection = new ExtensionCollection<Element>(this);
            ElementEffect = new ElementEffect(this);
            // Layout size changes reach OnSizeChanged, which raises BoundsChanged2 but not
            // BoundsChanged.
            SizeChanged += OnSizeChanged;

            this.rotationCenterInfo = new RotationCenterInfo(this);
        }

        /// <summary>
        /// 获取标识符。
        /// </summary>
        [NotNull]
        public string Id
        {
            // An id is generated on first read if none was assigned, so Id never returns null.
            get { return idCache ?? (idCache = NewId()); }
            private set
            {
                // Empty strings are rejected with ArgumentNullException as well, and assigning the
                // current value changes nothing.
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentNullException(nameof(value));

                if (!value.Equals(idCache))
                    idCache = value;
            }
        }

        /// <summary>
        /// 获取标识符简化版本。
        /// </summary>
        public string ShortId
        {
            get
            {
                // Ids assigned through SetId may be shorter than 7 characters, and those are
                // returned whole.
                if (Id.Length < 7)
                    return Id;
                return Id.Substring(0, 7);
            }
        }

        /// <summary>
        /// 设置当前元素的标识符的值。
        /// </summary>
        /// <param name="id">要设置的标识符的值。</param>
        [Obsolete("Element 不应该被修改，如果需要在存储修改，请使用 IIdDefinition.SetId修改。")]
        public void SetId([NotNull] string id)
        {
            Id = id;
        }

        void IIdDefinition.SetId(string id)
        {
            // Null is rejected here. An empty id passes this check and is then rejected by the Id
            // setter.
            Id = id ?? throw new ArgumentNullException(nameof(id));
        }

        /// <summary>
        /// 获取此元素的拓展内容集合。
        /// </summary>
        public ExtensionCollection<Element> Extensions => extensionCollection;

        /// <summary>
        /// 获取和设置元素的子元素。
        /// </summary>
        [Obsolete("请使用 Children 属性替代以尽可能减少 Visual 个数。如果需要获取所有内容合并后的 Visual，请调用 GetChildrenVisual 方法。")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public UIElement Child
        {
            get { return (UIElement) GetValue(ChildProperty); }
            set { SetValue(ChildProperty, value); }
        }

        /// <summary>
        /// [内互操作方法] 尝试获取包含元素主要内容的视觉对象。
        /// </summary>
        public Visual GetChildrenVisual()
        {
            return logicalChild;
        }

        /// <summary>
        /// 获取子元素集合。
        /// </summary>
        public UIElementCollection Children
        {
            get { return logicalChild.Children; }
        }

        /// <summary>
        /// 获取或设置子元素所在物理矩形范围的背景。
        /// </summary>
        public Brush Background
        {
            get { return (Brush) GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        /// <summary>
        /// 当边界发生改变时发生。
        /// </summary>
        public event ValueChangedRoutedEventHandler<Rect> BoundsChanged
        {
            add => AddHandler(BoundsChangedEvent, value);
            remove => RemoveHandler(BoundsChangedEvent, value);
        }

        protected void OnBoundsChanged(Rect oldBounds, Rect newBounds)
        {
            // While the Bounds setter is applying location and size, this returns so that only the
            // single call made after the setter raises the event.
            if (this.isNotRaisingBoundsOrRotationChanged)
                return;

            // Clips are rescaled only for a real size change. Example: old bounds 100×50 and new
            // 200×50 give a width difference of 100 > 0.01, so both clips are scaled by (2, 1). A
            // pure move leaves the clips alone.
            const double ERROR = 0.01;
            if (Math.Abs(oldBounds.Width - newBounds.Width) > ERROR || Math.Abs(oldBounds.Height - newBounds.Height) > ERROR)
            {
                SetErasedClip(null, true, new ScaleTransform(newBounds.Width / oldBounds.Width, newBounds.Height / oldBounds.Height));
                SetMaskClip(null, true, new ScaleTransform(newBounds.Width / oldBounds.Width, newBounds.Height / oldBounds.Height));
            }
            
            // PropertyChanged for Bounds is raised before the bubbling routed event, so bound
            // consumers update first.
            OnPropertyChanged(nameof(Bounds));
            RaiseEvent(new ValueChangedRoutedEventArgs<Rect>(BoundsChangedEvent, oldBounds, newBounds, this));
        }

        /// <summary>
        /// 当边界发生改变及边界改变所影响的范围改变时发生。
        /// </summary>
        private event ValueChangedRoutedEventHandler<Rect> BoundsChanged2
        {
            add => AddHandler(BoundsChanged2Event, value);
            remove => RemoveHandler(BoundsChanged2Event, value);
        }

        private bool isRaisingBoundsChanged2;

        private void RaiseBoundsChanged2(Rect oldBounds, Rect newBounds)
        {
            // A handler of BoundsChanged2 that changes Location or Size would re-enter here and
            // get an InvalidOperationException. The finally block clears the flag even when a
            // handler throws.
            if (this.isRaisingBoundsChanged2)
                throw new InvalidOperationException("Bounds is not allowed to set explicitly or implicitly during " + nameof(BoundsChanged2) + " Event.");

            this.isRaisingBoundsChanged2 = true;
            try
            {
                RaiseEvent(new ValueChangedRoutedEventArgs<Rect>(BoundsChanged2Event, oldBounds, newBounds, this));
            }
            finally
            {
                this.isRaisingBoundsChanged2 = false;
            }
        }

        /// <summary>
        /// [属性改变处理方法] 当尺寸属性发生改变时，由 <see cref="FrameworkElement"/> 调用。
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Reacts to the layout render size. It reports the bounds change only through
            // PropertyChanged and BoundsChanged2.
            if (this.isNotRaisingBoundsOrRotationChanged)
                return;

            OnPropertyChanged(nameof(Bounds));

            // Location is unchanged by a resize, so old and new rects share it and differ only in
            // size.
            var location = Location;
            RaiseBoundsChanged2(new Rect(location, e.PreviousSize), new Rect(location, e.NewSize));
        }

        /// <summary>
        /// 获取边界是否被初始化。
        /// </summary>
        private bool IsBoundsInitialzied => DesiredSize != default(Size) || !(double.IsNaN(Width) || double.IsNaN(Height));

        /// <summary>
        /// 获取元素的私有的边界矩形。
        /// </summary>
        private Rect? PrivateBounds
        {
            get
            {
                // Bounds count as initialized once layout produced a non-zero DesiredSize or once
                // both Width and Height are explicit. Null here makes the debugger show no bounds.
                if (!IsBoundsInitialzied)
                    return null;

                // Reads Width and Height directly, so a size that came only from DesiredSize shows
                // as NaN here.
                return new Rect(translateTransform.X, translateTransform.Y, Width, Height);
            }
        }

        /// <summary>
        /// 设置和获取元素的边界矩形。
        /// </summary>
        public virtual Rect Bounds
        {
            // Location comes from the translate transform and Size from the Size property. Reading
            // Bounds can therefore force a layout pass when the bounds are not yet initialized.
            get { return new Rect(Location, Size); }
            set
            {
                // The flag is set before either branch, and each branch clears it in a finally
                // block, so an exception from Location or Size cannot leave events suppressed.
                this.isNotRaisingBoundsOrRotationChanged = true;

                if (!IsBoundsInitialzied)
                    try
                    {
                        // For uninitialized bounds, both parts are assigned with no events at all.
                        // The element becomes initialized once Width and Height are set.
                        Location = value.Location;
                        Size = value.Size;
                    }
                    finally
                    {
                        this.isNotRaisingBoundsOrRotationChanged = false;
                    }
                else
                {
                    var locationChanged = false;
                    var sizeChanged = false;

                    // Captured before any change, so the single event below reports the full old
                    // rectangle even if both location and size changed.
                    Rect boundsBeforeChange = Bounds;

                    try
                    {
                        if (boundsBeforeChange.Location != value.Location)
                        {
                            locationChanged = true;
                            Location = value.Location;
                        }

                        if (boundsBeforeChange.Size != value.Size)
                        {
                            sizeChanged = true;
                            Size = value.Size;
                        }
                    }
                    finally
                    {
                        this.isNotRaisingBoundsOrRotationChanged = false;
                    }

                    // Raised once with the requested value as the new bounds. Non-bitwise `|`
                    // evaluates both flags, which has no side effects here.
                    if (locationChanged | sizeChanged)
                        OnBoundsChanged(boundsBeforeChange, value);
                }
            }
        }


        /// <summary>
        /// 设置和获取元素的边界矩形相对于<see cref="Board"/>的位置锚点。
        /// </summary>
        public virtual Point Location
        {
            get { return new Point(translateTransform.X, translateTransform.Y); }
            set
            {
                // Only NaN is rejected, and infinite coordinates are accepted.
                if (double.IsNaN(value.X) || double.IsNaN(value.Y))
                    throw new ArgumentException($@"{GetType().Name}: 位置不允许被设置为 {double.NaN}。", nameof(value));

                Rect? oldBounds = default(Rect?);

                // Old bounds exist only when already initialized, and only then can a
                // BoundsChanged2 be raised below.
                if (IsBoundsInitialzied)
                    oldBounds = Bounds;

                // During a Bounds assignment, or before initialization, the translation is updated
                // silently. Otherwise BoundsChanged fires with the bounds before and after the
                // move.
                if (this.isNotRaisingBoundsOrRotationChanged || !IsBoundsInitialzied)
                {
                    translateTransform.X = value.X;
                    translateTransform.Y = value.Y;
                }
                else
                {
                    translateTransform.X = value.X;
                    translateTransform.Y = value.Y;
                    OnBoundsChanged(oldBounds.Value, Bounds);
                }

                // This is raised whenever old bounds existed, including while the Bounds setter
                // suppresses BoundsChanged.
                if (oldBounds.HasValue)
                    RaiseBoundsChanged2(oldBounds.Value, Bounds);
            }
        }

        /// <summary>
        /// [约定=非公共非虚] 设置和获取元素的尺寸，此属性将在已经初始化元素的边界时在 <see cref="Bounds"/> 中被调用。
        /// <para>若此元素还没有初始化边界矩形，那么在获取此属性时将先触发 <see cref="FrameworkElement.Measure(Size)"/> 方法，然后判断边界是否已经被初始化，若没有，那么[约定]获取这个元素的 desiredSize。</para>
        /// </summary>
        /// <exception cref="ArgumentException">不允许将此属性设置为 <see cref="Size">Size.Empty</see>。</exception>
        /// <exception cref="InvalidOperationException">在没有初始化边界矩形的情况下获取此属性时，通过声明框架布局得到不的期望的结果。</exception>
        protected virtual Size Size
        {
            get
            {
                if (!IsBoundsInitialzied)
                {
                    // First tries a full layout pass, then a standalone Measure with unbounded
                    // space. Either can set DesiredSize and make the bounds initialized.
                    UpdateLayout();

                    if (!IsBoundsInitialzied)
                    {
                        Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

                        if (!IsBoundsInitialzied)
                        {
                            // A size stored by SetSaveInfoSize is returned only when both layout
                            // attempts produced nothing.
                            if (fakeSize != null)
                                return fakeSize.Value;

                            throw new InvalidOperationException($@"无法测量得到元素的尺寸，这可能是实际元素布局过程中的 BUG。元素类型：{GetType().Name}。");
                        }
                    }
                }

                // An explicit Width and Height take priority. If either is NaN, the whole measured
                // DesiredSize is used instead.
                if (double.IsNaN(Width) || double.IsNaN(Height))
                    return DesiredSize;

                return new Size(Width, Height);
            }
            set
            {
                // Compared against the explicit Width and Height, not against the measured size. A
                // matching value returns before any validation.
                if (Equals(Width, value.Width) && Equals(Height, value.Height))
                    return;

                // Size.Empty has negative-infinite dimensions. It, NaN and zero in either
                // dimension are rejected, so an element can never be given a zero-area explicit
                // size here.
                var emptySize = Size.Empty;
                if (emptySize.Equals(value))
                    throw new ArgumentException($@"{GetType().Name}: 元素尺寸不允许被设置为 {Size.Empty}。", nameof(value));
                if (double.IsNaN(value.Width) || double.IsNaN(value.Height))
                    throw new ArgumentException($@"{GetType().Name}: 元素尺寸不允许被设置为 {double.NaN}。", nameof(value));
                if (Equals(value.Width, 0d) || Equals(value.Height, 0d))
                    throw new ArgumentException(GetType().Name + ": 元素尺寸不允许被设置为 0。", nameof(value));

                // Same pattern as Location: silent update while suppressed or uninitialized, and
                // otherwise one BoundsChanged with the before and after rectangles, which both
                // read the new explicit size.
                if (this.isNotRaisingBoundsOrRotationChanged || !IsBoundsInitialzied)
                {
                    Width = value.Width;
                    Height = value.Height;
                }
                else
                {
                    Rect oldBounds = Bounds;

                    Width = value.Width;
                    Height = value.Height;

                    Rect newBounds = Bounds;
                    OnBoundsChanged(oldBounds, newBounds);
                }
            }
        }

        internal void SetSaveInfoSize(Size size)
        {
            // Only consulted when the element cannot otherwise produce a size, such as before any
            // layout has measured it.
            fakeSize = size;
        }

        /// <summary>
        /// 当此元素以其中心为旋转点发生旋转变换后发生。
        /// </summary>
        public event ValueChangedRoutedEventHandler<double> Rotated
        {
            add => AddHandler(RotatedEvent, value);
            remove => RemoveHandler(RotatedEvent, value);
        }

        protected void OnRotationChanged(double oldAngle, double newAngle)
        {
            if (this.isNotRaisingBoundsOrRotationChanged)
                return;

            // Rotation change notification follows the same order as bounds: PropertyChanged
            // first, then the bubbling Rotated event.
            OnPropertyChanged(nameof(Rotation));
            RaiseEvent(new ValueChangedRoutedEventArgs<double>(RotatedEvent, oldAngle, newAngle, this));
        }

        /// <summary>
        /// 获取和设置元素以其中心为旋转点的旋转角度，值的区间应该为 [0, 360) 或 (-360, 0)。
        /// </summary>
        public virtual double Rotation
        {
            get { return rotateTransform.Angle; }
            set
            {
                // Any angle outside [0, 360) is wrapped into it, so negative angles are stored as
                // positive ones. Examples: -90 gives (-90 + 360) % 360 = 270, and 725 gives (5 +
                // 360) % 360 = 5.
                if (value < 0d || value >= 360d)
                    value = (value % 360d + 360d) % 360d;

                if (Equals(rotateTransform.Angle, value))
                    return;

                var oldAngle = rotateTransform.Angle;
                rotateTransform.Angle = value;

                // Before bounds are initialized the angle is stored, but Rotated and
                // PropertyChanged are not raised.
                if (IsBoundsInitialzied)
                    OnRotationChanged(oldAngle, value);
            }
        }

        /// <summary>
        /// 获取和设置附加的变换。
        /// </summary>
        public virtual Matrix Transform
        {
            get { return renderTransformForExtraTransform.Matrix; }
            set
            {
                if (Equals(renderTransformForExtraTransform.Matrix, value))
                    return;

                // No notification is raised for this matrix, and it is not part of Bounds, so
                // BoundsChanged does not reflect it.
                renderTransformForExtraTransform.Matrix = value;
            }
        }

        /// <summary>
        /// 逻辑坐标系原点，比例大小是 [0.0-1.0]，默认是(0.5,0.5)。
        /// </summary>
        public Point LogicalOriginPoint { get; set; }

        /// <summary>
        /// 获取旋转控制信息设置。
        /// </summary>
        public IRotationCenterInfo RotationCenter => this.rotationCenterInfo;

        /// <summary>
        /// Exposes the protected, overridable default to the rotation-center host interface.
        /// </summary>
        bool IDefaultRotationInfoHost.IsVisibleByDefault => IsRotateOriginShownByDefault;

        /// <summary>
        /// 在重写这个属性时在派生类中获取一个值，这个值指示这个元素使用由 <see cref="Board"/> 提供的旋转原点距离和旋转角度绘制是否可以被保持一致。
        /// <para>若此值为 true，这意味着这个类型的这个派生类的此属性实例永远等于 true；若此值为 false，不代表这个类型的这个派生类的此属性实例永远等于 false，特别是在此值为 false 且 <see cref="IsPlacingDefaultRotateCenter"/> 为 false 的情况下，与 <see cref="Board"/> 提供的旋转原点距离和旋转角度相关的信息将不会被显示。</para>
        /// </summary>
        protected virtual bool IsRotateOriginShownByDefault => this.isRotateOriginShownByDefault;

        /// <summary>
        /// 获取轮廓相关操作设置。
        /// </summary>
        public ElementOutline Outline => this.outline;

        /// <summary>
        /// 在重写此方法时在派生类中计算获取此元素的本地坐标系下未变换的结构固有的轮廓几何图形。
        /// </summary>
        /// <returns>获取到的没有变化的轮廓几何图形实例。</returns>
        public virtual Geometry DefineOutline(IOutlineDefinetionContext context)
        {
            // Size may trigger layout when bounds are uninitialized. The returned geometry is the
            // same shared instance on every call, so a later call with another size mutates what
            // earlier callers hold.
            var size = Size;
            if (!Equals(outlineGeometryCache.Rect.Size, size))
                outlineGeometryCache.Rect = new Rect(Size);

            return outlineGeometryCache;
        }

        /// <summary>
        /// [过期方法] <see cref="UIElement.RenderTransformProperty"/> 属性，已经过期，如果需要叠加变换，请考虑使用 <see cref="Outline"/>。 
        /// </summary>
        [Obsolete("请使用 Outline 获取和设置元素的叠加变换。")]
        public Transform RenderTransform
        {
            get { return (Transform) GetValue(RenderTransformProperty); }
            set { SetValue(RenderTransformProperty, value); }
        }

        private readonly ElementLogicalPanel logicalCover;

        /// <summary>
        /// 获取感知覆盖层上的子元素集合。
        /// </summary>
        public UIElementCollection Covers => logicalCover.Children;

        protected sealed override int VisualChildrenCount
        {
            get
            {
                // A panel counts only when it has something to show. An empty effect container or
                // empty content is simply absent from the visual tree.
                int count = 0;
                if (effectContainer.Children.Count != 0)
                    count++;

                if (logicalChild.ContainsValidContent)
                    count++;

                if (logicalCover.ContainsValidContent)
                    count++;

                return count;
            }
        }

        /// <summary>
        /// The index is mapped by skipping absent panels in the fixed order effects, content,
        /// cover. For example, with no effects, index 0 is the content panel and index 1 is the
        /// cover.
        /// </summary>
        protected sealed override Visual GetVisualChild(int index)
        {
            if (effectContainer.Children.Count != 0)
            {
                if (index == 0)
                    return this.effectContainer;
                --index;
            }

            if (logicalChild.ContainsValidContent)
            {
                if (index == 0) 
                    return logicalChild;
                --index;
            }

            if (logicalCover.ContainsValidContent)
            {
                if (index == 0)
                    return logicalCover;
                --index;
            }

            // An index beyond the present panels returns null instead of throwing.
            return default(Visual);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            //确保在对Render之前双方都进行了测量
            Size childrenSize;

            // With no valid content the element's desired size is zero, so its bounds then depend
            // on explicit Width and Height.
            if (!logicalChild.ContainsValidContent)
                childrenSize = default(Size);
            else
            {
                logicalChild.Measure(availableSize);
                childrenSize = logicalChild.DesiredSize;
            }

            // The cover is measured with the content's desired size, or with the explicit
            // Width/Height when content gives (nearly) zero. If neither applies, the cover is not
            // measured.
            if (!Nearly.Equals(childrenSize, default(Size)))
                logicalCover.Measure(childrenSize);
            else if (!double.IsNaN(Width) && !double.IsNaN(Height))
                logicalCover.Measure(new Size(Width, Height));

            // Only the content size is reported, so cover items never enlarge the element's
            // desired size.
            return childrenSize;
        }

        /// <summary>
        /// Without valid content, the cover is arranged at Bounds less the element's translation. With
        /// content, it is arranged at the origin of the final size.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            Rect bounds;

            // Bounds.Location equals the translate offset, so this yields a rect at (0,0) with the
            // element's Size. Example: bounds (30,40,100,50) become (0,0,100,50).
            if (!logicalChild.ContainsValidContent)
                bounds = Rect.Offset(Bounds, -translateTransform.X, -translateTransform.Y);
            else
            {
                bounds = new Rect(finalSize);
                logicalChild.Arrange(bounds);
            }

            // Elements implementing ITransformedBounds replace the cover rectangle computed above.
            switch (this)
            {
                case ITransformedBounds element:
                    Rect transformedBounds = element.TransformedBounds;
                    // Keeps only the transformed size, then shifts it by the gap to Location.
                    // Example: transformed bounds (20,30,120,60) with Location (30,40) give a
                    // cover rect of (-10,-10,120,60).
                    bounds = new Rect(transformedBounds.Size);
                    if (bounds.IsEmpty)
                    {
                        // An empty transformed size breaks into an attached debugger in debug
                        // builds and then throws. In other cases the empty rect simply skips the
                        // cover arrange below.
                        if (DebuggingProperties.IsDebug && Debugger.IsAttached)
                        {
                            Debugger.Break();
                            throw new ArgumentException("有元素 " + GetType().FullName + " 声明自己是 ITransformedBounds 但是返回的 Size 是空，不能在页面里面存放宽度或高度为空的元素");
                        }
                    }
                    else
                        bounds.Offset(transformedBounds.Location - Location);
                    break;
            }
            
            // The cover is not arranged for an empty rect, so it keeps its previous arrangement.
            if(!bounds.IsEmpty)
                logicalCover.Arrange(bounds);

            return finalSize;
        }

        /// <summary>
        /// 获取调试器显示字符串。
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [UsedImplicitly]
        private string DebuggerDisplay
        {
            get
            {
                // Shows rounded bounds, or nothing when uninitialized, along with the id prefix,
                // rounded angle and z-index. Example: "[Element: 1a2b3c4] [0,0,100,50 90°] [3]".
                var privateBounds = PrivateBounds;
                string bounds = privateBounds.HasValue
                    ? new Rect(Math.Round(privateBounds.Value.X), Math.Round(privateBounds.Value.Y),
                            Math.Round(privateBounds.Value.Width), Math.Round(privateBounds.Value.Height))
                        .ToString(CultureInfo.InvariantCulture)
                    : null;
                var zindex = Panel.GetZIndex(this);

                return $"[{GetType().Name}: {ShortId}] [{bounds} {Math.Round(Rotation)}°] [{zindex}]";
            }
        }

        /// <summary>
        /// 获取的几何图元定义。
        /// </summary>
        [Obsolete("已经改名成 DefineOutline。")]
        public virtual Geometry RigidGeometryDefinition => DefineOutline(new OutlineDefinitionContext());

        /// <summary>
        /// 获取或设置使用元素独立的<see cref="ElementEffect"/>，该<see cref="ElementEffect"/>不会被绘制，需要通过接口<see cref="AddEffect"/>进行绘制。
        /// </summary>
        public ElementEffect ElementEffect { get; set; }

        /// <summary>
        /// 获取承载大部分派发到此 Element 上的输入事件的内容层的可视化对象。
        /// </summary>
        /// <returns>承载大部分派发到此 Element 上的输入事件的内容层的可视化对象。</returns>
        public Visual GetContentPresenter()
        {
            return this.logicalChild;
        }

        /// <summary>
        /// 获取或设置阴影参数信息。
        /// </summary>
        public virtual void SetShadow(ShadowInfo shadowInfo)
        {
            // The outline comes from DefineOutline with a fresh context, together with the current
            // rotation. These numbers are passed to ElementEffect without further meaning visible
            // here.
            ElementEffect.SetShadow(RigidGeometryDefinition, shadowInfo, Rotation, 0, 1);
        }
        /// <summary>
        /// 设置倒影。
        /// </summary>
        /// <param name="reflectionInfo"></param>
        public virtual void SetReflection(ReflectionInfo reflectionInfo)
        {
            // Reflection is set with empty source and target rectangles, so any geometry must come
            // from ElementEffect itself.
            ElementEffect.SetReflection(reflectionInfo, new Rect(), new Rect());
        }
        /// <summary>
        /// 设置光晕。
        /// </summary>
        /// <param name="glowInfo"></param>
        /// <returns>是否成功。</returns>
        public virtual bool SetGlow(GlowInfo glowInfo)
        {
            // The content panel is always a UIElement, since it is stored in a list of UIElement,
            // so this cast does not produce null.
            return ElementEffect.TrySetGlow(glowInfo, GetChildrenVisual() as UIElement);
        }

        /// <summary>
        /// 添加视觉效果
        /// </summary>
        /// <param name="effect"></param>
        /// <param name="isShadow"> 是否是阴影</param>
        public void AddEffect(Visual effect, bool isShadow)
        {
            // Shadows are inserted at position 0, ahead of the other effects. The effect container
            // is itself visual child 0, so all effects sit beneath content and cover.
            if (isShadow)
                this.effectContainer.InsertEffect(0, effect);
            else
                this.effectContainer.AddEffect(effect);
        }

        /// <summary>
        /// 移除视觉效果
        /// </summary>
        /// <param name="effect"></param>
        public void RemoveEffect(Visual effect)
        {
            this.effectContainer.RemoveEffect(effect);
        }

        #region 橡皮擦+遮罩层

        /// <summary>
        /// Enables SetMaskClip, which otherwise returns immediately.
        /// </summary>
        public bool HasMask { get; set; } = false;

        /// <summary>
        /// Enables SetErasedClip, which otherwise returns immediately.
        /// </summary>
        public bool IsErasable { get; set; } = false;

        /// <summary>
        /// While false, each SetErasedClip call resets the clip to a full-size rectangle instead of
        /// subtracting geometry. This class never sets it.
        /// </summary>
        public bool IsErased { get; set; } = false;

        /// <summary>
        /// 根据几何图形，更新元素对应区域的擦除剪切
        /// </summary>
        /// <param name="erasedGeometry"></param>
        /// <param name="sizeChanged"></param>
        public virtual void SetErasedClip(Geometry erasedGeometry, bool sizeChanged, ScaleTransform scale = null)
        {
            // Both clip methods act only when a clip already exists. They never create the first
            // clip from null.
            if (!IsErasable || ClipGeometry == null)
            {
                return;
            }

            // 第一次
            if (!IsErased)
            {
                // The reset clip covers the whole element in local coordinates, (0,0) to
                // Bounds.Size, and the erasedGeometry argument is not applied on this path.
                PathGeometry pathGeometry = new PathGeometry();
                pathGeometry.AddGeometry(new RectangleGeometry(new Rect(new Point(0, 0), Bounds.Size)));
                ClipGeometry = pathGeometry;
            }
            else
            {
                // The resize path from OnBoundsChanged multiplies the clip's scale factors in.
                // Example: an existing M11 of 2 and a new ScaleX of 1.5 give 3. Off-diagonal terms
                // and offsets are dropped.
                if (sizeChanged && scale != null)
                {
                    if (!(ClipGeometry.Transform is MatrixTransform matrixTransform))
                    {
                        matrixTransform = new MatrixTransform(scale.ScaleX, 0, 0, scale.ScaleY, 0, 0);
                    }
                    else
                    {
                        matrixTransform = new MatrixTransform(matrixTransform.Matrix.M11 * scale.ScaleX, 0, 0,
                            matrixTransform.Matrix.M22 * scale.ScaleY, 0, 0);
                    }
                    ClipGeometry.Transform = matrixTransform;
                }
                else
                {
                    // Erasing subtracts the geometry, so erased areas become invisible. The result
                    // is a new geometry, replacing the old clip through the setter.
                    if (erasedGeometry != null)
                        ClipGeometry = Geometry.Combine(ClipGeometry, erasedGeometry, GeometryCombineMode.Exclude, null);
                }
            }
        }

        /// <summary>
        /// 根据几何图形，更新元素对应区域的遮罩剪切
        /// </summary>
        /// <param name="erasedGeometry"></param>
        /// <param name="sizeChanged"></param>
        public void SetMaskClip(Geometry erasedGeometry, bool sizeChanged, ScaleTransform scale = null)
        {
            if (!HasMask || ClipGeometry == null)
            {
                return;
            }
            
            // This uses the same scale composition as SetErasedClip and returns, so a resize call
            // never also combines geometry.
            if (sizeChanged && scale != null)
            {
                if (!(ClipGeometry.Transform is MatrixTransform matrixTransform))
                {
                    matrixTransform = new MatrixTransform(scale.ScaleX, 0, 0, scale.ScaleY, 0, 0);
                }
                else
                {
                    matrixTransform = new MatrixTransform(matrixTransform.Matrix.M11 * scale.ScaleX, 0, 0,
                        matrixTransform.Matrix.M22 * scale.ScaleY, 0, 0);
                }
                ClipGeometry.Transform = matrixTransform;
                return;
            }

            // Masking adds the geometry by union, which makes more of the content visible, the
            // opposite of erasing.
            if (erasedGeometry != null)
                ClipGeometry = Geometry.Combine(ClipGeometry, erasedGeometry, GeometryCombineMode.Union, null);
        }

        /// <summary>
        /// 当前元素的剪切掩码，对应在g.pen中存储的variant
        /// </summary>
        public virtual Geometry ClipGeometry
        {
            get
            {
                // The clip applies only to the content panel, so effects and cover items are never
                // clipped by it.
                return logicalChild.Clip;
            }
            set
            {
                // The old value is captured before assignment so the routed event can report both.
                // The event is raised on every assignment, even when the value is unchanged.
                var oldValue = logicalChild.Clip;
                logicalChild.Clip = value;

                this.RaiseEvent(new ElementClipGeometryChangedEventArgs(Board.ElementClipGeometryChangedEvent, this, oldValue, value));
            }
        }
        #endregion

        #region  AutomationPeer
        //生成AutomationPeer（自动化对等项）
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // UI automation sees this element through a dedicated peer.
            return new ElementAutomationPeer(this);
        }

        #endregion

        /// <summary>
        /// 为调试器提供元素的概要信息。
        /// </summary>
        protected class ElementDebuggerTypeProxy
        {
            /// <summary>
            /// Debugger view over one element. Its members read the live element each time they are
            /// expanded.
            /// </summary>
            private readonly Element parent;

            [UsedImplicitly]
            protected ElementDebuggerTypeProxy(Element parent)
            {
                this.parent = parent;
            }

            [UsedImplicitly]
            public Type Type => parent.GetType();

            [UsedImplicitly]
            public string Name => parent.Name;

            [UsedImplicitly]
            public string Id => parent.Id;

            [UsedImplicitly]
            public string Bounds => parent.PrivateBounds?.ToString(CultureInfo.InvariantCulture);

            [UsedImplicitly]
            public double Rotation => parent.Rotation;

            /// <summary>
            /// Level is the Panel z-index of the element, the same value shown in DebuggerDisplay.
            /// </summary>
            [UsedImplicitly]
            public double Level => Panel.GetZIndex(parent);
        }
    }
}
