/*
 * Swirl animation that keeps the start and end progress that SwirlEffectAnimation sets.
 */
using System.Windows;

namespace Sytazo.Paint.Effects.Animations.Extensions
{
    public class SwirlOutEffectAnimation : SwirlEffectAnimation
    {
        internal SwirlOutEffectAnimation() { }
        public SwirlOutEffectAnimation(UIElement owner) : base(owner) { }
    }
}
