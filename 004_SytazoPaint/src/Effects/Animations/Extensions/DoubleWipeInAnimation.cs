/*
 * Double wipe animation that sets no Effect, so it keeps what DoubleWipeAnimation sets.
 */
using System.Windows;

namespace Sytazo.Paint.Effects.Animations.Extensions
{
    public class DoubleWipeInAnimation : DoubleWipeAnimation
    {
        internal DoubleWipeInAnimation()
        {
        }
        public DoubleWipeInAnimation(UIElement owner) : base(owner)
        {
        }
    }
}
