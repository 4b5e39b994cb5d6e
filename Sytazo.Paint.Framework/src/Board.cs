using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Media;
using Sytazo.Documents;
using Sytazo.Paint.Framework.Automation.Peers;
using Sytazo.Paint.Framework.Input;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Windows;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// The whiteboard: the logical parent of its slides, showing the current one zoomed by a
    /// <see cref="SlideViewbox"/> above an input layer that feeds the current <see cref="Mode"/>.
    /// </summary>
    [TemplatePart(Type = typeof(BoardEventSource), Name = "PART_DecoratorSource")]
    [TemplatePart(Type = typeof(SlideViewbox), Name = "PART_Viewbox")]
    public class Board : Control
    {
        /// <summary>
        /// Size of a slide when nothing else is set.
        /// </summary>
        public static readonly Size DefaultSlideSize = new Size(1280, 720);

        static Board()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Board), new FrameworkPropertyMetadata(typeof(Board)));
        }

        /// <summary>
        /// A new board holds one slide, which is its current slide.
        /// </summary>
        public Board()
        {
            Slides = new SlideCollection(this, OnSlideAdded, OnSlideRemoved);
            Controller = new ModeController(() => CurrentSlide);
            this.SetSettings(new BoardSettingsProvider { Board = this });
            UndoRedoProvider = new BoardUndoRedoProvider(this);

            var slide = new Slide();
            Slides.Insert(slide);
            SetValue(CurrentSlidePropertyKey, slide);
            Controller.Container = slide;

            BoardFocusManager.Manage(this);
            PaintInitializationManager.Instance.Initialzie();
            PaintInitializationManager.Instance.Initialzie(this);
        }

        #region Slides

        public SlideCollection Slides { get; }

        private static readonly DependencyPropertyKey CurrentSlidePropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(CurrentSlide), typeof(Slide), typeof(Board), new PropertyMetadata(null));

        public static readonly DependencyProperty CurrentSlideProperty = CurrentSlidePropertyKey.DependencyProperty;

        /// <summary>
        /// The slide on screen; it is always one of <see cref="Slides"/>.
        /// </summary>
        public Slide CurrentSlide => (Slide)GetValue(CurrentSlideProperty);

        public static readonly DependencyProperty SlideSizeProperty = DependencyProperty.Register(
            nameof(SlideSize), typeof(Size), typeof(Board), new PropertyMetadata(DefaultSlideSize));

        /// <summary>
        /// Size given to each slide that enters the board without a size of its own.
        /// </summary>
        public Size SlideSize
        {
            get => (Size)GetValue(SlideSizeProperty);
            set => SetValue(SlideSizeProperty, value);
        }

        public Slide GetSlide(int index) => Slides[index];

        /// <summary>
        /// The slide with the id, or null when the board has none.
        /// </summary>
        public Slide GetSlideById(string id) => Slides.FirstOrDefault(slide => slide.Id == id);

        public void Insert(Slide slide) => Insert(new[] { slide });

        /// <summary>
        /// Appends the slides after the last one.
        /// </summary>
        public void Insert(IList<Slide> slides)
        {
            Slides.Insert(slides);
            RaiseEvent(new SlidesRoutedEventArgs(SlidesInsertedEvent, slides));
        }

        public void InsertAt(Slide slide, int index) => InsertAt(new[] { slide }, new[] { index });

        /// <summary>
        /// slides[i] ends at indexes[i].
        /// </summary>
        /// <exception cref="NotSupportedException">The two lists differ in length.</exception>
        public void InsertAt(IList<Slide> slides, IList<int> indexes)
        {
            if (slides.Count != indexes.Count)
            {
                throw new NotSupportedException("插入的幻灯片数与位置数不一致。");
            }
            Slides.InsertAt(slides, indexes);
            RaiseEvent(new SlidesRoutedEventArgs(SlidesInsertedEvent, slides));
        }

        public void Delete(Slide slide) => Delete(new[] { slide });

        /// <summary>
        /// Removes the slides. When the current slide goes, the next remaining slide (or else the
        /// previous one) becomes current; when none remains, a new empty slide is added first.
        /// </summary>
        public void Delete(IList<Slide> slides)
        {
            RaiseEvent(new SlidesRoutedEventArgs(SlidesDeletingEvent, slides));
            var newCreatedSlide = LeaveSlides(slides);
            Slides.Delete(slides);
            RaiseEvent(new SlidesDeletedRoutedEventArgs(SlidesDeletedEvent, slides, newCreatedSlide));
        }

        /// <summary>
        /// Removes the slides at the indexes, which must be in ascending order.
        /// </summary>
        /// <exception cref="NotSupportedException">The indexes are not ascending.</exception>
        public void DeleteAt(IList<int> indexes)
        {
            for (var i = 1; i < indexes.Count; i++)
            {
                if (indexes[i] <= indexes[i - 1])
                {
                    throw new NotSupportedException("要删除的幻灯片下标必须按升序排列。");
                }
            }
            var slides = indexes.Select(index => Slides[index]).ToList();
            RaiseEvent(new SlidesRoutedEventArgs(SlidesDeletingEvent, slides));
            // A slide created here is appended, so the indexes still name the same slides.
            var newCreatedSlide = LeaveSlides(slides);
            Slides.DeleteAt(indexes);
            RaiseEvent(new SlidesDeletedRoutedEventArgs(SlidesDeletedEvent, slides, newCreatedSlide));
        }

        /// <summary>
        /// Reorders the slides: the slide at old index sortList[i] ends at position i.
        /// </summary>
        public void SortSlides(IList<int> sortList) => Slides.Sort(sortList);

        /// <summary>
        /// Replaces every slide with the given ones (or one new empty slide), goes to the first of
        /// them and forgets the undo history, which spoke of the removed slides.
        /// </summary>
        public void Clear(params Slide[] slides)
        {
            RaiseEvent(new RoutedEventArgs(BoardClearingEvent, this));
            var newSlides = slides.Length == 0 ? new[] { new Slide() } : slides;
            ChangeCurrentSlide(newSlides[0], () => Slides.Reset(newSlides));
            UndoRedoProvider?.ClearAll();
            RaiseEvent(new RoutedEventArgs(BoardClearedEvent, this));
        }

        public void GoTo(int index) => GoTo(Slides[index]);

        public void GoTo(Slide slide)
        {
            ChangeCurrentSlide(slide, null);
        }

        /// <summary>
        /// Does nothing on the last slide.
        /// </summary>
        public void GoToNextSlide()
        {
            var index = Slides.CurrentIndex;
            if (index < Slides.Count - 1)
            {
                GoTo(index + 1);
            }
        }

        /// <summary>
        /// Does nothing on the first slide.
        /// </summary>
        public void GoToPreviousSlide()
        {
            var index = Slides.CurrentIndex;
            if (index > 0)
            {
                GoTo(index - 1);
            }
        }

        /// <summary>
        /// Moves off the current slide when it is among the leaving ones; returns the slide created
        /// when none would remain.
        /// </summary>
        private Slide LeaveSlides(ICollection<Slide> leaving)
        {
            var current = CurrentSlide;
            if (!leaving.Contains(current))
            {
                return null;
            }
            var index = Slides.IndexOf(current);
            var next = Slides.Skip(index + 1).FirstOrDefault(slide => !leaving.Contains(slide))
                       ?? Slides.Take(index).LastOrDefault(slide => !leaving.Contains(slide));
            Slide created = null;
            if (next == null)
            {
                next = created = new Slide();
                Slides.Insert(created);
            }
            ChangeCurrentSlide(next, null);
            return created;
        }

        /// <summary>
        /// The mode and the filters leave the old slide before the new one becomes current and
        /// take it up after; <paramref name="whileSwitchedOff"/> runs in between.
        /// </summary>
        private void ChangeCurrentSlide(Slide slide, Action whileSwitchedOff)
        {
            var oldSlide = CurrentSlide;
            if (ReferenceEquals(oldSlide, slide) && whileSwitchedOff == null)
            {
                return;
            }
            RaiseEvent(new RoutedPropertyChangedEventArgs<Slide>(oldSlide, slide, CurrentSlideChangingEvent));
            Controller.SwitchOff();
            Controller.SwitchOffFilters();
            whileSwitchedOff?.Invoke();
            SetValue(CurrentSlidePropertyKey, slide);
            Controller.Container = slide;
            Slides.OnPropertyChanged(nameof(SlideCollection.CurrentIndex));
            Controller.SwitchOnFilters(slide);
            Controller.SwitchOn();
            RaiseEvent(new RoutedPropertyChangedEventArgs<Slide>(oldSlide, slide, CurrentSlideChangedEvent));
        }

        private void OnSlideAdded(Slide slide)
        {
            AddLogicalChild(slide);
            ElementInitializeProvider.OnInsertSlide(this, slide);
        }

        private void OnSlideRemoved(Slide slide)
        {
            RemoveLogicalChild(slide);
        }

        protected override IEnumerator LogicalChildren => Slides.GetEnumerator();

        #endregion

        #region Zoom

        public static readonly DependencyProperty ContentScaleProperty = DependencyProperty.Register(
            nameof(ContentScale), typeof(double), typeof(Board), new PropertyMetadata(1.0));

        public static readonly DependencyProperty ContentScaleXProperty = DependencyProperty.Register(
            nameof(ContentScaleX), typeof(double), typeof(Board), new PropertyMetadata(1.0));

        public static readonly DependencyProperty ContentScaleYProperty = DependencyProperty.Register(
            nameof(ContentScaleY), typeof(double), typeof(Board), new PropertyMetadata(1.0));

        public static readonly DependencyProperty ContentOffsetProperty = DependencyProperty.Register(
            nameof(ContentOffset), typeof(Vector), typeof(Board), new PropertyMetadata(default(Vector)));

        public static readonly DependencyProperty ContentFittingProperty = DependencyProperty.Register(
            nameof(ContentFitting), typeof(FittingMode), typeof(Board), new PropertyMetadata(FittingMode.Default));

        /// <summary>
        /// Zoom of the slide on screen; the viewbox keeps it two-way with its own scale.
        /// </summary>
        public double ContentScale
        {
            get => (double)GetValue(ContentScaleProperty);
            set => SetValue(ContentScaleProperty, value);
        }

        public double ContentScaleX
        {
            get => (double)GetValue(ContentScaleXProperty);
            set => SetValue(ContentScaleXProperty, value);
        }

        public double ContentScaleY
        {
            get => (double)GetValue(ContentScaleYProperty);
            set => SetValue(ContentScaleYProperty, value);
        }

        /// <summary>
        /// Position of the slide's top left corner in board coordinates.
        /// </summary>
        public Vector ContentOffset
        {
            get => (Vector)GetValue(ContentOffsetProperty);
            set => SetValue(ContentOffsetProperty, value);
        }

        public FittingMode ContentFitting
        {
            get => (FittingMode)GetValue(ContentFittingProperty);
            set => SetValue(ContentFittingProperty, value);
        }

        /// <summary>
        /// Zoom of the board that holds the object (the board itself, a slide or anything on a
        /// slide); 1 outside any board.
        /// </summary>
        public static double GetContentScale(DependencyObject d) => FindBoard(d)?.ContentScale ?? 1.0;

        public static double GetContentScaleX(DependencyObject d) => FindBoard(d)?.ContentScaleX ?? 1.0;

        public static double GetContentScaleY(DependencyObject d) => FindBoard(d)?.ContentScaleY ?? 1.0;

        public static Vector GetContentOffset(DependencyObject d) => FindBoard(d)?.ContentOffset ?? default;

        /// <summary>
        /// The viewbox of the template, which zooms the current slide.
        /// </summary>
        public SlideViewbox Viewbox
        {
            get
            {
                ApplyTemplate();
                return _viewbox;
            }
        }

        private SlideViewbox _viewbox;

        #endregion

        #region Services

        /// <summary>
        /// Delivers the input of the render source to the current mode and the filters.
        /// </summary>
        public ModeController Controller { get; }

        public Mode Mode
        {
            get => Controller.CurrentMode;
            set => Controller.CurrentMode = value;
        }

        private IUndoRedoProvider _undoRedoProvider;

        /// <summary>
        /// Undo history of the board; a <see cref="BoardUndoRedoProvider"/> unless replaced.
        /// </summary>
        public IUndoRedoProvider UndoRedoProvider
        {
            get => _undoRedoProvider;
            set
            {
                if (_undoRedoProvider != null)
                {
                    _undoRedoProvider.UndoRedoEnableChanged -= UndoRedoProvider_UndoRedoEnableChanged;
                }
                _undoRedoProvider = value;
                if (value != null)
                {
                    value.UndoRedoEnableChanged += UndoRedoProvider_UndoRedoEnableChanged;
                }
                RaiseEvent(new RoutedEventArgs(UndoRedoEnableChangedEvent, this));
            }
        }

        private void UndoRedoProvider_UndoRedoEnableChanged(object sender, EventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(UndoRedoEnableChangedEvent, this));
        }

        public BoardSettingsProvider BoardSettings =>
            (BoardSettingsProvider)GetValue(BoardSettingExtensions.SettingsPropertyKey.DependencyProperty);

        /// <summary>
        /// Undo history of the board that holds the object, or null outside any board.
        /// </summary>
        public static IUndoRedoProvider GetUndoRedoProvider(DependencyObject d) => FindBoard(d)?.UndoRedoProvider;

        /// <summary>
        /// The input layer (PART_DecoratorSource) of the board that holds the object.
        /// </summary>
        public static UIElement GetRenderSource(DependencyObject d) => FindBoard(d)?.RenderSource;

        private BoardEventSource _renderSource;

        private BoardEventSource RenderSource
        {
            get
            {
                ApplyTemplate();
                return _renderSource;
            }
        }

        /// <summary>
        /// A board for itself, else the board whose slide holds the object, else a board above it
        /// in the visual tree.
        /// </summary>
        private static Board FindBoard(DependencyObject d)
        {
            if (d is Board board)
            {
                return board;
            }
            return Slide.GetSlide(d)?.Parent as Board ?? (d is Visual ? d.VisualAncestor<Board>() : null);
        }

        /// <summary>
        /// Stylus plug-ins that see the input on the whole board, e.g. ink renderers.
        /// </summary>
        public StylusPlugInCollection GetStylusPlugins() => StylusPlugIns;

        /// <summary>
        /// Puts an element (e.g. an ink layer) on the input layer, above the slide.
        /// </summary>
        public void AddBoardUtilitiesElement(UIElement element) => RenderSource.Children.Add(element);

        public void RemoveBoardUtilitiesElement(UIElement element) => RenderSource?.Children.Remove(element);

        public bool ContainsBoardUtilitiesElement(UIElement element) => RenderSource?.Children.Contains(element) == true;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _renderSource = (BoardEventSource)GetTemplateChild("PART_DecoratorSource");
            _viewbox = (SlideViewbox)GetTemplateChild("PART_Viewbox");
            Controller.EventSource = _renderSource;
        }

        protected override AutomationPeer OnCreateAutomationPeer() => new BoardAutomationPeer(this);

        #endregion

        #region Events

        public static readonly RoutedEvent SlidesInsertedEvent = EventManager.RegisterRoutedEvent(
            "SlidesInserted", RoutingStrategy.Bubble, typeof(EventHandler<SlidesRoutedEventArgs>), typeof(Board));

        public static readonly RoutedEvent SlidesDeletingEvent = EventManager.RegisterRoutedEvent(
            "SlidesDeleting", RoutingStrategy.Bubble, typeof(EventHandler<SlidesRoutedEventArgs>), typeof(Board));

        /// <summary>
        /// Raised with <see cref="SlidesDeletedRoutedEventArgs"/>.
        /// </summary>
        public static readonly RoutedEvent SlidesDeletedEvent = EventManager.RegisterRoutedEvent(
            "SlidesDeleted", RoutingStrategy.Bubble, typeof(EventHandler<SlidesRoutedEventArgs>), typeof(Board));

        public static readonly RoutedEvent CurrentSlideChangingEvent = EventManager.RegisterRoutedEvent(
            nameof(CurrentSlideChanging), RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Slide>), typeof(Board));

        public static readonly RoutedEvent CurrentSlideChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(CurrentSlideChanged), RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Slide>), typeof(Board));

        /// <summary>
        /// Raised by the <see cref="ModeController"/> on the render source.
        /// </summary>
        public static readonly RoutedEvent ModeChangingEvent = EventManager.RegisterRoutedEvent(
            "ModeChanging", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Mode>), typeof(Board));

        public static readonly RoutedEvent ModeChangedEvent = EventManager.RegisterRoutedEvent(
            "ModeChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Mode>), typeof(Board));

        public static readonly RoutedEvent UndoRedoEnableChangedEvent = EventManager.RegisterRoutedEvent(
            "UndoRedoEnableChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Board));

        public static readonly RoutedEvent BoardClearingEvent = EventManager.RegisterRoutedEvent(
            "BoardClearing", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Board));

        public static readonly RoutedEvent BoardClearedEvent = EventManager.RegisterRoutedEvent(
            "BoardCleared", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Board));

        /// <summary>
        /// Raised by an <see cref="Element"/> whose clip geometry changed.
        /// </summary>
        public static readonly RoutedEvent ElementClipGeometryChangedEvent = EventManager.RegisterRoutedEvent(
            "ElementClipGeometryChanged", RoutingStrategy.Bubble, typeof(EventHandler<ElementClipGeometryChangedEventArgs>), typeof(Board));

        public event RoutedPropertyChangedEventHandler<Slide> CurrentSlideChanging
        {
            add => AddHandler(CurrentSlideChangingEvent, value);
            remove => RemoveHandler(CurrentSlideChangingEvent, value);
        }

        public event RoutedPropertyChangedEventHandler<Slide> CurrentSlideChanged
        {
            add => AddHandler(CurrentSlideChangedEvent, value);
            remove => RemoveHandler(CurrentSlideChangedEvent, value);
        }

        #endregion
    }
}
