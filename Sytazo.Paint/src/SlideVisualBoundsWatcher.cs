/*
 * Tracks the area covered by a board's current slide, meaning the slide rectangle from the origin
 * joined with the outer bounds of its elements, and calls back with the old and new area when that
 * area changes. Watch subscribes to slide switches, element additions and removals, and element
 * bounds changes on the board; none of these recompute directly, but each requests an update that
 * DispatcherRequiring runs at ContextIdle priority. Bounds events during a transform are ignored
 * until the transform completes, which then requests an update. Nothing is tracked until Watch is
 * called, and each call adds another set of handlers.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Threading;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.SelectionBoxs;
using Sytazo.Windows.Threading;

namespace Sytazo.Paint
{
    internal class SlideVisualBoundsWatcher
    {
        private readonly Sytazo.Paint.Framework.Board board;
        private readonly Action<Rect, Rect> onBoundsChanged;
        private readonly DispatcherRequiring mUpdater;

        /// <summary>
        /// Set while an element transform is in progress, so its many intermediate bounds changes
        /// do not each request an update.
        /// </summary>
        private bool transforming;
        private Rect oldVisualBound;
        /// <summary>
        /// Starts as the default zero-sized Rect at the origin, so the first recompute reports a
        /// change unless the area is also zero-sized at the origin.
        /// </summary>
        private Rect mVisualBound;

        internal SlideVisualBoundsWatcher([NotNull] Sytazo.Paint.Framework.Board board, [NotNull] Action<Rect, Rect> onBoundsChanged)
        {
            if (board is null)
            {
                throw new ArgumentNullException(nameof(board));
            }

            if (onBoundsChanged is null)
            {
                throw new ArgumentNullException(nameof(onBoundsChanged));
            }

            this.board = board;
            this.onBoundsChanged = onBoundsChanged;

            // UpdateIfChanged runs later on the dispatcher, not inside the event that asked for
            // it.
            mUpdater = new DispatcherRequiring(UpdateIfChanged, DispatcherPriority.ContextIdle);
        }

        internal void Watch()
        {
            board.CurrentSlideChanged += OnCurrentSlideChanged;
            // Handlers are added on the board, so routed events raised by elements beneath it
            // reach them.
            board.AddHandler(Transformer.TransformStartedEvent, new TransformRoutedEventHandler((sender, args) => transforming = true));
            board.AddHandler(Transformer.TransformCompletedEvent, new TransformRoutedEventHandler((sender, args) =>
            {
                transforming = false;
                // One update is requested once the transform ends, to pick up the final bounds.
                OnAnyElementBoundsChanged();
            }));
            board.AddHandler(Element.BoundsChangedEvent, new Sytazo.Windows.Controls.ValueChangedRoutedEventHandler<Rect>((sender, args) =>
            {
                if (transforming) return;
                OnAnyElementBoundsChanged();
            }));
            board.AddHandler(Element.BoundsChanged2Event, new Sytazo.Windows.Controls.ValueChangedRoutedEventHandler<Rect>((sender, args) =>
            {
                if (transforming) return;
                OnAnyElementBoundsChanged();
            }));
            board.AddHandler(Slide.ElementsAddedEvent, new RoutedCollectionChangedEventHandler<Element>((sender, args) => OnAnyElementBoundsChanged()));
            board.AddHandler(Slide.ElementsRemovedEvent, new RoutedCollectionChangedEventHandler<Element>((sender, args) => OnAnyElementBoundsChanged()));
        }

        private bool UpdateBounds()
        {
            // The slide rectangle always starts at 0,0, so the area never shrinks below the slide
            // itself; for example, a 1000×600 slide with an element spanning -50,-20 to 300,200
            // gives -50,-20 to 1000,600, a size of 1050×620.
            var slideVisualBound = new Rect(0, 0, board.CurrentSlide.Width, board.CurrentSlide.Height);
            var elementsVisualBound = OutlineExtensions.GetOutlineExternalBounds(board.CurrentSlide.Elements, false);

            _ = OutlineExtensions.GetOutlineExternalBounds(board.CurrentSlide.Elements, false);

            slideVisualBound.Union(elementsVisualBound);

            oldVisualBound = mVisualBound;
            mVisualBound = slideVisualBound;

            // Differences below 1e-05 count as equal, so tiny rounding changes do not trigger the
            // callback; oldVisualBound is overwritten even when nothing changed.
            return !Windows.Mathematics.Nearly.Equals(oldVisualBound, mVisualBound, 1e-05);
        }

        private void UpdateIfChanged()
        {
            if (!UpdateBounds()) return;
            // The callback receives the previous area first and the new area second.
            onBoundsChanged.Invoke(oldVisualBound, mVisualBound);
        }

        private void OnCurrentSlideChanged(object sender, RoutedPropertyChangedEventArgs<Slide> e) => mUpdater.Require();
        private void OnAnyElementBoundsChanged() => mUpdater.Require();
    }
}
