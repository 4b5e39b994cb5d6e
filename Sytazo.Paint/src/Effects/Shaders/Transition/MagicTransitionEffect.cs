/*
 * Runs a morph between an old and a new slide by handing the pair to a SlideContentMapper and
 * relaying that mapper's completion as this effect's own Completed event. StartTransform builds
 * the mapper lazily and keeps it until either slide property changes. StopTransform forwards to
 * whatever mapper exists. Subscribers are kept in a single delegate field that is updated by
 * compare-and-swap.
 */
using System;
using System.Threading;
using Sytazo.Paint.Animation.Effects.Shaders.Transition;
using Sytazo.Paint.Framework;
using Microsoft.Expression.Media.Effects;

namespace Sytazo.Paint.Effects.Shaders.Transition
{
    /// <summary>
    /// Magic transition is a PowerPoint transition effect that morphs
    /// between two different scenes by transition elements in slide.
    /// </summary>
    public class MagicTransitionEffect : FadeTransitionEffect, ISlideTransformer
    {
        /// <summary>
        /// Both slides must be set before StartTransform, or it returns false and nothing plays.
        /// </summary>
        private Slide _oldSlide;
        private Slide _newSlide;

        private EventHandler _completed;
        /// <summary>
        /// Built on the first StartTransform and reused while it was made for the same two slide
        /// references.
        /// </summary>
        private SlideContentMapper _mapper;

        public Slide OldSlide
        {
            get { return _oldSlide; }
            set { _oldSlide = value; }
        }

        public Slide NewSlide
        {
            get { return _newSlide; }
            set { _newSlide = value; }
        }

        /// <summary>
        /// Lock-free subscription with the same compare-and-swap retry as the mapper's own event.
        /// </summary>
        public event EventHandler Completed
        {
            add
            {
                EventHandler original;
                EventHandler modified;
                do
                {
                    // If another thread replaces the field between this read and the
                    // CompareExchange, the exchange fails and the loop re-reads and recombines.
                    original = this._completed;
                    modified = (EventHandler)Delegate.Combine(original, value);
                }
                while (original != Interlocked.CompareExchange(ref _completed, modified, original));
            }

            remove
            {
                EventHandler original;
                EventHandler modified;
                do
                {
                    original = this._completed;
                    modified = (EventHandler)Delegate.Remove(original, value);
                }
                while (original != Interlocked.CompareExchange(ref _completed, modified, original));
            }
        }

        public bool StartTransform(int delay, int duration)
        {
            if (OldSlide == null || NewSlide == null)
                return false;

            // Slides are compared by reference, so assigning either property a different slide
            // builds a new mapper and a new subscription on the next start.
            if (null == _mapper || _mapper.SlideA != OldSlide || _mapper.SlideB != NewSlide)
            {
                _mapper = new SlideContentMapper(OldSlide, NewSlide);
                _mapper.Completed += (s, e) =>
                    {
                        OnCompleted();
                    };
            }

            // Returns whatever the mapper reports, so the caller learns whether a run actually
            // began.
            return _mapper.StartTransform(delay, duration);
        }

        public void StopTransform()
        {
            // Does nothing before the first successful StartTransform, because no mapper exists
            // yet.
            _mapper?.StopTransform();
        }

        private void OnCompleted()
        {
            // Copied to a local so a handler removed on another thread after the null check cannot
            // leave a null delegate to invoke.
            var handler = _completed;
            if (null != handler)
                handler(this, EventArgs.Empty);
        }
    }
}
