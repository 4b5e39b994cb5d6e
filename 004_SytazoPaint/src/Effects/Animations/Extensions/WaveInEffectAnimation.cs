/*
 * Wave preset that runs progress backwards, from 1 down to 0; both constructors apply it.
 */
using System.Windows;

namespace Sytazo.Paint.Effects.Animations.Extensions
{
    public class WaveInEffectAnimation : WaveEffectAnimation
    {
        internal WaveInEffectAnimation()
        {
            Initialize();
        }
        public WaveInEffectAnimation(UIElement owner) : base(owner)
        {
            Initialize();
        }
        private void Initialize()
        {
            StartProgress = 1;
            EndProgress = 0;
        }
    }
}
