/*
 * A WPF control that owns a set of Element objects on an ElementCanvas and a separate panel of
 * utility UI elements, and places both into the template's content presenters. Public Add and
 * Remove wrap the private AddInternal and RemoveInternal, then raise bubbling ElementsAdded or
 * ElementsRemoved followed by SlideChanged. Each element gets an attached Level value, and level
 * changes schedule one deferred pass that turns the level order into Panel.ZIndex values.
 * GetSaveInfo, SetSaveInfo and Load convert to and from SlideSaveInfo. Load holds IsDataLoaded
 * false so that work queued through WaitingForLoaded runs only once loading has finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Collections;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Media;
using System.Windows.Threading;
using Sytazo.Diagnostics.Annotations;
using Sytazo.IO;
using Sytazo.Linq;
using Sytazo.Mathematics;
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint
{
    /// <summary>
    /// The template is expected to supply two ContentPresenter parts; either may be missing, and
    /// then that panel is simply not placed anywhere.
    /// </summary>
    [TemplatePart(Name = "PART_ContentHost", Type = typeof(ContentPresenter))]
    [TemplatePart(Name = "PART_UtilitiesHost", Type = typeof(ContentPresenter))]
    [DebuggerDisplay("Id = {Id}")]
    public class Slide : Control, IIdDefinition, IExtensible<Slide>, IUtilitiesContainer, ISavable<SlideSaveInfo>
    {
        /// <summary>
        /// While true, OnKeyDown marks every key-down as handled and skips the base handler. The
        /// flag is a plain bool, not a counter, so one ResumeKeyEvents undoes any number of
        /// SuspendKeyEvents calls.
        /// </summary>
        private bool _keyBoardDisabled;

        internal void SuspendKeyEvents()
        {
            _keyBoardDisabled = true;
        }

        internal void ResumeKeyEvents()
        {
            _keyBoardDisabled = false;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (_keyBoardDisabled)
            {
                e.Handled = true;
                return;
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Registers everything shared by all slides; all routed events bubble, so handlers on any
        /// ancestor of the slide also receive them.
        /// </summary>
        static Slide()
        {
            // The validation callback rejects negative levels. Zero passes here, but
            // SetNewlyAddedElementLayer replaces a preset level of zero or less when an element is
            // added.
            LevelProperty = DependencyProperty.RegisterAttached("Level", typeof (double), typeof (Slide),
                new PropertyMetadata(default(double), OnElementLevelChanged),
                value => (double) value >= 0);

            SlideChangedEvent = EventManager.RegisterRoutedEvent("SlideChanged",
                RoutingStrategy.Bubble, typeof (EventHandler<SlideChangeRoutedEventArgs>), typeof (Slide));

            SlideLoadingEvent = EventManager.RegisterRoutedEvent("SlideLoadingEvent",
                RoutingStrategy.Bubble, typeof (EventHandler<SlideRoutedEventArgs>), typeof (Slide));

            SlideLoadedEvent = EventManager.RegisterRoutedEvent("SlideLoadedEvent",
                RoutingStrategy.Bubble, typeof (EventHandler<SlideRoutedEventArgs>), typeof (Slide));

            ElementsAddedEvent = EventManager.RegisterRoutedEvent("ElementsAdded",
                RoutingStrategy.Bubble, typeof (RoutedCollectionChangedEventHandler<Element>), typeof (Slide));

            ElementsRemovedEvent = EventManager.RegisterRoutedEvent("ElementsRemoved",
                RoutingStrategy.Bubble, typeof (RoutedCollectionChangedEventHandler<Element>), typeof (Slide));

            ElementsChangedEvent = EventManager.RegisterRoutedEvent("ElementsChanged",
                RoutingStrategy.Bubble, typeof (RoutedElementsChangedEventHandler), typeof (Slide));

            SelectionChangedEvent = EventManager.RegisterRoutedEvent("SelectionChanged",
                RoutingStrategy.Bubble, typeof (RoutedCollectionChangedEventHandler<Element>), typeof (Slide));

            InnerSelectionChangedEvent = EventManager.RegisterRoutedEvent("InnerSelectionChanged",
                RoutingStrategy.Bubble, typeof (RoutedInnerCollectionChangedEventHandler<object>), typeof (Slide));

            // Inherits lets any descendant, such as an element inside the canvas, find its slide
            // through GetSlide; the constructor sets the value on the slide itself to start the
            // inheritance.
            SlideProperty = DependencyProperty.RegisterAttached("Slide", typeof (Slide), typeof (Slide),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.Inherits));

            DefaultStyleKeyProperty.OverrideMetadata(typeof (Slide),
                new FrameworkPropertyMetadata(typeof (Slide)));

            // Background keeps Panel's default value but gains a callback, so changing it raises
            // SlideChanged naming BackgroundProperty.
            BackgroundProperty.OverrideMetadata(typeof (Slide),
                new FrameworkPropertyMetadata(Panel.BackgroundProperty.DefaultMetadata.DefaultValue,
                    FrameworkPropertyMetadataOptions.None, BackgroundPropertyChangedCallback));

            // Every ElementsChanged that bubbles up to a slide is turned into a SlideChanged on
            // that slide.
            EventManager.RegisterClassHandler(typeof (Slide), ElementsChangedEvent,
                new RoutedElementsChangedEventHandler(Slide_ElementsChanged));
        }

        private static void BackgroundPropertyChangedCallback(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            (dependencyObject as Slide)?.RaiseSlideChangedEvent(BackgroundProperty);
        }

        /// <summary>
        /// Uses a new GUID in the 32-digit "N" format, which is never empty and so passes the Id
        /// setter.
        /// </summary>
        public Slide()
            : this(Guid.NewGuid().ToString("N"))
        {
        }

        /// <summary>
        /// True while no ZIndex update is pending; InvalidateElementLayers clears it and
        /// UpdateElementLevels sets it again.
        /// </summary>
        private bool _areElementLayersValid = true;
        /// <summary>
        /// Actions queued by WaitingForLoaded while IsDataLoaded is false.
        /// </summary>
        private readonly IList<Action> WaitingForLoadedActions = new List<Action>();

        /// <summary>
        /// Elements is a read-only view over the canvas collection rather than a copy, so it
        /// reflects every later add or remove. The Id setter throws for a null or empty id.
        /// </summary>
        public Slide([NotNull] string id)
        {
            Id = id;
            Canvas = new ElementCanvas();
            Elements =
                new ReadOnlyCollection<Element>(Canvas.ElementCollection);

            UtilitiesGrid = new Canvas();
            Extensions = new ExtensionCollection<Slide>(this);

            this.SetValue(SlideProperty, this);
        }

        internal static readonly DependencyProperty LevelProperty;
        /// <summary>
        /// Levels handed out by this class start just above this base, so the first element on an
        /// empty slide gets 10001.
        /// </summary>
        internal const double BaseLevelValue = 10000;
        public static readonly RoutedEvent SlideChangedEvent;
        public static readonly RoutedEvent SlideLoadingEvent;
        public static readonly RoutedEvent SlideLoadedEvent;
        public static readonly RoutedEvent ElementsAddedEvent;
        public static readonly RoutedEvent ElementsRemovedEvent;
        public static readonly RoutedEvent ElementsChangedEvent;
        public static readonly RoutedEvent SelectionChangedEvent;
        public static readonly RoutedEvent InnerSelectionChangedEvent;
        public static readonly DependencyProperty SlideProperty;

        /// <summary>
        /// Returns the inherited value, which is null for an object that is neither a slide nor
        /// inside one.
        /// </summary>
        public static Slide GetSlide([NotNull] DependencyObject element)
        {
            return (Slide) element.GetValue(SlideProperty);
        }

        /// <summary>
        /// Lets internal callers register extra logical children so they join the slide's logical
        /// tree; Disconnect undoes this.
        /// </summary>
        internal void Connect(DependencyObject logicalChild)
        {
            AddLogicalChild(logicalChild);
        }


        internal void Disconnect(DependencyObject logicalChild)
        {
            RemoveLogicalChild(logicalChild);
        }

        #region IIdDefinition impletement

        private string _id;

        public string Id
        {
            get { return _id; }
            // IIdDefinition.SetId goes through this setter as well, so it applies the same
            // null-or-empty check.
            private set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentException("非法 ID 值。");
                }
                _id = value;
            }
        }

        void IIdDefinition.SetId(string id)
        {
            Id = id;
        }

        #endregion

        public ReadOnlyCollection<Element> Elements { get; private set; }

        private ElementCollection InternalElements
        {
            get { return Canvas.ElementCollection; }
        }

        /// <summary>
        /// The order returned by ElementLevel.GetSortedElements becomes the drawing order in
        /// UpdateElementLevels and the saved order in GetSaveInfo.
        /// </summary>
        public IEnumerable<Element> GetSortedElements()
        {
            return ElementLevel.GetSortedElements(Elements);
        }

        /// <summary>
        /// Utilities are kept apart from Elements: they take no part in element events, level
        /// sorting or saving.
        /// </summary>
        public IEnumerable<UIElement> Utilities
        {
            get { return UtilitiesGrid.Children.Cast<UIElement>(); }
        }

        internal ElementCanvas Canvas { get; }

        private Panel UtilitiesGrid { get; }

        /// <summary>
        ///     向此 Slide 中添加一个元素。
        /// </summary>
        public void Add(Element element)
        {
            // AddInternal throws for a null or duplicate-id element before any event is raised.
            AddInternal(element);

            RaiseEvent(new RoutedCollectionChangedEventArgs<Element>(ElementsAddedEvent,
                new[] {element}));

            RaiseSlideChangedEvent();
        }

        public void Add(IEnumerable<Element> elements)
        {
            // Elements are added one by one; if one throws, those before it stay added and no
            // ElementsAdded event is raised for them.
            Element[] addedElements = AddInternal(elements);

            // An empty sequence changes nothing and raises no events.
            if (!addedElements.Any())
            {
                return;
            }

            RaiseEvent(new RoutedCollectionChangedEventArgs<Element>(ElementsAddedEvent, addedElements));

            RaiseSlideChangedEvent();
        }

        public bool Contains(Element element)
        {
            Ensure.ArgumentIsNotNull(() => element);
            // Matches either the same instance or another element with the same id.
            return Canvas.ElementCollection.Contains(element) || Canvas.ElementCollection.ContainsById(element);
        }

        public void Remove(Element element)
        {
            // RemoveInternal throws if the element is not on the slide, and then no event is
            // raised.
            RemoveInternal(element);

            RaiseEvent(new RoutedCollectionChangedEventArgs<Element>(ElementsRemovedEvent,
                new[] {element}));

            RaiseSlideChangedEvent();
        }

        public void Remove(IEnumerable<Element> elements)
        {
            Ensure.ArgumentIsNotNull(() => elements);

            // The input is materialised once, so the same array is removed and then reported in
            // the event. Passing Elements itself works because ToArray copies the live view before
            // any removal.
            Element[] elementCollection = (elements as Element[]) ?? elements.ToArray();

            if (!elementCollection.Any())
            {
                return;
            }

            foreach (Element element in elementCollection)
            {
                RemoveInternal(element);
            }

            RaiseEvent(new RoutedCollectionChangedEventArgs<Element>(ElementsRemovedEvent, elementCollection));

            RaiseSlideChangedEvent();
        }

        /// <summary>
        /// A null property means the change concerns the elements rather than one particular
        /// property.
        /// </summary>
        private void RaiseSlideChangedEvent(DependencyProperty property = null)
        {
            RaiseEvent(new SlideChangeRoutedEventArgs(SlideChangedEvent, this, property));
        }

        public void AddUtilities(UIElement utilitiesElement)
        {
            UtilitiesGrid.Children.Add(utilitiesElement);
        }

        public void RemoveUtilities(UIElement utilitiesElement)
        {
            UtilitiesGrid.Children.Remove(utilitiesElement);
        }

        public bool ContainsUtilities(UIElement utilitiesElement)
        {
            return UtilitiesGrid.Children.Contains(utilitiesElement);
        }

        internal static double GetLevel(Element element)
        {
            return (double) element.GetValue(LevelProperty);
        }

        internal static void SetLevel(Element element, double value)
        {
            element.SetValue(LevelProperty, value);
        }

        /// <summary>
        /// The callback runs on the object whose level changed. For an element, the slide is found
        /// through the inherited SlideProperty, and an object with no slide yet is ignored.
        /// </summary>
        private static void OnElementLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Slide slide = d as Slide ?? GetSlide(d);

            if (slide == null)
            {
                return;
            }

            slide.InvalidateElementLayers();
        }

        /// <summary>
        /// Only the first invalidation while layers are valid schedules UpdateElementLevels on the
        /// dispatcher; later ones before it runs just keep the flag false. Adding five elements in
        /// one batch therefore queues a single update, which runs after the batch.
        /// </summary>
        private void InvalidateElementLayers()
        {
            if (_areElementLayersValid)
            {
                Dispatcher.BeginInvoke((Action) UpdateElementLevels, DispatcherPriority.Normal);
            }

            _areElementLayersValid = false;
        }

        private void SetNewlyAddedElementLayer(Element element)
        {
            // The new level is one above the highest existing level, rounded up. With levels 10001
            // and 10002.5 it is 10003 + 1 = 10004; on an empty slide it is 10001.
            double newLevel = InternalElements.Any()
                ? Math.Ceiling(InternalElements.Max(x => x.Level)) + 1
                : BaseLevelValue + 1;
            object value = element.ReadLocalValue(LevelProperty);
            double currentLevel;
            // A level set locally before adding is kept unless it is zero or less, or lies within
            // 1e-5 of an existing element's level. In those cases the new top level is used.
            if (value == DependencyProperty.UnsetValue)
            {
                currentLevel = newLevel;
            }
            else
            {
                var tempLevel = (double) value;
                if (tempLevel <= 0 || InternalElements.Any(x => Nearly.Equals(x.Level, tempLevel, 1e-5)))
                {
                    currentLevel = newLevel;
                }
                else
                {
                    currentLevel = tempLevel;
                }
            }

            SetLevel(element, currentLevel);
            // Gives the element a provisional ZIndex equal to the number of existing elements
            // until the deferred update recomputes all of them.
            Panel.SetZIndex(element, InternalElements.Count);
            // Called directly so the reorder is scheduled even when OnElementLevelChanged finds no
            // slide for an element not yet in the canvas.
            InvalidateElementLayers();
        }

        private void UpdateElementLevels()
        {
            // Rewrites ZIndex as 1, 2, 3 and so on in sorted order; the Level values themselves
            // are left as they are.
            int zIndex = 0;
            foreach (Element element in GetSortedElements())
            {
                ++zIndex;
                Panel.SetZIndex(element, zIndex);
            }
            _areElementLayersValid = true;
        }

        /// <summary>
        /// This and the following CLR events only wrap AddHandler and RemoveHandler for the
        /// matching routed events.
        /// </summary>
        public event EventHandler<SlideChangeRoutedEventArgs> SlideChanged
        {
            add { AddHandler(SlideChangedEvent, value); }
            remove { RemoveHandler(SlideChangedEvent, value); }
        }

        public event EventHandler<SlideRoutedEventArgs> SlideLoading
        {
            add { AddHandler(SlideLoadingEvent, value); }
            remove { RemoveHandler(SlideLoadingEvent, value); }
        }

        public event EventHandler<SlideRoutedEventArgs> SlideLoaded
        {
            add { AddHandler(SlideLoadedEvent, value); }
            remove { RemoveHandler(SlideLoadedEvent, value); }
        }

        public event RoutedCollectionChangedEventHandler<Element> ElementsAdded
        {
            add { AddHandler(ElementsAddedEvent, value); }
            remove { RemoveHandler(ElementsAddedEvent, value); }
        }

        public event RoutedCollectionChangedEventHandler<Element> ElementsRemoved
        {
            add { AddHandler(ElementsRemovedEvent, value); }
            remove { RemoveHandler(ElementsRemovedEvent, value); }
        }

        public event RoutedElementsChangedEventHandler ElementsChanged
        {
            add { AddHandler(ElementsChangedEvent, value); }
            remove { RemoveHandler(ElementsChangedEvent, value); }
        }

        public event RoutedCollectionChangedEventHandler<Element> SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        public event RoutedInnerCollectionChangedEventHandler<object> InnerSelectionChanged
        {
            add { AddHandler(InnerSelectionChangedEvent, value); }
            remove { RemoveHandler(InnerSelectionChangedEvent, value); }
        }

        private ContentPresenter PART_ContentHost;
        private ContentPresenter PART_UtilitiesHost;

        /// <summary>
        /// Each time the template is applied, the logical link made for the previous parts is
        /// removed before the canvas and utilities panel go into the new parts, so no duplicate
        /// link remains.
        /// </summary>
        public override void OnApplyTemplate()
        {
            if (PART_ContentHost != null)
            {
                RemoveLogicalChild(Canvas);
            }
            PART_ContentHost = Template.FindName("PART_ContentHost", this) as ContentPresenter;

            if (PART_ContentHost != null)
            {
                PART_ContentHost.Content = Canvas;

                AddLogicalChild(Canvas);
            }

            if (PART_UtilitiesHost != null)
            {
                RemoveLogicalChild(UtilitiesGrid);
            }
            PART_UtilitiesHost = Template.FindName("PART_UtilitiesHost", this) as ContentPresenter;
            if (PART_UtilitiesHost != null)
            {
                PART_UtilitiesHost.Content = UtilitiesGrid;
                AddLogicalChild(UtilitiesGrid);
            }
        }

        /// <summary>
        /// Yields the canvas and the utilities panel whether or not a template placed them,
        /// followed by this slide's selection operators.
        /// </summary>
        protected override IEnumerator LogicalChildren
        {
            get
            {
                yield return Canvas;
                yield return UtilitiesGrid;

                foreach (ISelectionOperator selectionOperator in this.GetSelectionOperators())
                {
                    yield return selectionOperator;
                }
            }
        }

        private void AddInternal(Element element)
        {
            Ensure.ArgumentIsNotNull(() => element);
            // Duplicates are detected by id, not by reference, so a different instance with an
            // existing id is rejected.
            Ensure.That(!Canvas.ElementCollection.ContainsById(element))
                .OtherwiseThrow(new InvalidOperationException("不可向 Slide 中添加重复元素。"));

            // The level is assigned before the element joins the collection, so the highest-level
            // and collision checks see only the elements already present.
            SetNewlyAddedElementLayer(element);
            Canvas.ElementCollection.Add(element);
        }

        private Element[] AddInternal(IEnumerable<Element> elements)
        {
            // Returns the materialised array so the caller can report exactly the elements that
            // were added.
            var elementCollection = (elements as Element[]) ?? elements.ToArray();
            foreach (Element element in elementCollection)
            {
                AddInternal(element);
            }
            return elementCollection;
        }

        private void RemoveInternal(Element element)
        {
            // The element is unselected through AppendUnselect before it is taken out of the
            // collection.
            this.AppendUnselect(element);

            Ensure.ArgumentIsNotNull(() => element);
            // Presence is checked by id, and removing an element the slide does not hold throws
            // ArgumentException.
            Ensure.That(Canvas.ElementCollection.ContainsById(element))
                .OtherwiseThrow(new ArgumentException("不能删除 Slide 中不包含的元素。"));
            Canvas.ElementCollection.Remove(element);
        }

        private static void Slide_ElementsChanged(object sender, RoutedElementsChangedEventArgs e)
        {
            // The sender is the slide because this is a class handler registered for Slide.
            var slide = (Slide) sender;
            slide.RaiseSlideChangedEvent();
        }

        [CanBeNull]
        public Element GetElementById(string id)
        {
            // Returns the first element with the given id, or null if none matches.
            return Canvas.ElementCollection.FirstOrDefault(e => e.Id == id);
        }

        /// <summary>
        ///     获取与此 <see cref="Slide" /> 相关联的扩展。
        /// </summary>
        /// <returns>与此 <see cref="Slide" /> 相关联的扩展。</returns>
        public ExtensionCollection<Slide> Extensions { get; }

        /// <summary>
        ///     获取与此索引关联的保存信息。
        /// </summary>
        public SlideSaveInfo GetSaveInfo()
        {
            // Id, size and background are copied first, with the background cast to the storage
            // brush type.
            var slideSaveInfo = new SlideSaveInfo
            {
                Id = Id,
                Width = Width,
                Height = Height,
                Background = (Sytazo.Storage.Standard.Brush) Background,
                Elements = new List<ElementSaveInfo>()
            };
            // Elements are visited in sorted order. One whose GetElementSaveInfo throws is logged
            // and left out, and the rest are renumbered from 1 without gaps. With three elements
            // where the middle one fails, the saved levels are 1 and 2.
            GetSortedElements().Select(element =>
            {
                try
                {
                    return element.GetElementSaveInfo();
                }
                catch (Exception exception)
                {
                    Log.Error($"{element.GetType().Name}.GetElementSaveInfo() throws {exception.GetType().Name}.",
                        exception);
                    return null;
                }
            }).Where(elementSaveInfo => elementSaveInfo != null).
                ForEach((saveInfo, i) =>
            {
                saveInfo.Level = i + 1;
                slideSaveInfo.Elements.Add(saveInfo);
            });
            // Each savable extension may change the save info through its ref parameter; a failing
            // extension is logged and the others still run.
            Extensions.OfType<IExtensionSavable<SlideSaveInfo>>()
                .ForEach(extension =>
                {
                    try
                    {
                        extension.GetSaveInfo(ref slideSaveInfo);
                    }
                    catch (Exception exception)
                    {
                        Log.Error(
                            $"{extension.GetType().Name}.GetSaveInfo() throws {exception.GetType().Name}.",
                            exception);
                    }
                });
            return slideSaveInfo;
        }

        /// <summary>
        ///     将此 Slide 还原为保存信息中表示的状态。
        /// </summary>
        public void SetSaveInfo(SlideSaveInfo saveInfo)
        {
            // A null save info returns without raising any event.
            if (saveInfo == null)
            {
                return;
            }
            // Order: SlideLoading is raised, then size, background and id are set, then the
            // current elements are removed through the public Remove. That Remove raises
            // ElementsRemoved and SlideChanged when the slide held any elements.
            RaiseEvent(new SlideRoutedEventArgs(SlideLoadingEvent, this));
            Width = saveInfo.Width;
            Height = saveInfo.Height;
            // A missing background becomes a white solid brush.
            Background = (System.Windows.Media.Brush) (saveInfo.Background ?? (Sytazo.Storage.Standard.Brush) new SolidColorBrush(Colors.White));
            // A missing id is replaced with a new GUID in the default hyphenated format.
            Id = saveInfo.Id ?? Guid.NewGuid().ToString();

            Remove(Elements);

            // Elements whose conversion throws FatalSaveInfoException are skipped and collected.
            // They are rethrown together only after SlideLoaded, so the slide still holds
            // everything that did convert.
            var fatalSaveInfoExceptions = new List<FatalSaveInfoException>();
            if (saveInfo.Elements != null)
            {
                var elements = new List<Element>();
                // A null result from ToElement is skipped without an error.
                saveInfo.Elements.ForEach((e, i) =>
                {
                    Element element;
                    try
                    {
                        element = e.ToElement();
                    }
                    catch (FatalSaveInfoException exception)
                    {
                        fatalSaveInfoExceptions.Add(exception);
                        return;
                    }
                    if (element == null)
                    {
                        return;
                    }
                    // The index counts every saved entry, including skipped ones. So entry 0 gets
                    // level 10001 and entry 2 gets 10003, even if entry 1 failed.
                    element.Level = i + BaseLevelValue + 1;
                    if (!Canvas.ElementCollection.ContainsById(element))
                    {
                        elements.Add(element);
                    }
                });
                // The private AddInternal is used, so loading raises no ElementsAdded or
                // SlideChanged events for these elements.
                AddInternal(elements);
            }
            // Extensions are rebuilt from the save info after the elements are in place.
            SaveInfoProvider.CreateExtensions(saveInfo, Extensions);
            RaiseEvent(new SlideRoutedEventArgs(SlideLoadedEvent, this));

            if (fatalSaveInfoExceptions.Any())
            {
                throw new AggregateException(fatalSaveInfoExceptions);
            }
        }

        /// <summary>
        /// Starts true, so WaitingForLoaded runs actions at once until a Load begins.
        /// </summary>
        private bool _isDataLoaded = true;

        /// <summary>
        /// Setting the same value does nothing. Setting true runs the queued actions in queue
        /// order, and setting false clears the queue. The queue is not emptied after running, only
        /// by the next change to false.
        /// </summary>
        internal bool IsDataLoaded
        {
            get { return _isDataLoaded; }
            set
            {
                if (_isDataLoaded == value)
                {
                    return;
                }
                _isDataLoaded = value;
                if (value)
                {
                    foreach (Action action in WaitingForLoadedActions)
                    {
                        action();
                    }
                }
                else
                {
                    WaitingForLoadedActions.Clear();
                }
            }
        }

        /// <summary>
        ///     将此 Slide 还原为保存信息中表示的状态。
        /// </summary>
        public void Load(SlideSaveInfo saveInfo)
        {
            // Unlike SetSaveInfo, Load marks the slide as not loaded while it runs and removes
            // existing elements without raising ElementsRemoved or SlideChanged. It also does not
            // check saveInfo for null, so a null argument throws at its first use.
            IsDataLoaded = false;
            RaiseEvent(new SlideRoutedEventArgs(SlideLoadingEvent, this));
            Id = saveInfo.Id ?? Guid.NewGuid().ToString();
            Width = saveInfo.Width;
            Height = saveInfo.Height;
            Background = (System.Windows.Media.Brush) (saveInfo.Background ?? (Sytazo.Storage.Standard.Brush) new SolidColorBrush(Colors.White));
            // ToArray snapshots the live Elements view, because RemoveInternal changes the
            // collection that view wraps.
            foreach (Element element in Elements.ToArray())
            {
                RemoveInternal(element);
            }
            var fatalSaveInfoException = new List<FatalSaveInfoException>();
            if (saveInfo.Elements != null)
            {
                var elements = new List<Element>();
                saveInfo.Elements.ForEach((e, i) =>
                {
                    Element element;
                    try
                    {
                        element = e.ToElement();
                    }
                    catch (FatalSaveInfoException exception)
                    {
                        fatalSaveInfoException.Add(exception);
                        return;
                    }
                    if (element == null)
                    {
                        return;
                    }
                    element.Level = i + BaseLevelValue + 1;
                    if (!Canvas.ElementCollection.ContainsById(element))
                    {
                        elements.Add(element);
                    }
                });
                AddInternal(elements);
            }
            
            SaveInfoProvider.CreateExtensions(saveInfo, Extensions);
            // Queued WaitingForLoaded actions run here, before SlideLoaded is raised; fatal
            // conversion errors are rethrown only after both.
            IsDataLoaded = true;
            RaiseEvent(new SlideRoutedEventArgs(SlideLoadedEvent, this));
            if (fatalSaveInfoException.Any())
            {
                throw new AggregateException(fatalSaveInfoException);
            }
        }

        /// <summary>
        /// Runs the action immediately when data is loaded; otherwise the action is queued and runs
        /// when IsDataLoaded next becomes true.
        /// </summary>
        internal void WaitingForLoaded(Action action)
        {
            if (IsDataLoaded)
            {
                action();
                return;
            }
            WaitingForLoadedActions.Add(action);
        }

        /// <summary>
        /// Exposes the protected StylusPlugIns collection to internal callers.
        /// </summary>
        internal StylusPlugInCollection GetStylusPlugins()
        {
            return StylusPlugIns;
        }
    }
}
