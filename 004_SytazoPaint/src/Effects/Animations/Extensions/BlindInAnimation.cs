/*
 * Blind animation that leaves Effect as BlindAnimation sets it.
 */
using System.Windows;

namespace Sytazo.Paint.Effects.Animations.Extensions
{
    public class BlindInAnimation : BlindAnimation
    {
        internal BlindInAnimation() { }
        public BlindInAnimation(UIElement owner) : base(owner) { }
    }
}
