/*
 * Two wipe presets that run from the left-top corner to the right-bottom corner, one with the In
 * effect and one with the Out effect. Each constructor calls Initialize, so both settings hold
 * with or without an owner.
 */
using System.Windows;

namespace Sytazo.Paint.Effects.Animations.Extensions
{
    public class DiagonalWipeInAnimation : WipeAnimation
    {
        internal DiagonalWipeInAnimation() {
            Initialize();
        }
        public DiagonalWipeInAnimation(UIElement owner) : base(owner) {
            Initialize();
        }
        private void Initialize()
        {
            Effect = AnimationEffect.In;
            // Callers can still replace Orientation, because an object initializer runs after this
            // constructor.
            Orientation = AnimationOrientation.LeftTopToRightBottom;
        }
    }
    public class DiagonalWipeOutAnimation : WipeAnimation
    {
        internal DiagonalWipeOutAnimation()
        {
            Initialize();
        }
        public DiagonalWipeOutAnimation(UIElement owner) : base(owner)
        {
            Initialize();
        }
        private void Initialize()
        {
            Effect = AnimationEffect.Out;
            // Same diagonal direction as the In preset; only Effect differs.
            Orientation = AnimationOrientation.LeftTopToRightBottom;
        }
    }
}
