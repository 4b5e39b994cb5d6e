/*
 * Sets up a scale-out animation that shrinks its owner from full size (1,1) to nothing (0,0). The
 * shrink happens about the centre of the owner's transformed bounds. That centre is worked out
 * each time the storyboard is built, before the base ScaleAnimation takes over.
 */
using Sytazo.Diagnostics.Annotations;
using Sytazo.Mathematics;
using Sytazo.Storage;
using System;
using System.Windows;

namespace Sytazo.Paint.Effects.Animations.Extensions
{
    /// <summary>
    /// ScaleOut动画参数定义.
    /// </summary>
    public class ScaleOutAnimation : ScaleAnimation
    {
        internal ScaleOutAnimation()
        {
            this.Initialize();
        }

        /// <summary>
        /// 始化ScaleOutAnimation类的新实例.
        /// </summary>
        /// <param name="owner">应用动画对象.</param>
        public ScaleOutAnimation(UIElement owner) : base(owner)
        {
            this.Initialize();
        }

        /// <summary>Initializes the animation's storyboard and target.</summary>
        protected override void InitializeStoryboard()
        {
            // The owner must be an Element because the scale centre comes from its transformed
            // bounds; any other owner throws ArgumentException.
            var selectedElement = this.Owner as Element;
            if (selectedElement == null)
            {
                throw new ArgumentException("Owner");
            }

            this.ScaleCenter = Geometry2D.Center(selectedElement.TransformedBounds());

            base.InitializeStoryboard();
        }

        private void Initialize()
        {
            this.StartScale = new Size(1d, 1d);
            this.EndScale = new Size(0d, 0d);

            this.AccelerationRatio = 1d;   // acceleration at the beginning
        }
    }
}
