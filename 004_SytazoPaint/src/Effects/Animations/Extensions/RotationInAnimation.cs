/*
 * Rotation preset that turns the owner from 0 to 360 degrees, decelerating throughout, around the
 * center of its Bounds. InitializeStoryboard sets that center before the base builds the
 * storyboard.
 */
using System;
using Sytazo.Mathematics;

namespace Sytazo.Paint.Effects.Animations.Extensions
{
    public class RotationInAnimation : RotationAnimation
    {
        internal RotationInAnimation() {
            Initialize();
        }
        public RotationInAnimation(Element owner) : base(owner) {
            Initialize();
        }
        protected override void InitializeStoryboard()
        {
            var element = Owner as Element;
            if (element == null)
            {
                throw new ArgumentException(@"Owner");
            }
            // Computed from the owner's current Bounds, not its TransformedBounds; an owner that
            // is not an Element throws ArgumentException.
            RotationCenter = Geometry2D.Center(element.Bounds);
            base.InitializeStoryboard();
        }
        private void Initialize()
        {
            StartAngle = 0;
            EndAngle = 360;
            DecelerationRatio = 1;
        }
    }
}
