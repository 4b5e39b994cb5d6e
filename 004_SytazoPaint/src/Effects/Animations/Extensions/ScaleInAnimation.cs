/*
 * Scale preset that grows the owner from size 0 to full size, decelerating throughout, centered on
 * its transformed bounds. InitializeStoryboard sets ScaleCenter just before the base builds the
 * storyboard.
 */
using System;
using Sytazo.Mathematics;
using Size = System.Windows.Size;

namespace Sytazo.Paint.Effects.Animations.Extensions
{
    public class ScaleInAnimation : ScaleAnimation
    {
        internal ScaleInAnimation() {
            Initialize();
        }
        public ScaleInAnimation(Element owner) : base(owner) {
            Initialize();
        }
        protected override void InitializeStoryboard()
        {
            var element = Owner as Element;
            if (element == null)
            {
                throw new ArgumentException(@"Owner");
            }
            // Computed when the storyboard is built, so it uses the owner's current transformed
            // bounds; an owner that is not an Element throws ArgumentException.
            ScaleCenter = Geometry2D.Center(element.TransformedBounds());
            base.InitializeStoryboard();
        }
        private void Initialize()
        {
            StartScale = new Size(0, 0);
            EndScale = new Size(1, 1);
            DecelerationRatio = 1;
        }
    }
}
