/*
 * Watches the extent of the current slide's content, meaning the slide rectangle joined with every
 * element's transformed bounds, and calls back with the old and new rectangles when it changes.
 * Slide switches, added or removed elements, element bounds changes outside a transform, and
 * finished transforms only request an update through a DispatcherRequiring at ContextIdle
 * priority; the union is computed and compared then. Watch must be called to subscribe; the first
 * comparison is against a default Rect.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Mathematics;
using Sytazo.Windows.Threading;

namespace Sytazo.Paint
{
    internal class SlideVisualBoundsWatcher
    {
        private readonly Board _board;
        private readonly Action<Rect, Rect> _onBoundsChanged;
        private readonly DispatcherRequiring _updateRequiring;

        private Rect _oldBounds;
        private Rect _newBounds;

        internal SlideVisualBoundsWatcher([NotNull] Board board, [NotNull] Action<Rect, Rect> onBoundsChanged)
        {
            if (board == null)
            {
                throw new ArgumentNullException(nameof(board));
            }
            if (onBoundsChanged == null)
            {
                throw new ArgumentNullException(nameof(onBoundsChanged));
            }

            _board = board;
            _onBoundsChanged = onBoundsChanged;
            _updateRequiring = new DispatcherRequiring(UpdateIfChanged, DispatcherPriority.ContextIdle);
        }

        internal void Watch()
        {
            // Shared by the handlers below: while a transform runs, element bounds changes are
            // ignored, and TransformCompleted clears the flag and requests one update.
            bool isTransforming = false;
            _board.CurrentSlideChanged += OnCurrentSlideChanged;
            _board.AddHandler(Transformer.TransformStartedEvent, (TransformRoutedEventHandler) ((sender, args) => isTransforming = true));
            _board.AddHandler(Transformer.TransformCompletedEvent, (TransformRoutedEventHandler) ((sender, args) =>
            {
                isTransforming = false;
                OnAnyElementBoundsChanged();
            }));
            _board.AddHandler(Element.BoundsChangedEvent, (ValueChangedRoutedEventHandler<Rect>) ((sender, args) =>
            {
                if (!isTransforming)
                {
                    OnAnyElementBoundsChanged();
                }
            }));
            _board.AddHandler(Slide.ElementsAddedEvent, (RoutedCollectionChangedEventHandler<Element>) ((sender, args) => OnAnyElementBoundsChanged()));
            _board.AddHandler(Slide.ElementsRemovedEvent, (RoutedCollectionChangedEventHandler<Element>) ((sender, args) => OnAnyElementBoundsChanged()));
        }

        private bool UpdateBounds()
        {
            // Starting from the slide rectangle at the origin keeps the whole slide area inside
            // the result even when it has no elements.
            var bounds = new Rect(_board.SlideSize);
            foreach (Element element in _board.CurrentSlide.Elements)
            {
                bounds.Union(element.TransformedBounds());
            }

            // _newBounds is replaced even when the change is within 1E-5, so the next comparison
            // starts from the latest union.
            _oldBounds = _newBounds;
            _newBounds = bounds;
            return !Nearly.Equals(_oldBounds, _newBounds, 1E-5);
        }

        private void UpdateIfChanged()
        {
            if (UpdateBounds())
            {
                _onBoundsChanged(_oldBounds, _newBounds);
            }
        }

        private void OnCurrentSlideChanged(object sender, RoutedPropertyChangedEventArgs<Slide> e)
        {
            _updateRequiring.Require();
        }

        private void OnAnyElementBoundsChanged()
        {
            _updateRequiring.Require();
        }
    }
}
