/*
 * Slide preset with the In effect, accelerating over its whole run (AccelerationRatio 1,
 * DecelerationRatio 0); both constructors apply it, with or without an owner.
 */
using System.Windows;
using Sytazo.Windows;

namespace Sytazo.Paint.Effects.Animations.Extensions
{
    public class SlideInEffectAnimation : SlideEffectAnimation
    {
        internal SlideInEffectAnimation()
        {
            Initialize();
        }
        public SlideInEffectAnimation(UIElement onwer) : base(onwer)
        {
            Initialize();
        }
        private void Initialize()
        {
            Effect = AnimationEffect.In;
            AccelerationRatio = 1;
            DecelerationRatio = 0;
        }
    }
}
