/*
 * Implements a drawing-board control that owns an element canvas and a separate utilities panel,
 * and saves itself to and loads itself from SlideSaveInfo. Elements enter and leave through Add
 * and Remove, which update the canvas collection and level storage and then raise the routed
 * ElementsAdded or ElementsRemoved event followed by SlideChanged. Class handlers registered in
 * the static constructor listen to those events to keep the whole-board backdrop state current,
 * which forces the templated background surfaces transparent. BackgroundInfo drives what is drawn
 * behind the elements: either the control's own brush, or a FlexibleImage placed in the template's
 * background panel once the template is applied. Loading sets IsDataLoaded to false, so actions
 * passed to WaitingForLoaded are held until the load finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Sytazo.ComponentModel;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Linq;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Automation.Peers;
using Sytazo.Paint.Framework.Elements;
using Sytazo.Paint.Framework.Exceptions;
using Sytazo.Paint.Framework.Level;
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using Sytazo.Windows;
using Sytazo.Windows.Media;
using Brush = Sytazo.Storage.Standard.Brush;
using MediaBrush = System.Windows.Media.Brush;
using Geometry = System.Windows.Media.Geometry;
using Size = System.Windows.Size;
using FallbackFrameworkElementObject = Sytazo.Paint.Framework.Elements.UtilitiesPanelElement;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 提供一个噢画板的实现。
    /// </summary>
    [DebuggerDisplay("Slide [{" + nameof(Id) + ",nq}]")]
    [TemplatePart(Type = typeof(ContentPresenter), Name = "PART_ContentHost")]
    [TemplatePart(Type = typeof(ContentPresenter), Name = "PART_UtilitiesHost")]
    [TemplatePart(Type = typeof(Panel), Name = "PART_BackgroundPanel")]
    [TemplatePart(Type = typeof(Border), Name = "PART_BaseBackground")]
    public partial class Slide : Control
    {
        /// <summary>
        /// When true, OnKeyDown swallows every key except Escape, so base key handling does not
        /// run. There is no nesting count: one ResumeKeyEvents undoes any number of
        /// SuspendKeyEvents calls.
        /// </summary>
        private bool m_KeyEventsSuspend = false;

        /// <summary>
        /// 挂起按键事件。
        /// </summary>
        public void SuspendKeyEvents()
        {
            this.m_KeyEventsSuspend = true;
        }

        /// <summary>
        /// 恢复按键事件。
        /// </summary>
        public void ResumeKeyEvents()
        {
            this.m_KeyEventsSuspend = false;
        }

        /// <summary>
        /// Marking the event handled keeps it from base handling and stops further routing. Escape
        /// is exempt, so it always reaches base handling even while suspended.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (this.m_KeyEventsSuspend && e.Key != Key.Escape)
            {
                e.Handled = true;
            }
            else
            {
                base.OnKeyDown(e);
            }
        }

        /// <summary>
        /// Attached through the Background metadata override in the static constructor. It turns
        /// any change of the control's own Background into a SlideChanged event that carries the
        /// property, whereas element changes pass null.
        /// </summary>
        private static void BackgroundPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            (dependencyObject as Slide)?.RaiseSlideChangedEvent(BackgroundProperty);
        }

        #region 运行时背景透出

        /// <summary>
        /// True while at least one element, at any group depth, uses the whole-board backdrop type.
        /// While it is true, the background image is hidden and both template background surfaces
        /// are kept transparent. Only SetRuntimeBackdropBackgroundActive writes it.
        /// </summary>
        private bool m_IsRuntimeBackdropBackgroundActive;

        /// <summary>
        /// 获取画板背景当前是否因整板透出元素而变为透明。
        /// </summary>
        public bool IsRuntimeBackdropBackgroundActive => this.m_IsRuntimeBackdropBackgroundActive;

        /// <summary>
        /// 画板背景透出状态发生变化时引发的事件。
        /// </summary>
        public event EventHandler RuntimeBackdropBackgroundChanged;

        /// <summary>
        /// 根据画板中的元素重新计算背景透出状态。
        /// </summary>
        public void RefreshBackdropBackground()
        {
            // Full rescan of the top-level elements and every nested group. It is used after loads
            // and removals, where checking only the changed items cannot tell whether the last
            // backdrop user is gone.
            this.SetRuntimeBackdropBackgroundActive(HasWholeBoardBackdropUser(this.Elements));
        }

        /// <summary>
        /// Called after anything that can rewrite the background visuals: template application,
        /// ApplyBackground and image placement. It puts an active transparent override back on top
        /// of whatever brush or image was just applied.
        /// </summary>
        private void ReassertRuntimeBackdropVisualIfNeeded()
        {
            if (this.m_IsRuntimeBackdropBackgroundActive)
            {
                this.ApplyRuntimeTransparentVisual();
            }
        }

        /// <summary>
        /// Adding can only turn the state on, so the scan is skipped when the state is already
        /// active or nothing was added. Only the added items and their groups are scanned, not the
        /// whole board.
        /// </summary>
        private void NotifyBackdropOnElementsAdded(IList<Element> added)
        {
            if (this.m_IsRuntimeBackdropBackgroundActive || added.Count == 0)
            {
                return;
            }
            if (HasWholeBoardBackdropUser(added))
            {
                this.SetRuntimeBackdropBackgroundActive(true);
            }
        }

        /// <summary>
        /// Removing can only turn the state off, so nothing happens unless it is active. The
        /// removed items are not inspected; a rescan of the remaining elements decides instead.
        /// </summary>
        private void NotifyBackdropOnElementsRemoved()
        {
            if (this.m_IsRuntimeBackdropBackgroundActive)
            {
                this.RefreshBackdropBackground();
            }
        }

        /// <summary>
        /// The early return on an equal value means visuals are applied, and
        /// RuntimeBackdropBackgroundChanged is raised, only on a real false-to-true or
        /// true-to-false change.
        /// </summary>
        private void SetRuntimeBackdropBackgroundActive(bool active)
        {
            if (this.m_IsRuntimeBackdropBackgroundActive == active)
            {
                return;
            }
            this.m_IsRuntimeBackdropBackgroundActive = active;
            if (active)
            {
                this.ApplyRuntimeTransparentVisual();
            }
            else
            {
                this.RestoreRuntimeBackdropVisual();
            }
            this.RuntimeBackdropBackgroundChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Hides the background image instead of removing it, so RestoreRuntimeBackdropVisual can
        /// show it again. The panel and border backgrounds are overridden with Transparent. Before
        /// the template is applied, both parts are null and nothing visible changes;
        /// OnApplyTemplate reasserts the override later.
        /// </summary>
        private void ApplyRuntimeTransparentVisual()
        {
            var fileImage = this.GetBackgroundFlexibleImage();
            if (fileImage != null)
            {
                fileImage.Visibility = Visibility.Collapsed;
            }
            // SetValue stores a local value, which takes precedence over template and style
            // values. ClearValue in RestoreRuntimeBackdropVisual removes exactly this override.
            this.m_BackgroundPanel?.SetValue(Panel.BackgroundProperty, Brushes.Transparent);
            this.m_BaseBackground?.SetValue(Border.BackgroundProperty, Brushes.Transparent);
        }

        /// <summary>
        /// Undoes the transparent override: it shows the image again and clears the local values so
        /// the template's backgrounds apply. It then reapplies BackgroundInfo, because clearing
        /// also wipes the Transparent panel background that ApplyStorageImageBackground sets for
        /// image backgrounds.
        /// </summary>
        private void RestoreRuntimeBackdropVisual()
        {
            var fileImage = this.GetBackgroundFlexibleImage();
            if (fileImage != null)
            {
                fileImage.Visibility = Visibility.Visible;
            }
            this.m_BackgroundPanel?.ClearValue(Panel.BackgroundProperty);
            this.m_BaseBackground?.ClearValue(Border.BackgroundProperty);
            this.ApplyBackground(this.BackgroundInfo);
        }

        /// <summary>
        /// The first FlexibleImage among the panel's children is treated as the background image;
        /// ApplyStorageImageBackground inserts it at index 0. Returns null before the template
        /// provides the panel.
        /// </summary>
        private FlexibleImage GetBackgroundFlexibleImage()
        {
            return this.m_BackgroundPanel?.Children.OfType<FlexibleImage>().FirstOrDefault();
        }

        /// <summary>
        /// Depth-first search that returns true at the first element that is a whole-board backdrop
        /// user, or that is a group containing one at any depth. An empty sequence returns false.
        /// </summary>
        private static bool HasWholeBoardBackdropUser(IEnumerable<Element> elements)
        {
            foreach (var element in elements)
            {
                if (IsWholeBoardBackdropUser(element))
                {
                    return true;
                }
                // A group that is not itself a backdrop user is still searched, so a backdrop
                // element nested two groups deep still counts.
                if (element is IGroupElement groupElement && HasWholeBoardBackdropUser(groupElement.Elements))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsWholeBoardBackdropUser(Element element)
        {
            return element is IElementBackdropBackgroundUser backdropUser
                && backdropUser.BackdropBackgroundType == ElementBackdropType.WholeBoard;
        }

        #endregion
    }

    public partial class Slide : IIdDefinition, IExtensible<Slide>, IUtilitiesContainer, ISavable<SlideSaveInfo>, ILevelContainer, IElementContainer
    {
        /// <summary>
        /// Actions deferred by WaitingForLoaded while IsDataLoaded is false. They run in insertion
        /// order when the flag becomes true, and the list is emptied only when the flag next turns
        /// false.
        /// </summary>
        private readonly IList<Action> m_WaitingForLoadedActions = new List<Action>();

        /// <summary>
        /// 构造 <see cref="Slide"/> 类的新实例。
        /// </summary>
        public Slide() : this(Guid.NewGuid().ToString("N"))
        {
        }

        /// <summary>
        /// 构造 <see cref="Slide"/> 类对新实例。
        /// </summary>
        public Slide([NotNull] string id)
        {
            // The Id setter rejects null and whitespace, so an invalid id throws before any other
            // field is created.
            this.Id = id;
            // The canvas must exist before the read-only view is built. That view wraps the canvas
            // collection without copying it, so later adds and removes show through Elements.
            this.m_Canvas = new ElementCanvas();
            this.m_ReadOnlyCollectionElements = new ReadOnlyCollection<Element>(this.Canvas.ElementCollection);
            this.m_UtilitiesGrid = new Canvas();
            this.m_ExtensionCollection = new ExtensionCollection<Slide>(this);
            this.m_LevelStorage = new LevelStorage(this);
            // The Slide property inherits, so setting it on the slide itself lets every descendant
            // in the tree find its owning slide through GetSlide.
            this.SetValue(SlideProperty, this);

            // Registered as logical children before any template exists. OnApplyTemplate removes
            // them and re-adds them when it places them into the template hosts.
            this.AddLogicalChild(this.Canvas);
            this.AddLogicalChild(this.UtilitiesGrid);
        }

        /// <summary>
        /// AddLogicalChild and RemoveLogicalChild are protected, so these internal wrappers let
        /// framework code attach or detach logical children of the slide.
        /// </summary>
        internal void Connect(DependencyObject logicalChild)
        {
            this.AddLogicalChild(logicalChild);
        }

        internal void Disconnect(DependencyObject logicalChild)
        {
            this.RemoveLogicalChild(logicalChild);
        }
    }

    public partial class Slide
    {
        /// <summary>
        /// Backing field for Id. Once construction has finished it is never null or whitespace,
        /// because every write goes through the validating setter.
        /// </summary>
        private string m_Id;

        /// <summary>
        /// 表示一个 <see cref="Slide" /> 依赖属性的标识。
        /// </summary>
        public static readonly DependencyProperty SlideProperty = DependencyProperty.RegisterAttached(
            "Slide",
            typeof(Slide),
            typeof(Slide),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// 获取某个依赖对象附加的 <see cref="Slide">Slide</see> 对象。
        /// </summary>
        [CanBeNull]
        public static Slide GetSlide([NotNull] DependencyObject element)
        {
            // Throws only for a null argument. It returns null for an object that is neither a
            // slide nor inside one, because the inherited value is then unset.
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }
            return (Slide)element.GetValue(SlideProperty);
        }

        /// <summary>
        /// 获取画板的唯一标识符。
        /// </summary>
        [NotNull]
        public string Id
        {
            get
            {
                return m_Id;
            }
            // Writes happen only through construction, IIdDefinition.SetId and loading. Null
            // throws ArgumentNullException first; "" or "   " then throws ArgumentException, and
            // in both cases the field keeps its old value.
            private set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentException("Empty or whitespace is not valid Id value.", nameof(value));
                }
                m_Id = value;
            }
        }

        /// <summary>
        /// May be null; it is saved and loaded as is.
        /// </summary>
        [CanBeNull]
        public string Title { get; set; }

        /// <summary>
        /// Explicit implementation that lets id-assigning code set the id without a public setter;
        /// it goes through the same validation.
        /// </summary>
        void IIdDefinition.SetId(string id)
        {
            this.Id = id;
        }
    }

    public partial class Slide
    {
        /// <summary>
        /// Created once in the constructor, so Elements returns the same instance every time.
        /// </summary>
        private readonly ReadOnlyCollection<Element> m_ReadOnlyCollectionElements;
        private ElementCollection InternalElements => this.Canvas.ElementCollection;

        #region 属性

        /// <summary>
        /// 获取或设置画板的背景画刷。
        /// </summary>
        [Obsolete("为避免大量占用内存资源，Slide.Background 不包含 Slide 的所有背景信息，请使用 BackgroundInfo 替代。", true)]
        public new MediaBrush Background
        {
            // Marked obsolete as an error, so any compiled use through the Slide type fails. The
            // control itself still uses base.Background for plain brushes and as an image
            // fallback.
            get
            {
                return base.Background;
            }
            set
            {
                base.Background = value;
            }
        }

        /// <summary>
        /// 表示 <see cref="BackgroundInfo"/> 依赖属性。
        /// </summary>
        public static readonly DependencyProperty BackgroundInfoProperty = DependencyProperty.Register(
            "BackgroundInfo",
            typeof(ISlideBackgroundInfo),
            typeof(Slide),
            new PropertyMetadata(
                new MediaBrushInfo(Brushes.White),
                (d, e) => (d as Slide).ApplyBackground(e.NewValue as ISlideBackgroundInfo)));

        /// <summary>
        /// 获取或设置画板的背景画刷。
        /// </summary>
        [CanBeNull]
        public ISlideBackgroundInfo BackgroundInfo
        {
            get
            {
                // With no local value this returns the shared white MediaBrushInfo default. WPF
                // raises no change callback for a default value, so ApplyBackground does not run
                // for it and base.Background keeps its own default until BackgroundInfo is set.
                return (ISlideBackgroundInfo)this.GetValue(BackgroundInfoProperty);
            }
            set
            {
                // Each set runs ApplyBackground through the change callback. Types other than
                // ImageBrushInfo and MediaBrushInfo throw NotSupportedException there, and null
                // clears the image background.
                this.SetValue(BackgroundInfoProperty, value);
            }
        }

        /// <summary>
        /// 获取画板中按添加顺序排列的 <see cref="Element"/> 集合。
        /// </summary>
        [NotNull]
        public ReadOnlyCollection<Element> Elements
        {
            get
            {
                // Insertion order into the canvas collection, not drawing order; GetSortedElements
                // gives level order. Elements nested inside groups are not listed here.
                return this.m_ReadOnlyCollectionElements;
            }
        }

        /// <summary>
        /// 获取分层排序后的元素枚举。
        /// </summary>
        [NotNull]
        public IEnumerable<Element> GetSortedElements()
        {
            // GetSaveInfo writes elements in this order, so saved data follows level order rather
            // than insertion order.
            return LevelManager.GetLevelSortedElements(this);
        }

        /// <summary>
        /// 获取画板中包含的 UI 元素。
        /// </summary>
        /// <returns>画板中的 UI 元素。</returns>
        [Obsolete("当状态不变时，属性不应该每次都返回不同的对象。请使用 GetAllUtilities 方法替代。")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [NotNull]
        public IEnumerable<UIElement> Utilities => GetAllUtilities();

        /// <summary>
        /// 清空画板中所有指定类型的元素。
        /// </summary>
        public void RemoveAll<T>() where T : Element
        {
            // Uses the bulk Remove, so one ElementsRemoved event covers every match, and nothing
            // is raised when nothing matches. Remove materializes this query before it removes
            // anything.
            Remove(this.Elements.OfType<T>());
        }

        #endregion

        #region 核心组件

        internal ElementCanvas Canvas => this.m_Canvas;
        private ElementCanvas m_Canvas;

        private Panel UtilitiesGrid => this.m_UtilitiesGrid;
        private Panel m_UtilitiesGrid;

        /// <summary>
        /// Template hosts found by name in OnApplyTemplate. When a part is missing the field stays
        /// null, and the canvas or utilities panel is not shown by any host.
        /// </summary>
        private ContentPresenter m_ContentHost;
        private ContentPresenter m_UtilitiesHost;
        /// <summary>
        /// Template background surfaces. The panel holds the FlexibleImage background image, and
        /// both receive Transparent while the backdrop state is active.
        /// </summary>
        private Panel m_BackgroundPanel;
        private Border m_BaseBackground;

        /// <summary>
        /// False from the start of OnApplyTemplate until the queued TemplateApplied actions have
        /// run. WaitForTemplateApplied runs an action immediately only when this is true.
        /// </summary>
        private bool m_TemplateApplied;
        /// <summary>
        /// One-shot queue filled by WaitForTemplateApplied. OnApplyTemplate invokes it once and
        /// then sets it to null.
        /// </summary>
        private event EventHandler TemplateApplied;

        /// <summary>
        /// Moves the canvas and utilities panel into the new template's hosts and picks up the
        /// background parts. It then runs the actions waiting for the template and reasserts the
        /// backdrop override.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Reset first so that, if the template is applied again, actions requested while the
            // new parts are being looked up are queued instead of running against the old parts.
            this.m_TemplateApplied = false;

            // The canvas is already a logical child, either from the constructor (GetSlide on it
            // returns this slide) or from an earlier template. It is removed here and re-added
            // only if the new template has a host for it.
            if (this.m_ContentHost != null || GetSlide(this.Canvas) == this)
            {
                this.RemoveLogicalChild(this.Canvas);
            }
            // A missing part yields null without an exception. The direct cast throws
            // InvalidCastException if a part with this name has a different type.
            this.m_ContentHost = (ContentPresenter)this.Template.FindName("PART_ContentHost", this);
            if (this.m_ContentHost != null)
            {
                this.m_ContentHost.Content = this.Canvas;
                this.AddLogicalChild(this.Canvas);
            }

            if (this.m_UtilitiesHost != null || GetSlide(this.UtilitiesGrid) == this)
            {
                this.RemoveLogicalChild(this.UtilitiesGrid);
            }
            this.m_UtilitiesHost = (ContentPresenter)this.Template.FindName("PART_UtilitiesHost", this);
            if (this.m_UtilitiesHost != null)
            {
                this.m_UtilitiesHost.Content = this.UtilitiesGrid;
                this.AddLogicalChild(this.UtilitiesGrid);
            }

            this.m_BackgroundPanel = (Panel)this.Template.FindName("PART_BackgroundPanel", this);
            this.m_BaseBackground = (Border)this.Template.FindName("PART_BaseBackground", this);

            // The finally clears the queue and sets the flag even if a queued action throws. Later
            // WaitForTemplateApplied calls therefore run immediately instead of waiting for an
            // event that has been cleared.
            try
            {
                this.TemplateApplied?.Invoke(this, EventArgs.Empty);
            }
            finally
            {
                this.TemplateApplied = null;
                this.m_TemplateApplied = true;
            }

            // Runs last, so the transparent override wins over backgrounds set by the new template
            // or by the queued actions.
            this.ReassertRuntimeBackdropVisualIfNeeded();
        }

        /// <summary>
        /// Feeds WPF's logical-tree walks, which serve lookups such as resources and inherited
        /// values. It yields the canvas, the utilities panel, the selection operators, and the
        /// background image when present, even though the image's visual parent is the template
        /// panel.
        /// </summary>
        protected override IEnumerator LogicalChildren
        {
            get
            {
                yield return this.Canvas;
                yield return this.UtilitiesGrid;
                foreach (var selectionOperator in SlideSelectionExtensions.GetSelectionOperators(this))
                {
                    yield return selectionOperator;
                }
                var fileImage = this.m_BackgroundPanel?.Children.OfType<FlexibleImage>().FirstOrDefault();
                if (fileImage != null)
                {
                    yield return fileImage;
                }
            }
        }

        /// <summary>
        /// Gives no clip unless ClipToBounds is set, so by default content may draw outside the
        /// layout slot. Otherwise it defers to the base layout clip.
        /// </summary>
        protected override Geometry GetLayoutClip(Size layoutSlotSize)
        {
            if (!this.ClipToBounds)
            {
                return null;
            }
            return base.GetLayoutClip(layoutSlotSize);
        }

        #endregion

        #region 元素操作

        /// <summary>
        /// 将元素添加到画板中。
        /// </summary>
        /// <param name="element">要添加的元素。</param>
        public void Add([NotNull] Element element)
        {
            // A duplicate id throws InvalidOperationException from AddInternal before any event is
            // raised. On success ElementsAdded is raised first (its class handler updates the
            // backdrop state), then SlideChanged with a null property.
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }
            this.AddInternal(element);

            this.RaiseEvent(new RoutedCollectionChangedEventArgs<Element>(ElementsAddedEvent, new[] { element }));
            this.RaiseSlideChangedEvent(null);
        }

        /// <summary>
        /// 将元素添加到画板中。
        /// </summary>
        /// <param name="elements">要添加的元素。</param>
        public void Add([NotNull] IEnumerable<Element> elements)
        {
            // An empty sequence adds nothing and raises no events. Otherwise one ElementsAdded
            // event carries the whole array, followed by one SlideChanged.
            if (elements == null)
            {
                throw new ArgumentNullException(nameof(elements));
            }
            Element[] realElements = this.AddInternal(elements);
            bool hasAny = realElements.Any();
            if (!hasAny)
            {
                return;
            }

            this.RaiseEvent(new RoutedCollectionChangedEventArgs<Element>(ElementsAddedEvent, realElements));
            this.RaiseSlideChangedEvent(null);
        }

        /// <summary>
        /// 指定的元素是否包含在画板中。
        /// </summary>
        public bool Contains([NotNull] Element element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }
            // Matches by reference, or when ContainsById matches, which is the check AddInternal
            // uses to reject duplicates. A different instance that ContainsById matches therefore
            // also counts as contained.
            return this.Canvas.ElementCollection.Contains(element) || this.Canvas.ElementCollection.ContainsById(element);
        }

        /// <summary>
        /// 从画板中删除指定元素。如果指定元素不包含在画板中，操作将会失败，引发异常。
        /// </summary>
        /// <param name="element">要删除的元素。</param>
        public void Remove([NotNull] Element element)
        {
            // ElementNotFoundException from RemoveInternal propagates before any event is raised.
            // The events follow only a successful removal.
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }
            this.RemoveInternal(element);

            this.RaiseEvent(new RoutedCollectionChangedEventArgs<Element>(ElementsRemovedEvent, new[] { element }));
            this.RaiseSlideChangedEvent(null);
        }

        /// <summary>
        /// 从画板种删除指定元素集合。如果指定的元素集合中某些元素不包含在画板中，操作将会失败，引发异常。
        /// </summary>
        /// <param name="elements">要删除的元素。</param>
        public void Remove([NotNull] IEnumerable<Element> elements)
        {
            if (elements == null)
            {
                throw new ArgumentNullException(nameof(elements));
            }
            // Materialized first because callers such as LoadElements and RemoveAll pass Elements
            // itself or a query over it, and each removal changes that collection.
            Element[] realElements = elements as Element[] ?? elements.ToArray();
            if (!realElements.Any())
            {
                return;
            }
            // Each element is checked on its own, so the first element not on the canvas throws
            // ElementNotFoundException at its position in the array.
            foreach (var element in realElements)
            {
                this.RemoveInternal(element);
            }

            this.RaiseEvent(new RoutedCollectionChangedEventArgs<Element>(ElementsRemovedEvent, realElements));
            this.RaiseSlideChangedEvent(null);
        }

        /// <summary>
        /// The property is null for element-level changes and names the property for control-level
        /// changes such as Background, so handlers can tell the two apart.
        /// </summary>
        private void RaiseSlideChangedEvent(DependencyProperty property)
        {
            this.RaiseEvent(new SlideChangeRoutedEventArgs(SlideChangedEvent, this, property));
        }

        #endregion

        #region ToolsElements

        /// <summary>
        /// Utilities go into the separate utilities panel, not the element collection. They raise
        /// no element events and are not written by GetSaveInfo, but they and any grouped children
        /// are still queued for initialization.
        /// </summary>
        public void AddUtilities([NotNull] UIElement utilitiesElement)
        {
            if (utilitiesElement == null) throw new ArgumentNullException(nameof(utilitiesElement));
            this.UtilitiesGrid.Children.Add(utilitiesElement);
            this.InitializeElement(utilitiesElement);
        }

        /// <summary>
        /// Wraps UI elements in the aliased panel element, which is added as a regular element.
        /// Example: adding A creates panel P1 and raises ElementsAdded; adding B puts B into P1
        /// with no event; after another element E is added, adding C creates a new panel P2.
        /// </summary>
        public void AddUtilitiesAsElement([NotNull] UIElement uiElement)
        {
            if (uiElement == null) throw new ArgumentNullException(nameof(uiElement));

            var lastElement = Elements.LastOrDefault();
            // Only the last element is checked, so a panel that is no longer last is not reused.
            if (lastElement is FallbackFrameworkElementObject panel)
            {
                panel.Add(uiElement);
                return;
            }

            panel = new FallbackFrameworkElementObject()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };
            panel.Add(uiElement);
            Add(panel);
        }

        /// <summary>
        /// Wrapper panels are searched first. The first panel that holds the element loses it, and
        /// if that leaves the panel empty, the panel is removed from the slide as a normal element.
        /// Only when no panel holds it is the utilities grid tried.
        /// </summary>
        public void RemoveUtilities([NotNull] UIElement utilitiesElement)
        {
            if (utilitiesElement == null) throw new ArgumentNullException(nameof(utilitiesElement));

            foreach (var panelElement in this.Elements.OfType<FallbackFrameworkElementObject>()
                .Where(panelElement => panelElement.Children.Contains(utilitiesElement)))
            {
                panelElement.Remove(utilitiesElement);
                if (panelElement.Count == 0)
                {
                    this.Remove(panelElement);
                }

                return;
            }

            this.UtilitiesGrid.Children.Remove(utilitiesElement);
        }

        /// <summary>
        /// The set of wrapper panels is fixed when this method runs. The grid's and the panels'
        /// children are read only when the result is enumerated, and Union drops duplicates.
        /// </summary>
        public IEnumerable<UIElement> GetAllUtilities()
        {
            IEnumerable<UIElement> utilities = this.UtilitiesGrid.Children.Cast<UIElement>();
            foreach (var panelElement in this.Elements.OfType<FallbackFrameworkElementObject>())
            {
                utilities = utilities.Union(panelElement.Children.Cast<UIElement>());
            }
            return utilities;
        }

        public bool ContainsUtilities([NotNull] UIElement utilitiesElement)
        {
            if (utilitiesElement == null) throw new ArgumentNullException(nameof(utilitiesElement));

            // Checks three places in turn: the utilities grid, the element collection itself (for
            // an Element passed as a UIElement), and the children of the wrapper panels.
            return this.UtilitiesGrid.Children.Contains(utilitiesElement)
                || Elements.Contains<UIElement>(utilitiesElement)
                || this.Elements.OfType<FallbackFrameworkElementObject>().Any(panelElement => panelElement.Children.Contains(utilitiesElement));
        }

        #endregion

        #region 分层管理器

        /// <summary>
        /// Outside code sees the level storage only as ILevelManager. The ILevelStorage view, which
        /// AddInternal uses to register elements, stays private.
        /// </summary>
        public ILevelManager LevelStorage => this.InternalLevelStorage;

        private ILevelStorage InternalLevelStorage => this.m_LevelStorage;
        private readonly ILevelStorage m_LevelStorage;
        #endregion

        #region 事件

        /// <summary>
        /// Bubbles, so a container can handle SlideChanged from any slide inside it. It is raised
        /// after every element add, remove or change and on Background changes.
        /// </summary>
        public static readonly RoutedEvent SlideChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(Sytazo.Paint.Framework.Slide.SlideChanged),
            RoutingStrategy.Bubble,
            typeof(EventHandler<SlideChangeRoutedEventArgs>),
            typeof(Slide));

        /// <summary>
        /// 表示画板发生变化时引发的事件。
        /// </summary>
        public event EventHandler<SlideChangeRoutedEventArgs> SlideChanged
        {
            add => this.AddHandler(SlideChangedEvent, value);
            remove => this.RemoveHandler(SlideChangedEvent, value);
        }

        /// <summary>
        /// Raised at the start of InnerLoad. Exceptions thrown by its handlers are collected in the
        /// exception package instead of stopping the load.
        /// </summary>
        public static readonly RoutedEvent SlideLoadingEvent = EventManager.RegisterRoutedEvent(
            "SlideLoadingEvent",
            RoutingStrategy.Bubble,
            typeof(EventHandler<SlideRoutedEventArgs>),
            typeof(Slide));

        public event EventHandler<SlideRoutedEventArgs> SlideLoading
        {
            add => this.AddHandler(SlideLoadingEvent, value);
            remove => this.RemoveHandler(SlideLoadingEvent, value);
        }

        /// <summary>
        /// Raised in InnerLoad's finally after IsDataLoaded is true again, so it also fires when
        /// loading fails. It is not raised for null save info.
        /// </summary>
        public static readonly RoutedEvent SlideLoadedEvent = EventManager.RegisterRoutedEvent(
            "SlideLoadedEvent",
            RoutingStrategy.Bubble,
            typeof(EventHandler<SlideRoutedEventArgs>),
            typeof(Slide));

        public event EventHandler<SlideRoutedEventArgs> SlideLoaded
        {
            add => this.AddHandler(SlideLoadedEvent, value);
            remove => this.RemoveHandler(SlideLoadedEvent, value);
        }

        /// <summary>
        /// 表示添加元素时引发的事件。
        /// </summary>
        public static readonly RoutedEvent ElementsAddedEvent = EventManager.RegisterRoutedEvent(
            nameof(Sytazo.Paint.Framework.Slide.ElementsAdded),
            RoutingStrategy.Bubble,
            typeof(RoutedCollectionChangedEventHandler<Element>),
            typeof(Slide));

        public event RoutedCollectionChangedEventHandler<Element> ElementsAdded
        {
            add => this.AddHandler(ElementsAddedEvent, value);
            remove => this.RemoveHandler(ElementsAddedEvent, value);
        }

        /// <summary>
        /// 表示删除元素时引发的事件。
        /// </summary>
        public static readonly RoutedEvent ElementsRemovedEvent = EventManager.RegisterRoutedEvent(
            nameof(Sytazo.Paint.Framework.Slide.ElementsRemoved),
            RoutingStrategy.Bubble,
            typeof(RoutedCollectionChangedEventHandler<Element>),
            typeof(Slide));

        public event RoutedCollectionChangedEventHandler<Element> ElementsRemoved
        {
            add => this.AddHandler(ElementsRemovedEvent, value);
            remove => this.RemoveHandler(ElementsRemovedEvent, value);
        }

        /// <summary>
        /// 元素被变时引发的事件。
        /// </summary>
        public static readonly RoutedEvent ElementsChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(Sytazo.Paint.Framework.Slide.ElementsChanged),
            RoutingStrategy.Bubble,
            typeof(RoutedElementsChangedEventHandler),
            typeof(Slide));

        /// <summary>
        /// 元素属性发生更改引发的事件。
        /// </summary>
        public event RoutedElementsChangedEventHandler ElementsChanged
        {
            add => this.AddHandler(ElementsChangedEvent, value);
            remove => this.RemoveHandler(ElementsChangedEvent, value);
        }

        /// <summary>
        /// 元素被选中和释放选中时引发的事件。
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectionChanged",
            RoutingStrategy.Bubble,
            typeof(RoutedCollectionChangedEventHandler<Element>),
            typeof(Slide));

        /// <summary>
        /// 元素被选中和释放选中时引发的事件。
        /// </summary>
        public event RoutedCollectionChangedEventHandler<Element> SelectionChanged
        {
            add => this.AddHandler(SelectionChangedEvent, value);
            remove => this.RemoveHandler(SelectionChangedEvent, value);
        }

        /// <summary>
        /// 画板内选择状态中所包含的数据发生变化时引发的事件。
        /// </summary>
        public static readonly RoutedEvent InnerSelectionChangedEvent = EventManager.RegisterRoutedEvent(
            "InnerSelectionChanged",
            RoutingStrategy.Bubble,
            typeof(RoutedInnerCollectionChangedEventHandler<object>),
            typeof(Slide));

        /// <summary>
        /// 画板内选择状态中所包含的数据发生变化时引发的事件。
        /// </summary>
        public event RoutedInnerCollectionChangedEventHandler<object> InnerSelectionChanged
        {
            add => this.AddHandler(InnerSelectionChangedEvent, value);
            remove => this.RemoveHandler(InnerSelectionChangedEvent, value);
        }

        /// <summary>
        /// Sets the default style key so the themed template with the PART_ names applies. It also
        /// registers class handlers for every Slide: element changes become SlideChanged, and add
        /// and remove events keep the backdrop state current.
        /// </summary>
        static Slide()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(Slide), new FrameworkPropertyMetadata(typeof(Slide)));
            BackgroundProperty.OverrideMetadata(typeof(Slide), new FrameworkPropertyMetadata(Panel.BackgroundProperty.DefaultMetadata.DefaultValue, FrameworkPropertyMetadataOptions.None,
                BackgroundPropertyChangedCallback));

            EventManager.RegisterClassHandler(typeof(Slide), ElementsChangedEvent, new RoutedElementsChangedEventHandler(Slide_ElementsChanged));
            // Class handlers run whenever these bubbling events reach a Slide, including events
            // raised by descendants, and they run before instance handlers. The sender is always
            // that slide.
            EventManager.RegisterClassHandler(typeof(Slide), ElementsAddedEvent, new RoutedCollectionChangedEventHandler<Element>(Slide_ElementsAddedForBackdrop));
            EventManager.RegisterClassHandler(typeof(Slide), ElementsRemovedEvent, new RoutedCollectionChangedEventHandler<Element>(Slide_ElementsRemovedForBackdrop));
        }

        private static void Slide_ElementsChanged(object sender, RoutedElementsChangedEventArgs e)
        {
            ((Slide)sender).RaiseSlideChangedEvent(null);
        }

        private static void Slide_ElementsAddedForBackdrop(object sender, RoutedCollectionChangedEventArgs<Element> e)
        {
            ((Slide)sender).NotifyBackdropOnElementsAdded(e.Items);
        }

        private static void Slide_ElementsRemovedForBackdrop(object sender, RoutedCollectionChangedEventArgs<Element> e)
        {
            ((Slide)sender).NotifyBackdropOnElementsRemoved();
        }

        /// <summary>
        /// Starts true, so WaitingForLoaded runs actions immediately outside a load. InnerLoad sets
        /// it to false for the duration of a load.
        /// </summary>
        private bool m_IsDataLoaded = true;
        internal event EventHandler DataLoaded;

        internal bool IsDataLoaded
        {
            get
            {
                return this.m_IsDataLoaded;
            }
            // Equal values return early. On false to true, the waiting actions run in order and
            // then DataLoaded is raised. On true to false, the queued actions are discarded.
            set
            {
                if (this.m_IsDataLoaded == value)
                {
                    return;
                }
                this.m_IsDataLoaded = value;
                if (value)
                {
                    // The field is already true here, so an action that calls WaitingForLoaded
                    // runs its own action at once instead of adding to the list being enumerated.
                    foreach (var action in this.WaitingForLoadedActions)
                    {
                        action();
                    }
                    this.DataLoaded?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    this.WaitingForLoadedActions.Clear();
                }
            }
        }

        #endregion

        #region 内部帮助方法

        /// <summary>
        /// Order: duplicate-id check, add to the canvas collection, queue initialization, register
        /// in level storage. A duplicate leaves the canvas and levels untouched, and the
        /// exception's Data records the element id.
        /// </summary>
        private void AddInternal(Element element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }
            if (this.Canvas.ElementCollection.ContainsById(element))
            {
                throw new InvalidOperationException("不可向 Slide 中添加重复元素。")
                {
                    Data =
                    {
                        {"元素id", element.Id}
                    }
                };
            }

            this.Canvas.ElementCollection.Add(element);
            this.InitializeElement(element);
            this.InternalLevelStorage.AddElement(element);
        }

        /// <summary>
        /// Adds each element in turn and collects duplicate-id InvalidOperationExceptions so one
        /// duplicate does not stop the rest; other exception types escape at once. Example: [A, B
        /// duplicate, C] adds A and C, then throws AggregateException with one inner exception.
        /// </summary>
        private Element[] AddInternal(IEnumerable<Element> elements)
        {
            Element[] realElements = elements as Element[] ?? elements.ToArray();

            List<InvalidOperationException> exceptions = null;

            foreach (var element in realElements)
            {
                try
                {
                    this.AddInternal(element);
                }
                catch (InvalidOperationException e)
                {
                    if (exceptions == null)
                    {
                        exceptions = new List<InvalidOperationException>();
                    }
                    exceptions.Add(e);
                }
            }

            if (exceptions != null && exceptions.Count > 0)
            {
                throw new AggregateException("不可向 Slide 中添加重复元素。", exceptions);
            }

            return realElements;
        }

        /// <summary>
        /// Unselects the element first, then throws ElementNotFoundException when ContainsById
        /// finds no match. The message names the element type and, when the element belongs to
        /// another slide, gives both slide ids.
        /// </summary>
        private void RemoveInternal(Element element)
        {
            ElementSelectionExtensions.AppendUnselect(this, new[] { element });
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }
            if (!this.Canvas.ElementCollection.ContainsById(element))
            {
                var exceptionMessage = "不能删除 Slide 中不包含的元素。当前元素是 " + element.GetType().FullName + " 元素";
                var slide = GetSlide(element);
                if (slide != null && slide.Id != this.Id)
                {
                    exceptionMessage += " 元素所在页面为" + slide.Id + " 当前页面为" + this.Id;
                }

                throw new ElementNotFoundException(exceptionMessage, this);
            }
            this.Canvas.ElementCollection.Remove(element);
        }

        /// <summary>
        /// Recurses into groups so nested elements also have their OnInitialized callbacks handed
        /// to ElementInitializeProvider together with this slide.
        /// </summary>
        private void InitializeElement(UIElement element)
        {
            if (element is IElementInitialize initialize)
            {
                ElementInitializeProvider.WaitingForLoaded(this, initialize.OnInitialized);
            }
            if (element is IGroupElement groupElement)
            {
                foreach (var childElement in groupElement.Elements)
                {
                    this.InitializeElement(childElement);
                }
            }
        }

        #endregion

        #region ISavable<SlideSaveInfo> 实现

        /// <summary>
        /// Load sequence: mark not loaded, raise SlideLoading, then copy size, size flag,
        /// background, id and title. Elements follow (Full integrity only), then extensions. Errors
        /// from handlers, background, elements and extensions are gathered and thrown together as
        /// one AggregateException, while the finally restores IsDataLoaded and raises SlideLoaded
        /// either way.
        /// </summary>
        private void InnerLoad([CanBeNull] SlideSaveInfo saveInfo, SaveInfoIntegrity integrity)
        {
            // Null save info leaves the slide untouched and raises neither loading event.
            if (saveInfo == null)
            {
                return;
            }

            this.IsDataLoaded = false;
            try
            {
                // Errors from the steps below go into this package for the slide instead of
                // aborting the load at the first failure.
                var exceptionPackage = SaveInfoExceptionPackage.GetExceptionCollection(this);

                try
                {
                    this.RaiseEvent(new SlideRoutedEventArgs(SlideLoadingEvent, this));
                }
                catch (Exception e)
                {
                    exceptionPackage.Add(e);
                }

                // Size is copied as stored, NaN included. In debug builds GetSaveInfo breaks into
                // an attached debugger when either dimension is NaN.
                this.Width = saveInfo.Width;
                this.Height = saveInfo.Height;
                // Clearing instead of setting false lets the attached property fall back to its
                // default.
                if (saveInfo.KeepIndependentSize)
                {
                    this.SetValue(SpecialSlide.KeepIndependentSizeProperty, true);
                }
                else
                {
                    this.ClearValue(SpecialSlide.KeepIndependentSizeProperty);
                }
                try
                {
                    // A failing background conversion is recorded, and loading continues with the
                    // remaining fields.
                    ApplyStorageBackground(saveInfo.Background);
                }
                catch (Exception e)
                {
                    exceptionPackage.Add(e);
                }
                // A missing id gets a new GUID in the default hyphenated format, not the N format
                // the constructor uses. An empty or whitespace id throws from the setter; it is
                // not collected.
                this.Id = saveInfo.Id ?? Guid.NewGuid().ToString();
                this.Title = saveInfo.Title;

                // With any other integrity the current elements are kept, and only the header,
                // background and extensions are reloaded.
                if (integrity == SaveInfoIntegrity.Full)
                {
                    this.LoadElements(saveInfo, exceptionPackage);
                }

                // 扩展仍然会保存和读取.
                this.LoadExtensions(saveInfo, exceptionPackage);

                if (exceptionPackage.HasException())
                {
                    // Copied before Clear so the thrown exception keeps these errors while the
                    // package starts empty for the next load or save.
                    var exceptions = exceptionPackage.Exceptions.ToList();
                    exceptionPackage.Clear();
                    throw new AggregateException(exceptions);
                }
            }
            finally
            {
                this.IsDataLoaded = true;
                this.RaiseEvent(new SlideRoutedEventArgs(SlideLoadedEvent, this));
            }
        }

        /// <summary>
        /// Uses the extended provider interface when the provider implements it, and otherwise
        /// calls CreateExtensions. An AggregateException is unpacked so each inner failure is
        /// recorded on its own.
        /// </summary>
        private void LoadExtensions(SlideSaveInfo saveInfo, SaveInfoExceptionPackage exceptionPackage)
        {
            try
            {
                var saveInfoProvider = InterfaceCreator.GetInterfaceInstance<ISaveInfoProvider>();
                if (saveInfoProvider is ICreateExtensionsSaveInfoProvider saveInfoProvider_Ex)
                {
                    saveInfoProvider_Ex.CreateExtensionsAndSetSaveInfoAndAddToExtensionCollection(saveInfo, this.Extensions);
                }
                else
                {
                    saveInfoProvider.CreateExtensions(saveInfo, this.Extensions);
                }
            }
            catch (AggregateException exception)
            {
                exceptionPackage.AddRange(exception.InnerExceptions);
            }
            catch (Exception exception)
            {
                exceptionPackage.Add(exception);
            }
        }

        /// <summary>
        /// Clears the current elements through the public Remove, which raises ElementsRemoved
        /// once, or not at all when there are none. It converts each saved entry and adds the
        /// results with AddInternal, which raises no ElementsAdded. The backdrop class handler
        /// therefore never sees these additions, and the state is recomputed at the end.
        /// </summary>
        private void LoadElements(SlideSaveInfo saveInfo, SaveInfoExceptionPackage exceptionPackage)
        {
            this.Remove(this.Elements);
            var elements = new List<Element>();
            saveInfo.Elements?.ForEach((e, i) =>
            {
                Element element;
                try
                {
                    // A FatalSaveInfoException skips just this entry and records its inner
                    // exception. A null result is skipped silently.
                    element = e.ToElement();
                }
                catch (FatalSaveInfoException exception)
                {
                    exceptionPackage.Add(exception.InnerException);
                    return;
                }
                if (element == null)
                {
                    return;
                }

                // Only ids already on the canvas are checked here. Two saved entries with the same
                // id both pass, and the second then fails in AddInternal and ends up in the
                // exception package.
                if (!this.Canvas.ElementCollection.ContainsById(element))
                {
                    elements.Add(element);
                }
            });

            try
            {
                this.AddInternal(elements);
            }
            catch (Exception e)
            {
                exceptionPackage.Add(e);
            }
            this.RefreshBackdropBackground();
        }

        #region Background

        /// <summary>
        /// Prefers a VisualBrush over the displayed background image so its current rendering is
        /// reused. Otherwise it returns the control's own brush, which is null until a
        /// MediaBrushInfo or the image fallback has set one.
        /// </summary>
        public MediaBrush GetBackgroundBrush()
        {
            var fileImage = this.m_BackgroundPanel?.Children.OfType<FlexibleImage>().FirstOrDefault();
            if (fileImage != null)
            {
                return new VisualBrush(fileImage);
            }
            return base.Background;
        }

        /// <summary>
        /// Converts the background to a storage brush in this order: the displayed image file, then
        /// an ImageBrushInfo whose image is not displayed yet, and otherwise the control brush cast
        /// to the storage type. The image brushes use a full-box Viewbox and Viewport with an
        /// identity transform, exactly the layout ApplyStorageBackground recognizes, so they load
        /// back as ImageBrushInfo.
        /// </summary>
        public Brush GetStorageBackground()
        {
            // In relative units, 0,0,1,1 covers the whole bounding box.
            var imageArea = new Sytazo.Storage.Standard.Rect
            {
                Left = 0,
                Top = 0,
                Width = 1,
                Height = 1
            };

            var relativeMatrixTransform = new Sytazo.Storage.Standard.Matrix()
            {
                M11 = 1,
                M12 = 0,
                M21 = 0,
                M22 = 1,
                OffsetX = 0,
                OffsetY = 0
            };

            // The FileName check means an image whose file was cleared is ignored, and the next
            // branch decides.
            if (this.m_BackgroundPanel?.Children.OfType<FlexibleImage>().FirstOrDefault() is FlexibleImage fileImage && fileImage.FileName is string fileName)
            {
                return new Sytazo.Storage.Standard.ImageBrush
                {
                    Source = new FileUri(fileName),
                    Opacity = fileImage.Opacity,
                    Stretch = System.Windows.Media.Stretch.Fill,
                    TileMode = TileMode.None,
                    Viewbox = imageArea,
                    ViewboxUnits = BrushMappingMode.RelativeToBoundingBox,
                    Viewport = imageArea,
                    ViewportUnits = BrushMappingMode.RelativeToBoundingBox,
                    RelativeMatrixTransform = relativeMatrixTransform
                };
            }
            else if (this.BackgroundInfo is ImageBrushInfo imageBrushInfo)
            {
                // Reached when BackgroundInfo names an image that is not in the panel, for example
                // before the template is applied. Opacity is fixed at 1.
                return new Sytazo.Storage.Standard.ImageBrush
                {
                    Source = (Sytazo.Storage.Standard.Uri)imageBrushInfo.ImageUri,
                    Opacity = 1,
                    Stretch = System.Windows.Media.Stretch.Fill,
                    TileMode = TileMode.None,
                    Viewbox = imageArea,
                    ViewboxUnits = BrushMappingMode.RelativeToBoundingBox,
                    Viewport = imageArea,
                    ViewportUnits = BrushMappingMode.RelativeToBoundingBox,
                    RelativeMatrixTransform = relativeMatrixTransform
                };
            }
            else
            {
                return (Brush)base.Background;
            }
        }

        /// <summary>
        /// Every branch ends by reasserting the backdrop override, because each one may reset the
        /// panel background. Image info is shown as a FlexibleImage in the template panel, and null
        /// only removes the image.
        /// </summary>
        private void ApplyBackground(ISlideBackgroundInfo value)
        {
            if (value == null)
            {
                this.ClearImageBackground();
                this.ReassertRuntimeBackdropVisualIfNeeded();
                return;
            }

            if (value is ImageBrushInfo imageBrushInfo)
            {
                this.ApplyStorageImageBackground(imageBrushInfo.ImageUri, () =>
                {
                    // Fallback when the template has no background panel: the image is loaded as a
                    // WPF ImageBrush on the control itself, and any old file image is removed.
                    base.Background = new System.Windows.Media.ImageBrush()
                    {
                        ImageSource = new BitmapImage(imageBrushInfo.ImageUri),
                        Opacity = 1,
                        Stretch = System.Windows.Media.Stretch.Fill
                    };
                    this.ClearImageBackground();
                    this.ReassertRuntimeBackdropVisualIfNeeded();
                });
            }
            else if (value is MediaBrushInfo mediaBrushInfo)
            {
                // A plain brush replaces an image background. ClearImageBackground removes the
                // FlexibleImage, so GetStorageBackground no longer reports the old file.
                base.Background = mediaBrushInfo.Brush;
                this.ClearImageBackground();
                this.ReassertRuntimeBackdropVisualIfNeeded();
            }
            else
            {
                throw new NotSupportedException("尚未支持非 ImageBrushInfo 和 MediaBrushInfo 的背景画刷。");
            }
        }

        /// <summary>
        /// An image brush with an extractable URI becomes ImageBrushInfo only when it matches the
        /// layout GetStorageBackground writes. Any other image brush, and every other brush, is
        /// cast to a WPF brush and wrapped in MediaBrushInfo. Null clears BackgroundInfo, whose
        /// white default then runs through ApplyBackground.
        /// </summary>
        public void ApplyStorageBackground(Brush background)
        {
            if (background is Sytazo.Storage.Standard.ImageBrush imageBrush && background.TryGetImageUri(out Sytazo.Storage.Standard.Uri imageUri))
            {
                // Requires Fill, no tiling, relative units, a full unit Viewbox and Viewport (or
                // none), and an identity transform (or none). Example: Viewbox 0,0,1,1 with M11 =
                // M22 = 1 and zero offsets passes, while Viewbox 0,0,0.5,1 fails, so the
                // half-image crop is kept inside a MediaBrushInfo.
                if (imageBrush.Stretch == System.Windows.Media.Stretch.Fill &&
                    imageBrush.TileMode == TileMode.None &&
                    imageBrush.ViewboxUnits == BrushMappingMode.RelativeToBoundingBox &&
                    imageBrush.ViewportUnits == BrushMappingMode.RelativeToBoundingBox &&
                    (imageBrush.Viewbox == null || imageBrush.Viewbox.Left == 0 && imageBrush.Viewbox.Top == 0 && imageBrush.Viewbox.Width == 1 && imageBrush.Viewbox.Height == 1) &&
                    (imageBrush.Viewport == null || imageBrush.Viewport.Left == 0 && imageBrush.Viewport.Top == 0 && imageBrush.Viewport.Width == 1 && imageBrush.Viewport.Height == 1) &&
                    (imageBrush.RelativeMatrixTransform == null ||
                    imageBrush.RelativeMatrixTransform.M11 == 1 && imageBrush.RelativeMatrixTransform.M12 == 0 && imageBrush.RelativeMatrixTransform.M21 == 0 &&
                    imageBrush.RelativeMatrixTransform.M22 == 1 && imageBrush.RelativeMatrixTransform.OffsetX == 0 && imageBrush.RelativeMatrixTransform.OffsetY == 0))
                {
                    this.BackgroundInfo = new ImageBrushInfo((System.Uri)imageUri);
                    return;
                }
            }

            if (background == null)
            {
                this.ClearValue(BackgroundInfoProperty);
            }
            else
            {
                this.BackgroundInfo = new MediaBrushInfo((MediaBrush)background);
            }
        }

        private void ApplyStorageImageBackground(Sytazo.Storage.Standard.Uri imageUri, Action actionWhenApplyingFailed)
        {
            this.ApplyStorageImageBackground((System.Uri)imageUri, actionWhenApplyingFailed);
        }

        /// <summary>
        /// Deferred until the template is applied, because the image lives in the template's
        /// background panel. Several calls made before then all queue and run in order, so the last
        /// URI wins.
        /// </summary>
        private void ApplyStorageImageBackground(System.Uri imageUri, Action actionWhenApplyingFailed)
        {
            this.WaitForTemplateApplied(() =>
            {
                if (this.m_BackgroundPanel == null)
                {
                    // Without a panel the image cannot be shown, so the caller's fallback runs
                    // instead.
                    actionWhenApplyingFailed();
                    return;
                }

                var fileImage = this.m_BackgroundPanel.Children.OfType<FlexibleImage>().FirstOrDefault();
                if (fileImage == null)
                {
                    fileImage = new FlexibleImage();
                    // Inserted at index 0 so it draws beneath other children of the panel.
                    this.m_BackgroundPanel.Children.Insert(0, fileImage);
                }

                fileImage.FileName = imageUri.LocalPath;
                // A transparent panel lets the image show through in place of the template's panel
                // background.
                this.m_BackgroundPanel.Background = Brushes.Transparent;
                this.ReassertRuntimeBackdropVisualIfNeeded();
            });
        }
        /// <summary>
        /// Empties the image's file before detaching it. The panel background is reset only when
        /// the backdrop override is inactive, because an active override must keep its Transparent
        /// value.
        /// </summary>
        private void ClearImageBackground()
        {
            var fileImage = this.m_BackgroundPanel?.Children.OfType<FlexibleImage>().FirstOrDefault();
            if (fileImage != null)
            {
                fileImage.FileName = null;
                this.m_BackgroundPanel?.Children.Remove(fileImage);
            }
            if (!this.m_IsRuntimeBackdropBackgroundActive)
            {
                this.m_BackgroundPanel?.ClearValue(Panel.BackgroundProperty);
            }
        }
        #endregion

        /// <summary>
        /// Runs now if the template is applied. Otherwise it subscribes a handler that unsubscribes
        /// itself before running the action, and OnApplyTemplate also clears the event, so each
        /// action runs at most once.
        /// </summary>
        private void WaitForTemplateApplied(Action action)
        {
            if (this.m_TemplateApplied)
            {
                action();
            }
            else
            {
                void WaitingForTemplateApplied(object sender, EventArgs e)
                {
                    this.TemplateApplied -= WaitingForTemplateApplied;
                    action();
                }

                this.TemplateApplied += WaitingForTemplateApplied;
            }
        }

        private IList<Action> WaitingForLoadedActions => this.m_WaitingForLoadedActions;

        /// <summary>
        /// Runs immediately outside a load. During InnerLoad the action is queued and runs when
        /// InnerLoad's finally sets IsDataLoaded back to true, even if the load failed.
        /// </summary>
        internal void WaitingForLoaded(Action action)
        {
            if (this.IsDataLoaded)
            {
                action();
            }
            else
            {
                this.WaitingForLoadedActions.Add(action);
            }
        }

        /// <summary>
        /// 通过元素 ID 查找元素。
        /// </summary>
        [CanBeNull]
        public Element GetElementById(string id)
        {
            // Linear search of the top-level elements only. Elements inside groups are not found,
            // and an id with no match returns null.
            return this.Canvas.ElementCollection.FirstOrDefault(e => e.Id == id);
        }

        #region Extensions

        /// <summary>
        /// Owned by this slide. Loading adds extensions to it, and GetSaveInfo lets each member
        /// that implements IExtensionSavable&lt;SlideSaveInfo&gt; contribute.
        /// </summary>
        private readonly ExtensionCollection<Slide> m_ExtensionCollection;
        public ExtensionCollection<Slide> Extensions => this.m_ExtensionCollection;

        #endregion

        public SlideSaveInfo GetSaveInfo()
        {
            return this.GetSaveInfo(SaveInfoIntegrity.Full);
        }

        /// <summary>
        /// Builds the header (id, title, size, size flag, storage background), then for Full
        /// integrity writes elements in level order, and finally lets each savable extension modify
        /// the result. A failing element or extension is recorded in the exception package when one
        /// exists and is skipped, instead of stopping the save.
        /// </summary>
        public SlideSaveInfo GetSaveInfo(SaveInfoIntegrity integrity)
        {
            if (DebuggingProperties.IsDebug)
            {
                // A debug-build aid: breaks into an attached debugger when either dimension is
                // NaN, because InnerLoad restores size exactly as saved.
                if ((double.IsNaN(this.Width) || double.IsNaN(this.Height))
                    && Debugger.IsAttached)
                {
                    Debugger.Break();
                }
            }
            var slideSaveInfo = new SlideSaveInfo
            {
                Id = this.Id,
                Title = this.Title,
                Width = this.Width,
                Height = this.Height,
                KeepIndependentSize = SpecialSlide.GetKeepIndependentSize(this),
                Background = this.GetStorageBackground(),
                Elements = new FallbackArray<ElementSaveInfo>(),
            };

            var exceptionPackage = SaveInfoExceptionPackage.GetExceptionCollection(this);

            if (integrity == SaveInfoIntegrity.Full)
            {
                var list = GetSortedElements().ToList();

                // Exceptions other than SaveInfoException are wrapped in one that names the
                // element type and the thrown type. Failed elements yield null, which is filtered
                // out before adding.
                list.Select(element =>
                {
                    try
                    {
                        return element.GetElementSaveInfo();
                    }
                    catch (SaveInfoException e)
                    {
                        exceptionPackage?.Add(e);
                        return null;
                    }
                    catch (Exception exception)
                    {
                        exceptionPackage?.Add(new SaveInfoException($"{element.GetType().Name}.GetElementSaveInfo() throws {exception.GetType().Name}.", exception, element.GetType()));
                        return null;
                    }
                }).Where(elementSaveInfo => elementSaveInfo != null).ForEach(slideSaveInfo.Elements.Add);

                // Debug-only check that no id appears twice in the sorted list. Unlike the
                // collected errors above, it throws ArgumentException, and it compares every pair
                // of elements.
                if (DebuggingProperties.IsDebug)
                {
                    foreach (var tSortedElement in list)
                    {
                        // ReSharper disable AccessToModifiedClosure
                        if (list.Count(temp => tSortedElement.Id == temp.Id) != 1)
                            throw new ArgumentException("存在两个id相同元素 " + tSortedElement.Id);
                    }
                }
                // ReSharper restore AccessToModifiedClosure
            }

            foreach (var extension in this.Extensions.OfType<IExtensionSavable<SlideSaveInfo>>())
            {
                try
                {
                    // Passed by ref, so an extension may replace the whole save info object, and
                    // later extensions then receive the replacement.
                    extension.GetSaveInfo(ref slideSaveInfo);
                }
                catch (SaveInfoException e)
                {
                    exceptionPackage?.Add(e);
                }
                catch (Exception exception)
                {
                    exceptionPackage?.Add(new SaveInfoException($"{extension.GetType().Name}.GetSaveInfo() throws {exception.GetType().Name}.", exception, extension.GetType()));
                }
            }

            return slideSaveInfo;
        }

        public void SetSaveInfo(SlideSaveInfo info)
        {
            this.InnerLoad(info, SaveInfoIntegrity.Full);
        }

        /// <summary>
        /// Integrity below Full keeps the current elements and reloads only the header, background
        /// and extensions.
        /// </summary>
        public void SetSaveInfo(SlideSaveInfo info, SaveInfoIntegrity integrity)
        {
            this.InnerLoad(info, integrity);
        }

        public void Load(SlideSaveInfo saveInfo)
        {
            this.InnerLoad(saveInfo, SaveInfoIntegrity.Full);
        }

        #endregion

        /// <summary>
        /// Gives framework code access to the protected StylusPlugIns collection.
        /// </summary>
        internal StylusPlugInCollection GetStylusPlugins()
        {
            return this.StylusPlugIns;
        }

        /// <summary>
        /// Returns a new list on each call. The cast throws InvalidCastException if an element does
        /// not implement ILevelElement.
        /// </summary>
        IList<ILevelElement> IElementContainer.GetLevelElementList()
        {
            return this.Elements.Cast<ILevelElement>().ToList();
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new SlideAutomationPeer(this);
        }
    }
}
