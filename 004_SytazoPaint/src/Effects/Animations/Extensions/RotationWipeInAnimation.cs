/*
 * Rotation wipe that sets no Effect, so it keeps what RotationWipeAnimaiton sets.
 */
using System.Windows;

namespace Sytazo.Paint.Effects.Animations.Extensions
{
    public class RotationWipeInAnimation : RotationWipeAnimaiton
    {
        internal RotationWipeInAnimation() { }

        public RotationWipeInAnimation(UIElement owner) : base(owner) { }
    }
}
