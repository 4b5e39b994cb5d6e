/*
 * Diamond animation preset to the In effect; both constructors call Initialize, so the setting
 * holds with or without an owner.
 */
using System.Windows;

namespace Sytazo.Paint.Effects.Animations.Extensions
{
    public class DiamondInAnimation : DiamondAnimation
    {
        internal DiamondInAnimation()
        {
            Initialize();
        }
        public DiamondInAnimation(UIElement owner) : base(owner)
        {
            Initialize();
        }
        private void Initialize()
        {
            Effect = AnimationEffect.In;
        }
    }
}
