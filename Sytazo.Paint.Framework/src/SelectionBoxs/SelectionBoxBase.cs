/*
 * A WPF element that draws a selection frame around the selected elements: it turns a bounds
 * rectangle and a rotation into a translate and a rotate render transform, and lays out its
 * children at the bounds size. With exactly one selected element, the box subscribes to that
 * element's bounds-changed routed event and property changes while loaded, so the frame follows
 * the element. With several elements it uses their combined outer bounds and no rotation. The
 * NotifyTransformStarting, NotifyTransformStarted and NotifyTransformCompleted calls set a shared
 * transform state, which mutes those updates during a transform and decides whether selection
 * padding is added. SelectedElements must be set before the first measure, because computing the
 * frame throws when it is null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Markup;
using Sytazo.ComponentModel;
using Sytazo.Linq;
using Sytazo.Paint.Framework.Automation.Peers;
using Sytazo.Paint.Framework.Controls;
using Sytazo.Windows.Controls;

namespace Sytazo.Paint.Framework.SelectionBoxs
{
    /// <summary>
    /// 提供选择框的基本UI表示法。
    /// </summary>
    [ContentProperty(nameof(Children))]
    public class SelectionBoxBase : FrameworkElement, ISelectionBox, ISelectionOperator, ISlideLayeredOperator
    {
        #region 私有字段

        /// <summary>
        /// The rotate transform is added before the translate transform, so the box turns about its
        /// render origin first and is then moved to Bounds.X and Bounds.Y.
        /// </summary>
        private readonly TransformGroup _transformGroup = new TransformGroup();
        /// <summary>
        /// The Bounds property callback keeps X and Y equal to Bounds.X and Bounds.Y.
        /// </summary>
        private readonly TranslateTransform _translateTransform = new TranslateTransform();
        /// <summary>
        /// The Rotation property callback keeps Angle equal to Rotation.
        /// </summary>
        private readonly RotateTransform _rotateTransform = new RotateTransform();
        /// <summary>
        /// 为UI布局提供基础。
        /// </summary>
        private UIElementCollection _uiElementChildren;
        /// <summary>
        /// 包含Content的布局控件。
        /// </summary>
        private Grid _layoutRoot;
        /// <summary>
        /// 目前继位于选框上的元素选择更新后触发。
        /// </summary>
        private EventHandler<EventArgs> _selectionUpdated;
        /// <summary>
        /// Raised by the SelectedElements setter after OnSelectedElementChanged has run, even when
        /// the new list is null or is the same list.
        /// </summary>
        private EventHandler<EventArgs> _selectedElementChanged;
        /// <summary>
        /// 被选择的元素集合。
        /// </summary>
        private IList<Element> _selectedElements;
        /// <summary>
        /// 处理 BoundsChanged2Event 事件。
        /// </summary>
        private readonly ValueChangedRoutedEventHandler<Rect> _boundsChangedEventHandler;
        private Thickness _boundsThickness;

        /// <summary>
        /// Defaults to TransformCompleted (0). Padding is added to the frame only in that state,
        /// and element change notifications are ignored only in Transforming.
        /// </summary>
        private TransformState _transformState;

        private enum TransformState
        {
            TransformCompleted = 0,
            /// <summary>
            /// Set by NotifyTransformStarting. The frame is computed without padding, but element
            /// changes still update it.
            /// </summary>
            TransformStarting = 1,
            /// <summary>
            /// Set by NotifyTransformStarted and kept until NotifyTransformCompleted.
            /// </summary>
            Transforming = 2,
        }
        #endregion

        #region  构造函数 Constructor

        /// <summary>
        /// 初始化 <see cref="SelectionBoxBase"/> 类的新实例。
        /// </summary>
        public SelectionBoxBase()
        {
            // Initialize only registers the Loaded and Unloaded handlers, so the handler delegate
            // assigned next is first used when Loaded fires.
            Initialize();
            // The delegate is stored once so that AddHandler and RemoveHandler get the same
            // instance; RemoveHandler only detaches a matching delegate.
            _boundsChangedEventHandler = OnBoundsChanged;
        }
        #endregion

        #region 公共事件 Events

        /// <summary>
        /// 发生在目标元素选择集合或Bounds、Rotation值更新后。
        /// </summary>
        public event EventHandler<EventArgs> SelectionUpdated
        {
            // Backed by a private field so that OnSelectionUpdated can raise it directly.
            add => _selectionUpdated += value;
            remove => _selectionUpdated -= value;
        }

        /// <summary>
        /// 当选择元素集合发生更新时触发。
        /// </summary>
        public event EventHandler<EventArgs> SelectedElementChanged
        {
            add => _selectedElementChanged += value;
            remove => _selectedElementChanged -= value;
        }
        #endregion

        #region  用户界面配置 UI Configuration

        /// <summary>
        /// 当选框 Unloaded 事件
        /// </summary>
        private void SelectionBoxBase_Unloaded(object sender, RoutedEventArgs e)
        {
            // Only a single selected element is ever subscribed (see the Loaded handler), so only
            // that case is unsubscribed; with zero or several elements nothing is detached.
            if( Box.SelectedElements.Count == 1 )
            {
                Element element = Box.SelectedElements.First();
                element.PropertyChanged -= Element_PropertyChanged;
                element.RemoveHandler(Element.BoundsChanged2Event, _boundsChangedEventHandler);
            }
        }

        /// <summary>
        /// 当选框 Loaded 事件
        /// </summary>
        private void SelectionBoxBase_Loaded(object sender, RoutedEventArgs e)
        {
            if( Box.SelectedElements.Count == 1 )
            {
                Element element = Box.SelectedElements.First();
                // Removing before adding keeps exactly one subscription when Loaded fires again or
                // the SelectedElements setter calls this for an element that is already
                // subscribed.
                element.PropertyChanged -= Element_PropertyChanged;
                element.RemoveHandler(Element.BoundsChanged2Event, _boundsChangedEventHandler);
                element.PropertyChanged += Element_PropertyChanged;
                element.AddHandler(Element.BoundsChanged2Event, _boundsChangedEventHandler);
                // Resynchronises the frame, because the element may have moved while the box was
                // not listening.
                UpdateBoundsAndRotation();
            }
        }

        /// <summary>
        /// 适配元素 Bounds 值的变化。
        /// </summary>
        private void OnBoundsChanged(object sender, ValueChangedRoutedEventArgs<Rect> e)
        {
            // During an active transform the frame is not driven by element changes;
            // NotifyTransformCompleted recomputes it afterwards.
            if( IsTransforming )
                return;
            if( SelectedElements.Contains(sender) )
            {
                UpdateBoundsAndRotation();
            }
        }

        /// <summary>
        /// 更新 Bounds 和 Rotation 值
        /// </summary>
        private void UpdateBoundsAndRotation()
        {
            // Padding from ISelectionPadding is included only when no transform is in progress. In
            // TransformStarting and Transforming the frame is the bare outline.
            UpdateBoundsAndRotation(_transformState == TransformState.TransformCompleted);
        }

        private void UpdateBoundsAndRotation(bool containsPadding)
        {
            (Rect bounds, double rotation) = GetElementsFrame(containsPadding);
            // An invalid rectangle throws when DebuggingProperties.IsDebug is set. Otherwise it
            // collapses to a zero rectangle at the origin, so the transform and layout still
            // receive usable values.
            if( !DataValidator.IsRectValid(bounds) )
            {
                #region 是否错误设置Padding
                if( DebuggingProperties.IsDebug )
                    throw new InvalidOperationException("bounds的值不是有效的数值");
                #endregion
                bounds = new Rect(0, 0, 0, 0);
            }
            // Setting Bounds moves the translate transform and invalidates measure
            // (AffectsMeasure); setting Rotation sets the rotate angle.
            Bounds = bounds;
            Rotation = rotation;
        }

        #endregion

        #region 附加行为 Behaviors

        /// <summary>
        /// 处理元素属性改变。适配元素 Rotation 属性改变。
        /// </summary>
        private void Element_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if( IsTransforming )
                return;
            // Matches any element property change raised with the name registered here,
            // "Rotation". Bounds changes arrive through the routed event instead.
            if( e.PropertyName == RotationProperty.Name )
            {
                UpdateBoundsAndRotation();
            }
        }

        #endregion

        #region  依赖属性 Dependency Property Registrations

        /// <summary>
        /// Only X and Y reach the transform here; width and height reach the layout through
        /// MeasureOverride and ArrangeOverride. For example, Bounds (10,20,100,50) gives a
        /// translation of (10,20) and a box measured at 100×50. The Rect.Empty default makes
        /// measure and arrange return a zero size.
        /// </summary>
        public static readonly DependencyProperty BoundsProperty =
            DependencyProperty.Register(
            nameof(Bounds),
            typeof(Rect),
            typeof(SelectionBoxBase),
            new FrameworkPropertyMetadata(Rect.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsMeasure,
                (o, args) =>
                {
                    var thiz = (SelectionBoxBase)o;
                    var value = (Rect)args.NewValue;
                    thiz._translateTransform.X = value.X;
                    thiz._translateTransform.Y = value.Y;
                }));

        /// <summary>
        /// Angle in degrees, as RotateTransform uses. Measure is not invalidated because only the
        /// render transform changes.
        /// </summary>
        public static readonly DependencyProperty RotationProperty =
            DependencyProperty.Register(
            nameof(Rotation),
            typeof(double),
            typeof(SelectionBoxBase),
            new FrameworkPropertyMetadata(0.0, (o, args) =>
            {
                var thiz = (SelectionBoxBase)o;
                var value = (double)args.NewValue;
                thiz._rotateTransform.Angle = value;
            }));

        /// <summary>
        /// 附加到选框上的视觉元素。
        /// </summary>
        public static readonly DependencyProperty AttachmentProperty =
            DependencyProperty.Register(
            nameof(Attachment),
            typeof(UIElement),
            typeof(SelectionBoxBase),
            new FrameworkPropertyMetadata(default(UIElement),
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnAttachmentChanged));

        #endregion

        #region  变更通知属性回调 Property Change Notification Handlers

        /// <summary>
        /// Attachment is kept as one child of the inner Grid. Replacing it removes the old element
        /// and adds the new one; setting null only removes.
        /// </summary>
        private static void OnAttachmentChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var thiz = (SelectionBoxBase)d;
            var oldValue = (UIElement)e.OldValue;
            var newValue = (UIElement)e.NewValue;
            if( oldValue != null )
                thiz.Children.Remove(oldValue);
            if( newValue != null )
                thiz.Children.Add(newValue);
        }

        /// <summary>
        /// 初始化布局 Transform 组，包含 Rotate 和 Translate。
        /// </summary>
        internal void InitializeTransformGroup()
        {
            // The centre origin makes rotation turn about the middle of the box; the translation
            // applied after it then places the box at Bounds' top-left.
            RenderTransformOrigin = new Point(0.5, 0.5);
            _transformGroup.Children.Add(_rotateTransform);
            _transformGroup.Children.Add(_translateTransform);
            RenderTransform = _transformGroup;
        }
        #endregion

        #region  构造初始化 Initialization

        /// <summary>
        /// 适配 Control 模板的默认值。使具备模板的特性。
        /// </summary>
        private void Initialize()
        {
            // Control-like defaults: no focus rectangle, and the box can take keyboard focus.
            FocusVisualStyle = null;
            Focusable = true;
            _layoutRoot = new Grid();
            // The wrapper around the Grid is the only entry in _uiElementChildren, so it is the
            // single visual and logical child of the box.
            var boundsThickness = new BoardUnitBox
            {
                Child = _layoutRoot
            };
            // Passing this as both visual parent and logical parent makes additions to the
            // collection register the child in both trees.
            _uiElementChildren = new UIElementCollection(this, this);
            _uiElementChildren.Add(boundsThickness);

            // 提供选择框附加组合值
            HorizontalAlignment = HorizontalAlignment.Left;
            // Left and top alignment anchors the layout slot at the parent's origin, so the
            // translate transform alone positions the box.
            VerticalAlignment = VerticalAlignment.Top;

            // 初始化 Transform 组。
            InitializeTransformGroup();
            Loaded += SelectionBoxBase_Loaded;
            Unloaded += SelectionBoxBase_Unloaded;
        }

        #endregion

        #region 选框基础公共属性

        /// <summary>
        /// 被选择的元素集合。
        /// </summary>
        public IList<Element> SelectedElements
        {
            get => _selectedElements;
            set
            {
                // Handlers are moved from the old single element to the new one only while loaded;
                // when not loaded, the Loaded handler subscribes later.
                if( IsLoaded && _selectedElements != null )
                    SelectionBoxBase_Unloaded(this, null);
                _selectedElements = value;
                if( IsLoaded && _selectedElements != null )
                    SelectionBoxBase_Loaded(this, null);
                // The virtual hook runs before external SelectedElementChanged subscribers are
                // notified.
                OnSelectedElementChanged(this, EventArgs.Empty);
                _selectedElementChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 在选择改变时执行一些操作。
        /// </summary>
        protected virtual void OnSelectedElementChanged(object sender, EventArgs e)
        {
            // A null or empty selection leaves Bounds and Rotation at their previous values, so
            // GetElementsFrame's null and empty branches are not reached from here.
            if( _selectedElements != null  &&  _selectedElements.Any() )
            {
                UpdateBoundsAndRotation();
            }
        }

        /// <summary>
        /// 获取属于选框的视觉元素。
        /// </summary>
        public UIElementCollection Children => _layoutRoot.Children;

        /// <summary>
        /// 获取布局容器内的所有视觉子元素。
        /// </summary>
        public UIElementCollection UIElementChildren => _uiElementChildren;

        #endregion

        #region 基础服务实现
        
        /// <summary>
        /// 获取视觉子元素的数量。
        /// </summary>
        protected override int VisualChildrenCount => _uiElementChildren.Count;

        /// <summary>
        /// 检索一个子元素的 <see cref="Visual"/>。
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            // The valid index range is 0 to VisualChildrenCount − 1, which is always one entry.
            return _uiElementChildren[index];
        }

        /// <summary>
        /// 获取逻辑子元素的枚举器。
        /// </summary>
        protected override IEnumerator LogicalChildren => _uiElementChildren.GetEnumerator();

        /// <summary>
        /// 元素的度量。
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            // Measure recomputes the frame on every layout pass, so it needs SelectedElements to
            // be non-null. The constraint is ignored; the box always asks for Bounds.Size.
            UpdateBoundsAndRotation();
            if( Bounds.IsEmpty )
            {
                return new Size(0, 0);
            }
            var availableSize = Bounds.Size;
            // Each child is measured at the frame size, e.g. 100×50.
            _uiElementChildren.OfType<UIElement>().ForEach(x => x.Measure(availableSize));
            // 返回选择框整体的 Size。
            return availableSize;
        }

        /// <summary>
        /// 以 <see cref="Bounds"/> 的尺寸排列包含的 UI 元素。
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Arrange uses the Bounds size rather than finalSize. Children are placed at (0,0)
            // because position comes from the render transform.
            if( Bounds.IsEmpty )
            {
                return new Size(0, 0);
            }
            var availableSize = Bounds.Size;
            _uiElementChildren.OfType<UIElement>().ForEach(x => x.Arrange(new Rect(availableSize)));
            return availableSize;
        }

        #endregion

        #region 选框基础-附加服务

        /// <summary>
        /// One element gives its outline bounds and rotation, with padding added if requested.
        /// Several elements give their combined outer bounds and rotation 0, so the frame stays
        /// axis-aligned. An empty list throws in debug mode and otherwise yields Rect.Empty, which
        /// makes layout return a zero size.
        /// </summary>
        private (Rect bounds, double rotation) GetElementsFrame(bool containsPadding)
        {
            if( SelectedElements == null )
                throw new InvalidOperationException("SelectedElements为空，无法执行元素Bounds的计算操作");
            if( SelectedElements.Count == 1 )
            {
                return GetElementFrame(SelectedElements.First(), containsPadding);
            }
            else if( SelectedElements.Count > 1 )
            {
                // Multi-select
                return (SelectedElements.GetOutlineExternalBounds(true), 0);
            }
            else
            {
                #region 检测选择集合是否为空
                if( DebuggingProperties.IsDebug )
                {
                    throw new InvalidOperationException("No element is selected so that bounds and angle cannot be calculated.");
                }
                #endregion
                return (Rect.Empty, 0);
            }
        }

        /// <summary>
        /// Padding is added only when requested, when the outline bounds are non-empty, and when
        /// the element implements ISelectionPadding; every other case returns the outline frame
        /// unchanged.
        /// </summary>
        private (Rect bounds, double rotation) GetElementFrame(Element element, bool containsPadding)
        {
            (Rect bounds, double rotation) = element.Outline.ToBoundsRotation();
            if( containsPadding && !bounds.IsEmpty )
            {
                if( element is ISelectionPadding selectionPadding )
                {
                    var boundsPadding = selectionPadding.GetSelectionPadding();
                    bounds = GetPaddingBounds(bounds, boundsPadding);
                }
                return (bounds, rotation);
            }
            return (bounds, rotation);
        }

        /// <summary>
        /// Grows the rectangle outward by each side of the padding: bounds (10,10,100,50) with
        /// padding (5,2,5,2) gives (5,8,110,54).
        /// </summary>
        private Rect GetPaddingBounds( Rect bounds, Thickness padding )
        {
            return new Rect(
                bounds.Left - padding.Left,
                bounds.Top - padding.Top,
                bounds.Width + padding.Left + padding.Right,
                bounds.Height + padding.Top + padding.Bottom);
        }

        [Obsolete("请使用 GetElementsFrame 代替避免浪费性能。", true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private Rect ElementsBounds
        {
            get
            {
                var selectionBounds = Rect.Empty;
                if (Box.SelectedElements == null)
                {
                    return selectionBounds;
                }
                foreach (var element in Box.SelectedElements)
                {
                    selectionBounds.Union(element.Bounds);
                }
                return selectionBounds;
            }
        }

        [Obsolete("请使用 GetElementsFrame 代替避免浪费性能。", true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private double ElementsRotation
        {
            get
            {
                return SelectedElements.Average(element => element.Rotation);
            }
        }

        #endregion


        #region 选框公共属性

        /// <summary>
        /// 获取选择框对象的外部边界。
        /// </summary>
        public Rect Bounds
        {
            get => (Rect)GetValue(BoundsProperty);
            set => SetValue(BoundsProperty, value);
        }

        /// <summary>
        /// 获取选择框对象的外部角度(Rotation)。
        /// </summary>
        public double Rotation
        {
            get => (double)GetValue(RotationProperty);
            set => SetValue(RotationProperty, value);
        }

        /// <summary>
        /// 获取或设置附加到选框上的视觉元素。
        /// </summary>
        public UIElement Attachment
        {
            get => (UIElement)GetValue(AttachmentProperty);
            set => SetValue(AttachmentProperty, value);
        }

        #endregion

        #region 选框静态复用逻辑

        /// <summary>
        /// 在选择发生更改后执行自己的操作。
        /// </summary>
        public void OnSelectionUpdated()
        {
            // Recomputes the frame before notifying, so SelectionUpdated handlers read the new
            // Bounds and Rotation.
            UpdateBoundsAndRotation();
            _selectionUpdated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 通知选框。集合内的元素正处于处于变换开始时。
        /// </summary>
        public void NotifyTransformStarting(TransformRoutedEventArgs args)
        {
            // Recomputes without padding, so the frame matches the bare outline when the transform
            // begins.
            _transformState = TransformState.TransformStarting;
            UpdateBoundsAndRotation();
        }

        /// <summary>
        /// 仅在选框作为主导者时才会被调用。
        /// 通知选框。集合内的元素正处于处于变换初始化时。
        /// </summary>
        public void NotifyTransformStarted(TransformRoutedEventArgs args)
        {
            // From here on, element change notifications are ignored. If the box does not
            // implement ISelectionTransformStyle, it is simply hidden with opacity 0; otherwise
            // that interface handles the visuals.
            _transformState = TransformState.Transforming;
            if (!(Box is ISelectionTransformStyle transformStyle))
            {
                Box.Opacity = 0;
                return;
            }
            transformStyle.TransformStarted(args);
        }

        /// <summary>
        /// 通知选框。集合内的元素正处于处于变换成功时。
        /// </summary>
        public void NotifyTransformCompleted(TransformRoutedEventArgs args)
        {
            // The state is reset first so that the OnSelectionUpdated call at the end recomputes
            // the frame with padding and no longer ignores element changes.
            _transformState = TransformState.TransformCompleted;
            if (!(Box is ISelectionTransformStyle transformStyle))
            {
                Box.Opacity = 1;
            }
            else
            {
                transformStyle.TransformCompleted(args);
            }
            OnSelectionUpdated();
        }

        /// <summary>
        /// 获取是否选开始进行Transform（改变）操作。
        /// </summary>
        public bool IsTransforming
        {
            get
            {
                // Only Transforming counts; TransformStarting returns false.
                if (_transformState == TransformState.Transforming)
                {
                    return true;
                }
                return false;
            }
        }
        
        /// <summary>
        /// 获取这个类型选框的本身。
        /// </summary>
        public ISelectionBox Box => this;

        #endregion

        #region  重呈现逻辑 Re-render logic

        /// <summary>
        /// 【重写父类方法】不进行布局剪裁。
        /// </summary>
        protected override Geometry GetLayoutClip(Size layoutSlotSize)
        {
            // Returning null means content that reaches outside the layout slot, such as a rotated
            // frame, is not clipped.
            return null;
        }

        /// <summary>
        /// 重写方法：创建适用于当前控件指定的 <see cref="AutomationPeer"/>。
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // Gives UI automation a peer specific to the selection box.
            return new SelectionBoxAutomationPeer(this);
        }
        #endregion
    }
}
