/*
 * Dot animation preset to the In effect; both constructors call Initialize, so it holds with or
 * without an owner.
 */
using System.Windows;

namespace Sytazo.Paint.Effects.Animations.Extensions
{
    public class DotInAnimation : DotAnimation
    {
        internal DotInAnimation()
        {
            Initialize();
        }
        public DotInAnimation(UIElement owner) : base(owner)
        {
            Initialize();
        }
        private void Initialize()
        {
            Effect = AnimationEffect.In;
        }
    }
}
