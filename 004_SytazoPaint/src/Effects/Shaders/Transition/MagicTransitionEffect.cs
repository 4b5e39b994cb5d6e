using System;
using System.Linq;
using System.Windows.Media.Effects;
using Microsoft.Expression.Media.Effects;

namespace Sytazo.Paint.Effects.Shaders.Transition
{
    /// <summary>
    /// Magic transition style.
    /// </summary>
    public class MagicTransitionEffect : Microsoft.Expression.Media.Effects.FadeTransitionEffect, ISlideTransformer
    {
        #region Member variables

        private SlideContentMapper _mapper;

        private Slide _mappedOldSlide;

        private Slide _mappedNewSlide;

        #endregion // Member variables

        #region  Properties

        public Slide OldSlide { get; set; }

        public Slide NewSlide { get; set; }

        #endregion // Properties

        #region ISlideTransformer Members

        /// <summary>
        /// Occurs when an AnimationClock passes the value of its Completed property or
        /// is removed from an animated property by other means.
        /// </summary>
        public event EventHandler Completed;

        /// <summary>
        /// Starts the transforming.
        /// </summary>
        /// <param name="delay">The delay.</param>
        /// <param name="duration">The duration.</param>
        /// <returns><code>true</code> to use Magic Transition Effect, <code>false</code> otherwise.</returns>
        public bool StartTransform(int delay, int duration)
        {
            if (OldSlide == null || NewSlide == null)
            {
                return false;
            }

            if (_mapper == null || !ReferenceEquals(_mappedOldSlide, OldSlide) || !ReferenceEquals(_mappedNewSlide, NewSlide))
            {
                _mappedOldSlide = OldSlide;
                _mappedNewSlide = NewSlide;
                _mapper = new SlideContentMapper(OldSlide, NewSlide);
                _mapper.Completed += (s, e) => OnCompleted();
            }
            
            return _mapper.StartTransform(delay, duration);
        }

        /// <summary>
        /// Stops the transforming.
        /// </summary>
        public void StopTransform()
        {
            _mapper?.StopTransform();
        }

        #endregion

        private void OnCompleted()
        {
            Completed?.Invoke(this, EventArgs.Empty);
        }
    }
}
