/*
 * Rotation preset that turns the owner from 0 to 360 degrees, accelerating throughout, around the
 * center of its Bounds. InitializeStoryboard sets that center before the base builds the
 * storyboard.
 */
using System;
using System.Windows;
using Sytazo.Mathematics;

namespace Sytazo.Paint.Effects.Animations.Extensions
{
    public class RotationOutAnimation : RotationAnimation
    {
        internal RotationOutAnimation()
        {
            Initialize();
        }
        public RotationOutAnimation(UIElement owner) : base(owner)
        {
            Initialize();
        }
        protected override void InitializeStoryboard()
        {
            // The constructor takes any UIElement, but building the storyboard throws
            // ArgumentException unless the owner is an Element.
            var element = Owner as Element;
            if (element == null) {
                throw new ArgumentException(@"Owner");
            }
            RotationCenter = Geometry2D.Center(element.Bounds);
            base.InitializeStoryboard();
        }
        private void Initialize()
        {
            StartAngle = 0;
            EndAngle = 360;
            AccelerationRatio = 1;
        }
    }
}
