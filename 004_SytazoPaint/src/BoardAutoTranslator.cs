/*
 * Keeps the board's content in view by listening to board and slide events and animating
 * ContentOffset toward targets computed by BoardBoundsCalculator. Start wires the handlers. Slide
 * changes, finished transforms, bounds changes outside a transform, and removal of elements that
 * reached past the slide all recenter through RecycleArea, while added elements are brought into
 * view through TranslateToBounds. Slide changes and additions are deferred through the dispatcher,
 * and every result passes through Translate, which drops the zero vector the calculator returns
 * when no move is needed.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace Sytazo.Paint
{
    /// <summary>
    ///     自动调整白板偏移量，使内容在白板内。
    /// </summary>
    public class BoardAutoTranslator
    {
        private readonly Board _board;
        private readonly BoardBoundsCalculator _bounder;
        private readonly BoardZoomAnimator _animator;

        #region Constructors

        public BoardAutoTranslator(Board board)
        {
            _board = board;
            _bounder = new BoardBoundsCalculator(board);
            _animator = BoardZoomAnimator.GetZoomAnimator(board);
        }

        #endregion

        #region Methods

        public void Start()
        {
            // Captured by the lambdas below so that BoundsChanged is ignored while a transform
            // gesture runs; the single recenter happens when TransformCompleted fires.
            var isTransforming = false;
            _board.CurrentSlideChanged += OnCurrentSlideChanged;
            _board.AddHandler(
                Transformer.TransformStartedEvent,
                new TransformRoutedEventHandler((sender, args) => isTransforming = true));
            _board.AddHandler(
                Transformer.TransformCompletedEvent,
                new TransformRoutedEventHandler(
                    (sender, args) =>
                    {
                        isTransforming = false;
                        OnTransformed();
                    }));
            _board.AddHandler(
                Element.BoundsChangedEvent,
                new ValueChangedRoutedEventHandler<Rect>(
                    (sender, args) =>
                    {
                        if (!isTransforming)
                            OnTransformed();
                    }));

            _board.AddHandler(Slide.ElementsAddedEvent,
                new RoutedCollectionChangedEventHandler<Element>(OnElementsAdded));

            _board.AddHandler(Slide.ElementsRemovedEvent,
                new RoutedCollectionChangedEventHandler<Element>(OnElementsRemoved));
        }

        #region Private Methods

        private void OnCurrentSlideChanged(object sender, RoutedPropertyChangedEventArgs<Slide> e)
        {
            // Queued at Input priority instead of running inside the event, so the calculation
            // runs after the change handler has returned.
            _board.Dispatcher.BeginInvoke(
                DispatcherPriority.Input,
                (Action) (() => Translate(_bounder.RecycleArea())));
        }

        private void OnElementsAdded(object sender, RoutedCollectionChangedEventArgs<Element> e)
        {
            _board.Dispatcher.BeginInvoke(
                DispatcherPriority.Input,
                (Action) (() => Translate(_bounder.TranslateToBounds(e.Items.TransformedBounds()))));
        }

        private void OnElementsRemoved(object sender, RoutedCollectionChangedEventArgs<Element> e)
        {
            // Removed items lying entirely inside the slide rectangle at the origin cannot have
            // widened the content bounds, which always include that rectangle, so only items
            // reaching outside it trigger a recenter.
            var selfBounds = new Rect(_board.SlideSize);
            var elementBounds = e.Items.TransformedBounds();
            if (!selfBounds.Contains(elementBounds))
                Translate(_bounder.RecycleArea());
        }

        private void OnTransformed()
        {
            Translate(_bounder.RecycleArea());
        }

        private void Translate(Vector offset)
        {
            // The calculator returns an absolute target offset, or the zero vector as its no-move
            // result.
            if (offset != default(Vector))
                _animator.MoveToAnimatedly(offset);
        }

        #endregion

        #endregion
    }
}
