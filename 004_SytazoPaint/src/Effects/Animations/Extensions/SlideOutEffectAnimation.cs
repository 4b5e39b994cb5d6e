/*
 * Slide preset with the Out effect, decelerating over its whole run (AccelerationRatio 0,
 * DecelerationRatio 1); both constructors apply it, with or without an owner.
 */
using System.Windows;
using Sytazo.Windows;

namespace Sytazo.Paint.Effects.Animations.Extensions
{
    public class SlideOutEffectAnimation : SlideEffectAnimation
    {
        internal SlideOutEffectAnimation()
        {
            Initialize();
        }
        public SlideOutEffectAnimation(UIElement onwer) : base(onwer)
        {
            Initialize();
        }
        private void Initialize()
        {
            Effect = AnimationEffect.Out;
            AccelerationRatio = 0;
            DecelerationRatio = 1;
        }
    }
}
