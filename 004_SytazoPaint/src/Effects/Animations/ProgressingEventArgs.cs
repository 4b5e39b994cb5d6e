using System;
using System.Collections.Generic;

namespace Sytazo.Paint.Effects.Animations
{
    /// <summary>
    /// Provides data for Player Progressing event.
    /// </summary>
    public class ProgressingEventArgs : EventArgs
    {
        #region Properties
        /// <summary>
        /// Gets the playing animations.
        /// </summary>
        /// <value>
        /// The playing animations.
        /// </value>
        public IEnumerable<IAnimation> PlayingAnimations { get; private set; }

        #endregion
        #region Construction
        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressingEventArgs"/> class.
        /// </summary>
        /// <param name="animations">The animations.</param>
        public ProgressingEventArgs(IEnumerable<IAnimation> animations)
        {
            PlayingAnimations = animations;
        }
        #endregion
    }
}
