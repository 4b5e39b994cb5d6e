/*
 * Dot animation preset to the Out effect; both constructors call Initialize, so it holds with or
 * without an owner.
 */
using System.Windows;

namespace Sytazo.Paint.Effects.Animations.Extensions
{
    public class DotOutAnimation : DotAnimation
    {
        internal DotOutAnimation()
        {
            Initialize();
        }
        public DotOutAnimation(UIElement owner) : base(owner)
        {
            Initialize();
        }
        private void Initialize()
        {
            Effect = AnimationEffect.Out;
        }
    }
}
