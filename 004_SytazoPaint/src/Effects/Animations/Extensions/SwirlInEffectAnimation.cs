/*
 * Swirl preset that runs progress backwards, from 1 down to 0; both constructors apply it.
 */
using System.Windows;

namespace Sytazo.Paint.Effects.Animations.Extensions
{
    public class SwirlInEffectAnimation : SwirlEffectAnimation
    {
        internal SwirlInEffectAnimation()
        {
            Initialize();
        }
        public SwirlInEffectAnimation(UIElement owner) : base(owner)
        {
            Initialize();
        }
        private void Initialize() {
            StartProgress = 1;
            EndProgress = 0;
        }
    }
}
