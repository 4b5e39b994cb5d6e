/*
 * Checkerboard animation preset to the Out effect; both constructors call Initialize, so the
 * setting holds with or without an owner.
 */
using System.Windows;

namespace Sytazo.Paint.Effects.Animations.Extensions
{
    public class CheckerboardOutAnimation : CheckerboardAnimation
    {
        internal CheckerboardOutAnimation()
        {
            Initialize();
        }
        public CheckerboardOutAnimation(UIElement owner) : base(owner)
        {
            Initialize();
        }
        private void Initialize()
        {
            Effect = AnimationEffect.Out;
        }
    }
}
