/*
 * Keeps the board scrolled so that what the user is working on stays in view. Start subscribes
 * stored handlers on the board for slide switches, transform gestures, element bounds changes,
 * element additions and removals, and caret bounds changes, and Stop removes those same instances.
 * Bounds and caret changes are passed to an AttractiveSpotDispatcherRequiring. Slide switches,
 * finished transforms and removals reaching past the slide start a recycle pass that re-fits all
 * content, while additions first bring the new items into view. The _translating flag links a
 * running recycle pass with an addition that interrupts it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Controls;
using Sytazo.Windows.TextEditorPlus;
using PropertyChangedEventHandler = System.ComponentModel.PropertyChangedEventHandler;

namespace Sytazo.Paint.Features.Controls.Navigation.AttractiveSpotTranslator
{
    public class BoardAutoTranslator
    {
        /// <summary>
        /// Attached, inherited flag, false by default. When it is true on the source or original
        /// source of a caret bounds change, that change never reaches the spot translator. Because
        /// it inherits, setting it on a container also covers the container's descendants.
        /// </summary>
        public static readonly DependencyProperty CanIgnoreSpotChangedProperty = DependencyProperty.RegisterAttached(
            "CanIgnoreSpotChanged", typeof(bool), typeof(BoardAutoTranslator), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));


        public BoardAutoTranslator([NotNull] Board board)
        {
            this._board = board ?? throw new ArgumentNullException(nameof(board));
            this._boundsCalculator = new BoardBoundsCalculator(board);
            this._translator = new BoardTranslator(board);
            // Shared by the transform lambdas and the bounds handler: bounds changes are ignored
            // while a transform runs, and finishing one starts a recycle pass instead.
            bool isTransforming = false;
            this._transformStartedHandler = (sender, args) =>
            {
                isTransforming = true;
            };
            this._transformCompletedHandler = (sender, args) =>
            {
                isTransforming = false;
                this.OnTransformed();
            };
            this._elementsAddedHandler = this.OnElementsAdded;
            this._elementsRemovedHandler = this.OnElementsRemoved;
            var attractiveSpotTranslator = new AttractiveSpotDispatcherRequiring(this._translator, this._boundsCalculator);

            this._boundChangedHandler = (sender, args) =>
            {
                Element element = args.Source as Element;
                Element topGroupElement = element?.TopGroupElement();
                // Acts only when the raising element equals its own TopGroupElement.
                if (!isTransforming && topGroupElement != null && Equals(topGroupElement, args.Source))
                {
                    Slide slide = Slide.GetSlide(topGroupElement);
                    if (!Equals(this._board.CurrentSlide, slide)) return;
                    if (slide.GetClipToBoundsHierarchy())
                    {
                        Rect newBounds = args.NewValue;
                        // With clipping on, only the part inside the slide counts. On a 1000 x 600
                        // slide, bounds (900, 500, 200, 200) become (900, 500, 100, 100), and an
                        // element wholly outside gives an empty rect and is skipped.
                        newBounds.Intersect(new Rect(0, 0, slide.Width, slide.Height));
                        if (!newBounds.IsEmpty)
                        {
                            // Forwards new args that keep the routed event and OldValue but carry
                            // the clipped rect.
                            attractiveSpotTranslator.OnBoundsChangedHandler(topGroupElement, new ValueChangedRoutedEventArgs<Rect>(args.RoutedEvent, args.OldValue, newBounds));
                        }
                    }
                    else
                    {
                        attractiveSpotTranslator.OnBoundsChangedHandler(topGroupElement, args);
                    }
                }
            };
            this._sizeChangedHandler = (sender, args) =>
            {
                // Source is cast to UIElement, and caret changes from any slide other than the
                // current one are dropped.
                Slide slide = Slide.GetSlide((UIElement)args.Source);
                if (!Equals(this._board.CurrentSlide, slide)) return;
                if (GetCanIgnoreSpotChanged((DependencyObject)args.Source)
                    || GetCanIgnoreSpotChanged((DependencyObject)args.OriginalSource))
                {
                    return;
                }
                attractiveSpotTranslator.OnAttractiveSpotChangedHandler(sender, args);
            };
        }

        ValueChangedRoutedEventHandler <Rect>_sizeChangedHandler;
        /// <summary>
        /// Subscribers are combined into the delegate that Start passes to the board. Delegates are
        /// immutable, so only subscribers added before Start are registered, and they must stay
        /// until after Stop so that Stop removes the same instance.
        /// </summary>
        public event ValueChangedRoutedEventHandler<Rect> AttractiveSpotChangedHandler
        {
            add => this._sizeChangedHandler += value;
            remove => this._sizeChangedHandler -= value;
        }

        ValueChangedRoutedEventHandler<System.Windows.Rect> _boundChangedHandler;
        public event ValueChangedRoutedEventHandler<System.Windows.Rect> BoundsChangedHandler
        {
            add => this._boundChangedHandler += value;
            remove => this._boundChangedHandler -= value;
        }
        public static void SetCanIgnoreSpotChanged(DependencyObject element, bool value) => element.SetValue(CanIgnoreSpotChangedProperty, value);

        public static bool GetCanIgnoreSpotChanged(DependencyObject element) => (bool)element.GetValue(CanIgnoreSpotChangedProperty);

        /// <summary>
        /// Start and Stop work in pairs on the delegate instances built in the constructor, because
        /// RemoveHandler only matches the delegate that was added.
        /// </summary>
        public void Start()
        {
            this._board.CurrentSlideChanged += this.OnCurrentSlideChanged;
            this._board.AddHandler(Transformer.TransformStartedEvent, this._transformStartedHandler);
            this._board.AddHandler(Transformer.TransformCompletedEvent, this._transformCompletedHandler);
            this._board.AddHandler(Element.BoundsChanged2Event, this._boundChangedHandler);
            this._board.AddHandler(Slide.ElementsAddedEvent, this._elementsAddedHandler);
            this._board.AddHandler(Slide.ElementsRemovedEvent, this._elementsRemovedHandler);
            this._board.AddHandler(TextEditor.CaretBoundsChangedEvent, this._sizeChangedHandler);
        }

        public void Stop()
        {
            this._board.CurrentSlideChanged -= this.OnCurrentSlideChanged;
            this._board.RemoveHandler(Transformer.TransformStartedEvent, this._transformStartedHandler);
            this._board.RemoveHandler(Transformer.TransformCompletedEvent, this._transformCompletedHandler);
            this._board.RemoveHandler(Element.BoundsChanged2Event, this._boundChangedHandler);
            this._board.RemoveHandler(Slide.ElementsAddedEvent, this._elementsAddedHandler);
            this._board.RemoveHandler(Slide.ElementsRemovedEvent, this._elementsRemovedHandler);
            this._board.RemoveHandler(TextEditor.CaretBoundsChangedEvent, this._sizeChangedHandler);
        }

        private void OnCurrentSlideChanged(object sender, RoutedPropertyChangedEventArgs<Slide> e)
        {
            // Queued at Background priority, so it runs after layout and render work already
            // waiting on the new slide's dispatcher.
            e.NewValue.Dispatcher.InvokeAsync(this.TranslateRecycleArea, DispatcherPriority.Background);
        }

        private async void OnElementsAdded(object sender, RoutedCollectionChangedEventArgs<Element> e)
        {
            // An addition interrupts a running recycle pass. The flag is cleared here, and the
            // pass is re-run once the new items are in view.
            var wasTranslating = this._translating;
            this._translating = false;
            // Target offset that brings the union of the added items' outline bounds into view. It
            // is the default vector when they are already visible; the translator then skips the
            // move but still completes the task.
            var offset = this._boundsCalculator.TranslateToBounds(e.Items.GetOutlineExternalBounds(true));
            await this._translator.Translate(offset);

            if (wasTranslating)
            {
                this.TranslateRecycleArea();
            }
        }

        private void OnElementsRemoved(object sender, RoutedCollectionChangedEventArgs<Element> e)
        {
            // Assumes CurrentSlide is not null.
            var slideBounds = new Rect(0, 0, this._board.CurrentSlide.Width, this._board.CurrentSlide.Height);
            var bounds = e.Items.GetOutlineExternalBounds(true);
            // 如果移除后超出画布，将会超出画板的元素跳转到画板内部
            if (!slideBounds.Contains(bounds))
            {
                TranslateRecycleArea();
            }
        }

        private async void TranslateRecycleArea()
        {
            // Stays true for the whole animated move so that OnElementsAdded can see the pass was
            // interrupted. ConfigureAwait(true) resumes on the captured context for the reset.
            this._translating = true;
            Vector offset = this._boundsCalculator.RecycleArea();
            await this._translator.Translate(offset).ConfigureAwait(true);
            this._translating = false;
        }

        private void OnTransformed()
        {
            this.TranslateRecycleArea();
        }

        #region 字段

        private readonly TransformRoutedEventHandler _transformStartedHandler;

        private readonly TransformRoutedEventHandler _transformCompletedHandler;

        private readonly RoutedCollectionChangedEventHandler<Element> _elementsAddedHandler;

        private readonly RoutedCollectionChangedEventHandler<Element> _elementsRemovedHandler;

        private readonly Board _board;

        private readonly IBoardTranslator _translator;

        private readonly BoardBoundsCalculator _boundsCalculator;

        /// <summary>
        /// True only while TranslateRecycleArea awaits its move; OnElementsAdded reads and clears
        /// it.
        /// </summary>
        private bool _translating;

        #endregion
    }
}
