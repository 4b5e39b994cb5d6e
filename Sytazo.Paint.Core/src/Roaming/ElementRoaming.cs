/*
 * Connects one static ElementMouseDragger to the attached slide and turns its drags into element
 * moves wrapped in StartOperation and EndOperation or CancelOperation calls. A drag start clears
 * the slide selection, drops elements whose IsEnabled attached property is false, stamps each
 * remaining element with the press time and starts an operation. Each delta translates them, and
 * completion either selects them as a click or ends the operation. IsEnabled writes through the
 * current dragger, so AttachedSlide has to be set first.
 */
using System;
using System.Linq;
using System.Windows;
using Sytazo.Paint.Histories;
using Sytazo.Windows;
using Sytazo.Windows.Controls;

namespace Sytazo.Paint.Roaming
{
    public static class ElementRoaming
    {
        private static Slide _attachedSlide;
        internal static Slide AttachedSlide
        {
            get { return _attachedSlide; }
            set
            {
                if (_attachedSlide == value)
                {
                    return;
                }

                // The old dragger is disabled and unhooked so it stops listening to the previous
                // slide, and its enabled state carries over; with no previous dragger, the new one
                // keeps its default until IsEnabled is set.
                bool? previousEnabled = null;
                if (_dragger != null)
                {
                    previousEnabled = _dragger.IsEnabled;
                    _dragger.IsEnabled = false;
                    _dragger.DragStarted -= Elements_DragStarted;
                    _dragger.DragDelta -= Elements_DragDelta;
                    _dragger.DragCompleted -= Elements_DragCompleted;
                }

                _dragger = new ElementMouseDragger(value);
                if (previousEnabled.HasValue)
                {
                    _dragger.IsEnabled = previousEnabled.Value;
                }
                _dragger.DragStarted += Elements_DragStarted;
                _dragger.DragDelta += Elements_DragDelta;
                _dragger.DragCompleted += Elements_DragCompleted;

                _attachedSlide = value;
            }
        }

        private static ElementMouseDragger _dragger;
        private static bool _isEnabled;
        internal static bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _dragger.IsEnabled = value;
                _isEnabled = value;
            }
        }


        /// <summary>
        /// Per-element UTC tick stamp, written at drag start and cleared at completion, used to
        /// tell a quick click from a drag.
        /// </summary>
        private static readonly DependencyProperty MouseDownTimeTicksProperty =
            DependencyProperty.RegisterAttached(
            "MouseDownTimeTicks", typeof(long), typeof(ElementRoaming), new PropertyMetadata(default(long)));

        /// <summary>
        /// Defaults to true, so an element can be dragged unless it is set to false.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached(
            "IsEnabled", typeof(bool), typeof(ElementRoaming), new PropertyMetadata(true));
        public static void SetIsEnabled(IElement element, bool value)
        {
            ((DependencyObject)element).SetValue(ElementRoaming.IsEnabledProperty, value);
        }
        public static bool GetIsEnabled(IElement element)
        {
            return (bool)((DependencyObject)element).GetValue(ElementRoaming.IsEnabledProperty);
        }

        #region Event Handlers

        private static void Elements_DragStarted(object sender, ElementDragEventArgs e)
        {
            // The selection is cleared on every drag start, even when no enabled element remains.
            AttachedSlide.Unselect();
            // Replacing e.Elements feeds the filtered list back into the dragger, so later deltas
            // and the completion see only enabled elements.
            e.Elements = e.Elements
                .Where(ElementRoaming.GetIsEnabled)
                .ToArray();

            if (!e.Elements.Any())
            {
                return;
            }

            e.Elements.ForEach(x => ((DependencyObject)x).SetValue(MouseDownTimeTicksProperty, DateTime.UtcNow.Ticks));
            e.Elements.StartOperation();
        }

        private static void Elements_DragDelta(object sender, ElementDragEventArgs e)
        {
            if (!e.Elements.Any())
            {
                return;
            }

            e.Elements.Transform(new TransformDelta()
            {
                Translation = (Vector)e.Offset,
            });
        }

        private static void Elements_DragCompleted(object sender, ElementDragEventArgs e)
        {
            if (!e.Elements.Any())
            {
                return;
            }

            // Only the first element's stamp is read. The integer division floors, so 1,999,999
            // ticks is 199 ms and counts as quick.
            var mouseDownTimeTicks = (long)(((DependencyObject)e.Elements.First()).GetValue(MouseDownTimeTicksProperty));
            if ((DateTime.UtcNow.Ticks - mouseDownTimeTicks) / TimeSpan.TicksPerMillisecond < 200)
            {
                var selectingOffsetThreshold = 10d;
                // A quick release within 10 units of the start counts as a click: a total offset
                // of (3,4) has length 5, so the elements are selected and the operation is
                // cancelled, while (6,8) has length 10, which is not below 10, so the move is
                // kept.
                if (e.AccumulatedOffset.Length < selectingOffsetThreshold)
                {
                    AttachedSlide.Select(e.Elements);
                    e.Elements.CancelOperation();
                }
                else
                {
                    e.Elements.EndOperation();
                }
            }
            else
            {
                e.Elements.EndOperation();
            }

            e.Elements.ForEach(x => ((DependencyObject)x).ClearValue(MouseDownTimeTicksProperty));
        }
        #endregion
    }
}
