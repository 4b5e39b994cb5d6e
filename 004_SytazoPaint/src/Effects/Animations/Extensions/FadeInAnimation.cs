/*
 * Fade preset that raises opacity from 0 to 1, with all of its time spent accelerating; both
 * constructors apply it.
 */
using System.Windows;

namespace Sytazo.Paint.Effects.Animations.Extensions
{
    public class FadeInAnimation : FadeAnimation
    {
        internal FadeInAnimation() {
            Initialize();
        }
        public FadeInAnimation(UIElement owner) : base(owner)
        {
            Initialize();
        }
        private void Initialize()
        {
            StartOpacity = 0;
            EndOpacity = 1;
            // Acceleration 1 and deceleration 0 make the fade speed up over its whole run.
            AccelerationRatio = 1;
            DecelerationRatio = 0;
        }
    }
}
