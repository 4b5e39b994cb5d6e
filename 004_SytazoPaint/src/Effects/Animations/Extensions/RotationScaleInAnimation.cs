/*
 * Rotation-scale preset with the In effect. Begin sets Center to the top-left corner of the
 * owner's Bounds and then starts the base animation.
 */
using System;

namespace Sytazo.Paint.Effects.Animations.Extensions
{
    public class RotationScaleInAnimation : RotationScaleAnimation
    {
        internal RotationScaleInAnimation() {
            Initialize();
        }
        public RotationScaleInAnimation(Element owner) : base(owner) {
            Initialize();
        }
        public override void Begin()
        {
            // With no owner, Begin does nothing; an owner that is not an Element throws
            // ArgumentException.
            if (Owner == null) {
                return;
            }
            var element = Owner as Element;
            if (element == null)
            {
                throw new ArgumentException(@"Owner");
            }
            // Bounds.Location is the top-left corner, so Center is the corner and not the middle.
            Center = element.Bounds.Location;
            base.Begin();
        }
        private void Initialize()
        {
            Effect = AnimationEffect.In;
        }
    }
}
