/*
 * Wave animation that keeps the start and end progress WaveEffectAnimation sets.
 */
using System.Windows;

namespace Sytazo.Paint.Effects.Animations.Extensions
{
    public class WaveOutEffectAnimation : WaveEffectAnimation
    {
        internal WaveOutEffectAnimation() { }
        public WaveOutEffectAnimation(UIElement owner) : base(owner) { }
    }
}
