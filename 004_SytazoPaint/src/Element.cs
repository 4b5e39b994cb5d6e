/*
 * Implements a WPF canvas element that hosts one child through a content presenter, with a cover
 * panel above it, and places itself through a translate transform and a matrix transform on its
 * own RenderTransform. A rotate transform shared by its visual children turns them. Bounds,
 * Location and Size write into the translate transform and Width/Height. Once the element has a
 * measured or explicit size, they raise a "Bounds" property change and the bubbling BoundsChanged
 * event. _isSettingFromOwnBoundsProperty mutes the per-part notifications while Bounds sets both
 * parts, so one combined event fires. Layout size changes come back through a private ActualSize
 * binding that queues at most one deferred "Bounds" notification, and erase and mask clips on the
 * content presenter are rescaled when the size changes.
 */
namespace Sytazo.Paint
{
    using System;
    using System.Collections;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Markup;
    using System.Windows.Media;
    using Sytazo.Diagnostics.Annotations;
    using Sytazo.Mathematics;

    [ContentProperty("Child")]
    [DefaultProperty("Child")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    [DebuggerTypeProxy(typeof(ElementDebuggerTypeProxy))]
    public class Element : FrameworkElement, IExtensible<Element>, INotifyPropertyChanged, IIdDefinition
    {
        [NotNull]
        public string Id
        {
            // The first read creates a 32-character hex GUID without hyphens ("N" format) and
            // caches it, so the Id is stable from then on even if never set.
            get { return _id ?? (_id = NewId()); }
            private set
            {
                // Null and empty are both rejected; an equal value leaves the field untouched.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("value");
                }
                if (!value.Equals(_id))
                {
                    _id = value;
                }
            }
        }

        internal string ShortId
        {
            // Ids shorter than seven characters are returned whole, so Substring never runs past
            // the end.
            get { return Id.Length < 7 ? Id : Id.Substring(0, 7); }
        }

        [Obsolete("Element 不应该被修改，如果需要在存储修改，请使用 ISetElementId.SetId修改。")]
        public void SetId([NotNull] string id)
        {
            Id = id;
        }

        /// <summary>
        /// Explicit interface implementation gives storage code a non-obsolete route to the same
        /// private setter.
        /// </summary>
        void IIdDefinition.SetId([NotNull] string id)
        {
            Id = id;
        }

        private string _id;

        public Element()
        {
            this._rotateTransform = new RotateTransform();
            this._translateTransform = new TranslateTransform();
            this._matrixTransform = new MatrixTransform();
            // The collection starts as presenter at index 0 and cover at index 1; AddEffect
            // inserts effects in front of them, and GetVisualChild's index shift depends on this
            // order.
            this._children = new VisualCollection(this) {(this._contentPresenter = new ContentPresenter()), (this._cover = new Grid())};

            // Relative origin (0.5, 0.5) is the centre, so children rotate about their own middle.
            LogicalOriginPoint = new Point(0.5, 0.5);

            // One TransformGroup is shared by every child present now, so changing
            // _rotateTransform.Angle turns content and cover together while the element's own
            // transform stays unrotated.
            TransformGroup renderTransform = new TransformGroup();
            renderTransform.Children.Add(_rotateTransform);
            foreach (var child in _children.OfType<UIElement>())
            {
                child.RenderTransformOrigin = LogicalOriginPoint;
                child.RenderTransform = renderTransform;
            }

            // Translation is applied before the matrix; Location lives in the translate transform
            // rather than in layout, so moving the element does not re-run layout.
            TransformGroup transformGroup = new TransformGroup();
            transformGroup.Children.Add(this._translateTransform);
            transformGroup.Children.Add(this._matrixTransform);
            this.RenderTransform = transformGroup;

            _extensions = new ExtensionCollection<Element>(this);
            this.ElementEffect = new ElementEffect(this);

            // Merging ActualWidth and ActualHeight into one Size means a change to either one
            // fires ActualSizeProperty's callback, which schedules a deferred Bounds notification.
            var multibinding = new MultiBinding
            {
                Converter = new NotifyWidthHeightConverter()
            };

            Collection<BindingBase> bindingBases = multibinding.Bindings;
            bindingBases.Add(new Binding
            {
                Source = this,
                Mode = BindingMode.OneWay,
                Path = new PropertyPath(ActualWidthProperty.Name)
            });
            bindingBases = multibinding.Bindings;
            bindingBases.Add(new Binding
            {
                Source = this,
                Mode = BindingMode.OneWay,
                Path = new PropertyPath(ActualHeightProperty.Name)
            });

            SetBinding(ActualSizeProperty, multibinding);
        }

        /// <summary>
        /// The old child leaves the logical tree before the new one joins, and presenter content
        /// follows; AffectsMeasure makes the element remeasure with the new child.
        /// </summary>
        public static readonly DependencyProperty ChildProperty =
            DependencyProperty.Register("Child", typeof(UIElement), typeof(Element),
                new FrameworkPropertyMetadata(
                    null
                    , FrameworkPropertyMetadataOptions.AffectsMeasure
                    , delegate(DependencyObject o, DependencyPropertyChangedEventArgs args)
                    {
                        Element element = (Element) o;
                        UIElement oldChild = (UIElement)args.OldValue;
                        UIElement newChild = (UIElement)args.NewValue;

                        if (oldChild != null)
                        {
                            element._contentPresenter.Content = null;
                            element.RemoveLogicalChild(oldChild);
                        }
                        if (newChild != null)
                        {
                            element.AddLogicalChild(newChild);
                            element._contentPresenter.Content = args.NewValue;
                        }
                    }));

        public ExtensionCollection<Element> Extensions
        {
            get { return _extensions; }
        }

        public double Level
        {
            // Level is stored as an attached property owned by Slide, not on this element.
            get { return Slide.GetLevel(this); }
            set { Slide.SetLevel(this, value); }
        }

        public UIElement Child
        {
            get { return (UIElement)GetValue(ChildProperty); }
            set { SetValue(ChildProperty, value); }
        }

        public static readonly RoutedEvent BoundsChangedEvent =
            EventManager.RegisterRoutedEvent("BoundsChangedEvent", RoutingStrategy.Bubble, typeof(ValueChangedRoutedEventHandler<Rect>), typeof(Element));

        public event ValueChangedRoutedEventHandler<Rect> BoundsChanged
        {
            add { AddHandler(BoundsChangedEvent, value); }
            remove { RemoveHandler(BoundsChangedEvent, value); }
        }

        /// <summary>
        /// Skipped while the Bounds setter is writing its parts. A width or height change over 0.01
        /// rescales both clips by new/old, e.g. width 100 to 150 gives ScaleX 1.5.
        /// </summary>
        protected void OnBoundsChanged(Rect oldBounds, Rect newBounds)
        {
            if (!_isSettingFromOwnBoundsProperty)
            {
                if (Math.Abs(oldBounds.Width - newBounds.Width) > 0.01 || Math.Abs(oldBounds.Height - newBounds.Height) > 0.01)
                {
                    SetErasedClip(null, true,
                        new ScaleTransform(newBounds.Width / oldBounds.Width,
                            newBounds.Height / oldBounds.Height));
                    SetMaskClip(null, true,
                        new ScaleTransform(newBounds.Width / oldBounds.Width,
                            newBounds.Height / oldBounds.Height));
                }

                OnPropertyChanged("Bounds");
                RaiseEvent(new ValueChangedRoutedEventArgs<Rect>(BoundsChangedEvent, oldBounds, newBounds, this));
            }
        }

        private bool _isBoundsChangeNotifyRequired;

        private void NotifyBoundsChangedLazy()
        {
            // The flag coalesces: any number of ActualSize changes before the dispatcher runs
            // produce one notification.
            if (this._isBoundsChangeNotifyRequired)
            {
                return;
            }
            this._isBoundsChangeNotifyRequired = true;
            Dispatcher.BeginInvoke(new Action(NotifyBoundsChangedCore));
        }

        private void NotifyBoundsChangedCore()
        {
            // Cleared before raising, so a size change caused by a handler can schedule another
            // round.
            this._isBoundsChangeNotifyRequired = false;
            this.OnPropertyChanged("Bounds");
        }

        private bool IsBoundsInitialzied
        {
            // True once layout produced a non-zero DesiredSize or both Width and Height are
            // explicit; until then the setters write quietly and raise nothing.
            get { return DesiredSize != default(Size) || !double.IsNaN(Width) && !double.IsNaN(Height); }
        }

        public virtual Rect Bounds
        {
            // Reading Size may force a layout pass or throw, as its getter shows.
            get { return new Rect(Location, Size); }
            set
            {
                // Makes the Location and Size setters take their quiet branch, so only this setter
                // reports the change.
                _isSettingFromOwnBoundsProperty = true;

                // Before initialisation, both parts are written without comparing or notifying.
                if (!IsBoundsInitialzied)
                {
                    try
                    {
                        Location = value.Location;
                        Size = value.Size;
                    }
                    finally
                    {
                        _isSettingFromOwnBoundsProperty = false;
                    }
                }
                else
                {
                    bool location = false;
                    bool size = false;
                    // Old bounds are captured before any write. The flag is reset in finally even
                    // if Size throws. Then OnBoundsChanged runs once with the requested rectangle,
                    // which may differ from the stored one because Size rounds to two decimals.
                    Rect old = Bounds;
                    try
                    {
                        if (Location != value.Location)
                        {
                            location = true;
                            Location = value.Location;
                        }
                        if (Size != value.Size)
                        {
                            size = true;
                            Size = value.Size;
                        }
                    }
                    finally
                    {
                        _isSettingFromOwnBoundsProperty = false;
                    }
                    if (location || size)
                    {
                        OnBoundsChanged(old, value);
                    }
                }
            }
        }

        public virtual Point Location
        {
            // Location is the translation offset, not the layout position assigned by a parent
            // panel.
            get { return new Point(this._translateTransform.X, this._translateTransform.Y); }
            set
            {
                if (_isSettingFromOwnBoundsProperty || !IsBoundsInitialzied)
                {
                    this._translateTransform.X = value.X;
                    this._translateTransform.Y = value.Y;
                }
                else
                {
                    // Snapshots before and after let the event carry full rectangles even though
                    // only the offset moved.
                    Rect old = Bounds;
                    this._translateTransform.X = value.X;
                    this._translateTransform.Y = value.Y;
                    Rect @new = Bounds;
                    OnBoundsChanged(old, @new);
                }
            }
        }

        protected virtual Size Size
        {
            get
            {
                // Escalates from UpdateLayout to a measure with unlimited space before giving up
                // with an exception.
                if (!IsBoundsInitialzied)
                {
                    UpdateLayout();

                    if (!IsBoundsInitialzied)
                    {
                        Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

                        if (!IsBoundsInitialzied)
                        {
                            throw new InvalidOperationException(
                                string.Format(
                                    "无法测量得到元素的尺寸，这可能是实际元素布局过程中的 BUG。元素类型：{0}。",
                                    GetType().Name));
                        }
                    }
                }

                // Explicit Width and Height win; if either is NaN the measured DesiredSize is
                // used.
                if (double.IsNaN(Width) || double.IsNaN(Height))
                {
                    return this.DesiredSize;
                }
                else
                {
                    return new Size(Width, Height);
                }
            }
            set
            {
                // Compared before validation and rounding, so only an exact match with the current
                // Width and Height short-circuits.
                if (Equals(Width, value.Width) && Equals(Height, value.Height)) return;

                // Size.Empty has negative-infinity dimensions and cannot describe an element.
                if (value.Equals(Size.Empty))
                {
                    throw new ArgumentException(string.Format("{0}: 空大小不能作为元素的尺寸。", GetType().Name), "value");
                }
                if (double.IsNaN(value.Width) || double.IsNaN(value.Height))
                {
                    throw new ArgumentException(string.Format("{0}: System.Double.NaN 不能作为元素边界范围中的任意一个值。", GetType().Name), "value");
                }
                // Rounds to two decimals, e.g. 100.456 becomes 100.46; a value such as 0.004
                // rounds to 0 and is rejected just below.
                value = new Size(Math.Round(value.Width, 2), Math.Round(value.Height, 2));
                if (Equals(value.Width, 0d) || Equals(value.Height, 0d))
                {
                    throw new ArgumentException(string.Format("{0}: 0 不能作为元素的宽度或高度。", GetType().Name), "value");
                }

                if (_isSettingFromOwnBoundsProperty || !IsBoundsInitialzied)
                {
                    Width = value.Width;
                    Height = value.Height;
                }
                else
                {
                    Rect old = Bounds;
                    Width = value.Width;
                    Height = value.Height;
                    Rect @new = Bounds;
                    OnBoundsChanged(old, @new);
                }
            }
        }

        public static readonly RoutedEvent RotatedEvent =
            EventManager.RegisterRoutedEvent("RotatedEvent", RoutingStrategy.Bubble, typeof(ValueChangedRoutedEventHandler<double>), typeof(Element));

        public event ValueChangedRoutedEventHandler<double> Rotated
        {
            add { AddHandler(RotatedEvent, value); }
            remove { RemoveHandler(RotatedEvent, value); }
        }

        /// <summary>
        /// Uses the same suppression flag as OnBoundsChanged.
        /// </summary>
        protected void OnRotationChanged(double oldAngle, double newAngle)
        {
            if (!_isSettingFromOwnBoundsProperty)
            {
                OnPropertyChanged("Rotation");
                RaiseEvent(new ValueChangedRoutedEventArgs<double>(RotatedEvent, oldAngle, newAngle, this));
            }
        }

        public virtual double Rotation
        {
            get { return _rotateTransform.Angle; }
            set {
                // Normalises into [0, 360): -30 gives (-30 % 360 + 360) % 360 = 330, and 725 gives
                // 5; in-range values skip the arithmetic.
                if (value < 0 || value >= 360)
                {
                    value = (value % 360 + 360) % 360;
                }
                if (Equals(this._rotateTransform.Angle, value)) return;
                double oldAngle = this._rotateTransform.Angle;
                this._rotateTransform.Angle = value;
                // Before bounds are initialised the angle is stored silently.
                if (IsBoundsInitialzied)
                {
                    OnRotationChanged(oldAngle, value);
                }
            }
        }

        public virtual Matrix Transform
        {
            get { return _matrixTransform.Matrix; }
            set
            {
                // Equal matrices are skipped; no event is raised for this property.
                if (Equals(this._matrixTransform.Matrix, value)) return;
                this._matrixTransform.Matrix = value;
            }
        }

        /// <summary>
        /// Only read by the constructor; SetRenderOriginPoint changes the children's origin without
        /// updating this value.
        /// </summary>
        public Point LogicalOriginPoint { get; set; }

        public bool ShowRotateOrigin { get; set; }

        public void SetRenderOriginPoint(Point origin)
        {
            // Applies to every current visual child, including effects inserted by AddEffect.
            foreach (var child in _children.OfType<UIElement>())
            {
                child.RenderTransformOrigin = origin;
            }
        }

        public UIElementCollection Covers
        {
            // Cover content is drawn above the presenter because it comes later in the visual
            // collection, and it is rotated with it.
            get { return _cover.Children; }
        }

        protected sealed override int VisualChildrenCount
        {
            // Without a Child the count is one less and GetVisualChild shifts every index up by
            // one, so the first entry of _children is never reported.
            get { return Child == null ? _children.Count - 1 : _children.Count; }
        }

        protected sealed override Visual GetVisualChild(int index)
        {
            return _children[Child == null ? index + 1 : index];
        }

        protected override IEnumerator LogicalChildren
        {
            // Only Child is a logical child; cover and effects are visual only.
            get
            {
                if (Child != null)
                {
                    yield return Child;
                }
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            //优先考虑子元素的大小：
            //如有子元素，优先按子元素确定大小
            //如无子元素，优先按既定大小（如果也无既定大小，则按0处理）
            Size child;
            if (Child == null)
            {
                child = default(Size);
            }
            else
            {
                _contentPresenter.Measure(availableSize);
                child = _contentPresenter.DesiredSize;
            }

            // Child sizes within 0.00001 of zero count as none, and the cover then falls back to
            // explicit Width and Height if both are set, otherwise it is not measured.
            if (!Nearly.Equals(child, default(Size), 0.00001))
            {
                _cover.Measure(child);
            }
            else if (!double.IsNaN(Width) && !double.IsNaN(Height))
            {
                _cover.Measure(new Size(Width, Height));
            }

            // The element's desired size is the child's desired size alone, or zero without a
            // child.
            return child;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Rect arrange;
            if (Child == null)
            {
                //没有 Child 的时候只有 Size 属性在发挥作用，这时候 Size 应该是 Bounds
                arrange = Rect.Offset(Bounds, -_translateTransform.X, -_translateTransform.Y);
            }
            else
            {
                arrange = new Rect(finalSize);
                _contentPresenter.Arrange(arrange);
            }
            // Elements exposing transformed bounds have the cover follow them relative to
            // Location, e.g. transformed (40,10,120,60) with Location (50,20) gives
            // (-10,-10,120,60).
            ITransformedBounds element = this as ITransformedBounds;
            if (element != null)
            {
                Rect transfrom = element.TransformedBounds;
                arrange = new Rect(transfrom.Size);
                arrange.Offset(transfrom.Location - Location);
            }
            _cover.Arrange(arrange);

            // finalSize is returned unchanged whatever rectangle the cover received.
            return finalSize;
        }

        private Size ActualSize
        {
            get { return (Size) GetValue(ActualSizeProperty); }
        }

        /// <summary>
        /// Private and never set directly; it exists only to feed the binding's change callback.
        /// </summary>
        private static readonly DependencyProperty ActualSizeProperty =
            DependencyProperty.Register("ActualSize", typeof(Size), typeof(Element),
                new PropertyMetadata(default(Size), delegate(DependencyObject o, DependencyPropertyChangedEventArgs args)
                {
                    Element element = ((Element)o);
                    element.NotifyBoundsChangedLazy();
                }));

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocatorAttribute]
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            var handler = PropertyChanged;

            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private static string NewId()
        {
            return Guid.NewGuid().ToString("N");
        }

        [UsedImplicitly]
        [DebuggerBrowsable(DebuggerBrowsableState.Collapsed)]
        private string DebuggerDisplay
        {
            get
            {
                // Reads Bounds, so showing this in a debugger can trigger the layout escalation in
                // Size.
                return string.Format("[{0}][{1}: {2}][{3} {4}°]", Level, GetType().Name, ShortId, Bounds, Math.Round(this.Rotation));
            }
        }
        /// <summary>
        /// The rectangle sits at the local origin, with size only and no offset, matching the space
        /// the content is drawn in.
        /// </summary>
        public virtual Geometry BoundGeometry
        {
            get
            {
                Rect rect = new Rect(new Point(0, 0), Bounds.Size);
                return new RectangleGeometry(rect);
            }
        }

        public Visual GetContentPresenter()
        {
            return _contentPresenter;
        }

        public virtual void SetShadow(ShadowInfo shadowInfo)
        {
            // Shadow shape follows BoundGeometry and the current Rotation.
            ElementEffect.SetShadow(BoundGeometry, shadowInfo, Rotation, 0, 1);
        }

        public virtual void SetReflection(ReflectionInfo reflectionInfo)
        {
            ElementEffect.SetReflection(reflectionInfo, default(Rect), default(Rect));
        }

        public void AddEffect(Visual effect, bool isShadow)
        {
            // Shadows go to index 0, under everything. Other effects go to index 0 when only
            // presenter and cover exist, otherwise to index 1, above whatever sits first but below
            // the content.
            if (isShadow)
            {
                this._children.Insert(0, effect);
            }
            else
            {
                if (this._children.Count == 2)
                    this._children.Insert(0, effect);
                else
                    this._children.Insert(1, effect);
            }
        }

        public void RemoveEffect(Visual effect)
        {
            // Effects that are not present are ignored instead of raising an error.
            if (this._children.Contains(effect))
                this._children.Remove(effect);
        }

        private readonly RotateTransform _rotateTransform;
        private readonly TranslateTransform _translateTransform;
        private readonly MatrixTransform _matrixTransform;
        /// <summary>
        /// Set only inside the Bounds setter; it mutes the per-part notifications of Location,
        /// Size, OnBoundsChanged and OnRotationChanged.
        /// </summary>
        private bool _isSettingFromOwnBoundsProperty;
        private readonly ExtensionCollection<Element> _extensions;
        private readonly VisualCollection _children;
        private readonly ContentPresenter _contentPresenter;
        /// <summary>
        /// Created in the constructor with this element as its owner; shadow and reflection calls
        /// go through it.
        /// </summary>
        public ElementEffect ElementEffect;
        private readonly Panel _cover;

        /// <summary>
        /// 该元素是否有mask属性
        /// </summary>
        public bool HasMask { get; set; }

        /// <summary>
        /// 该元素是否可以被擦除
        /// </summary>
        public bool IsErasable { get; set; }

        /// <summary>
        /// 该元素是否已经被擦除
        /// </summary>
        public bool IsErased { get; set; }

        public virtual void SetErasedClip(Geometry erasedGeometry, bool sizeChanged, ScaleTransform scale = null)
        {
            // Does nothing unless the element is erasable and already has a clip.
            if (!IsErasable || ClipGeometry == null) return;
            // Not yet erased: the clip is reset to the full local bounds rectangle and
            // erasedGeometry is ignored.
            if (!IsErased)
            {
                PathGeometry geometry = new PathGeometry();
                geometry.AddGeometry(new RectangleGeometry(new Rect(new Point(0, 0), Bounds.Size)));
                ClipGeometry = geometry;
            }
            else if (sizeChanged && scale != null)
            {
                // Scales multiply into the existing diagonal, e.g. M11 1.5 with ScaleX 2 gives 3;
                // any offset or skew terms of the old transform are replaced by zeros.
                var matrixTransform = ClipGeometry.Transform as MatrixTransform;
                matrixTransform = matrixTransform == null
                    ? new MatrixTransform(new Matrix(scale.ScaleX, 0, 0, scale.ScaleY, 0, 0))
                    : new MatrixTransform(matrixTransform.Matrix.M11 * scale.ScaleX, 0, 0,
                        matrixTransform.Matrix.M22 * scale.ScaleY, 0, 0);
                ClipGeometry.Transform = matrixTransform;
            }
            else if (erasedGeometry != null)
            {
                // Exclude cuts the erased area out of the visible region.
                ClipGeometry = Geometry.Combine(ClipGeometry, erasedGeometry, GeometryCombineMode.Exclude, null);
            }
        }

        public void SetMaskClip(Geometry erasedGeometry, bool sizeChanged, ScaleTransform scale = null)
        {
            // Mirrors SetErasedClip without the reset branch; Union adds the new geometry to the
            // visible mask region.
            if (!HasMask || ClipGeometry == null) return;

            if (sizeChanged && scale != null)
            {
                var matrixTransform = ClipGeometry.Transform as MatrixTransform;
                matrixTransform = matrixTransform == null
                    ? new MatrixTransform(new Matrix(scale.ScaleX, 0, 0, scale.ScaleY, 0, 0))
                    : new MatrixTransform(matrixTransform.Matrix.M11 * scale.ScaleX, 0, 0,
                        matrixTransform.Matrix.M22 * scale.ScaleY, 0, 0);
                ClipGeometry.Transform = matrixTransform;
            }
            else if (erasedGeometry != null)
            {
                ClipGeometry = Geometry.Combine(ClipGeometry, erasedGeometry, GeometryCombineMode.Union, null);
            }
        }

        public virtual Geometry ClipGeometry
        {
            // The clip lives on the content presenter, so covers and effects are not clipped.
            get { return _contentPresenter.Clip; }
            set
            {
                _contentPresenter.Clip = value;
                // Every assignment raises Board's event, including null or an unchanged geometry.
                RaiseEvent(new ElementClipGeometryChangedEventArgs(Board.ElementClipGeometryChangedEvent, this));
            }
        }

        private class NotifyWidthHeightConverter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // Values arrive in binding order: ActualWidth first, then ActualHeight.
                return new Size((double)values[0], (double)values[1]);
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                // Never reached, since both bindings are OneWay.
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Gives the debugger a short property view in place of the full FrameworkElement member
        /// list.
        /// </summary>
        protected class ElementDebuggerTypeProxy
        {
            private readonly Element _parent;

            [UsedImplicitly]
            protected ElementDebuggerTypeProxy(Element parent)
            {
                _parent = parent;
            }

            [UsedImplicitly]
            public Type Type
            {
                get { return _parent.GetType(); }
            }

            [UsedImplicitly]
            public string Name
            {
                get { return _parent.Name; }
            }

            [UsedImplicitly]
            public string Id
            {
                get { return _parent.Id; }
            }

            [UsedImplicitly]
            public Rect Bounds
            {
                get { return _parent.Bounds; }
            }

            [UsedImplicitly]
            public double Rotation
            {
                get { return _parent.Rotation; }
            }

            [UsedImplicitly]
            public double Level
            {
                get { return _parent.Level; }
            }
        }
    }
}
