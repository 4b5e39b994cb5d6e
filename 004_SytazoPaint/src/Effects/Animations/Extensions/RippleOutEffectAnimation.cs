/*
 * Ripple animation that keeps the start and end progress that RippleEffectAnimation sets.
 */
using System.Windows;

namespace Sytazo.Paint.Effects.Animations.Extensions
{
    public class RippleOutEffectAnimation : RippleEffectAnimation
    {
        internal RippleOutEffectAnimation() { }
        public RippleOutEffectAnimation(UIElement owner) : base(owner) { }
    }
}
