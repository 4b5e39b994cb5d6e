/*
 * Fade preset that lowers opacity from 1 to 0, with all of its time spent decelerating; both
 * constructors apply it.
 */
using System.Windows;

namespace Sytazo.Paint.Effects.Animations.Extensions
{
    public class FadeOutAnimation : FadeAnimation
    {
        internal FadeOutAnimation() {
            Initialize();
        }
        public FadeOutAnimation(UIElement owner) : base(owner)
        {
            Initialize();
        }
        private void Initialize()
        {
            StartOpacity = 1;
            EndOpacity = 0;
            // Acceleration 0 and deceleration 1 make the fade slow down over its whole run.
            AccelerationRatio = 0;
            DecelerationRatio = 1;
        }
    }
}
