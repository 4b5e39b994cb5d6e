/*
 * Checkerboard animation preset to the In effect; both constructors call Initialize, so the
 * setting holds with or without an owner.
 */
using System.Windows;

namespace Sytazo.Paint.Effects.Animations.Extensions
{
    public class CheckerboardInAnimation : CheckerboardAnimation
    {
        internal CheckerboardInAnimation()
        {
            Initialize();
        }
        public CheckerboardInAnimation(UIElement owner) : base(owner)
        {
            Initialize();
        }
        private void Initialize()
        {
            Effect = AnimationEffect.In;
        }
    }
}
