/*
 * Sets up star-shaped in and out animations that use a square whose side is the larger of the
 * owner's actual width and height. StarIn grows to that square with full acceleration, and StarOut
 * starts at it and shrinks to zero with full deceleration. Both compute the size when the
 * storyboard is built, before calling the base StarAnimation.
 */
using Sytazo.Diagnostics.Annotations;
using Sytazo.Storage.Standard;
using System;
using System.Linq;
using System.Windows;

namespace Sytazo.Paint.Effects.Animations.Extensions
{
    /// <summary>
    /// StarIn动画参数定义.
    /// </summary>
    public class StarInAnimation : StarAnimation
    {
        internal StarInAnimation()
        {
            this.Initialize();
        }

        /// <summary>
        /// 初始化StarInAnimation类的新实例.
        /// </summary>
        /// <param name="owner">应用动画对象.</param>
        public StarInAnimation(UIElement owner) : base(owner)
        {
            this.Initialize();
        }

        /// <summary>
        /// Initializes the animation's storyboard and target.
        /// </summary>
        protected override void InitializeStoryboard()
        {
            var selectedElement = this.Owner as FrameworkElement;
            // An owner that is not a FrameworkElement leaves EndSize at whatever it already held;
            // StarIn never sets StartSize at all.
            if (selectedElement != null)
            {
                double width = selectedElement.ActualWidth;
                double height = selectedElement.ActualHeight;
                // Example: an owner 200 wide and 80 high gives max 200, so EndSize becomes 200 x
                // 200 and covers the whole owner.
                double max = Math.Max(width, height);
                this.EndSize = (Sytazo.Storage.Standard.Size)new System.Windows.Size(max, max);
            }

            base.InitializeStoryboard();
        }

        private void Initialize()
        {
            this.AccelerationRatio = 1d;   // acceleration at the beginning
            this.DecelerationRatio = 0d;
        }
    }

    /// <summary>
    /// StarOut动画参数定义.
    /// </summary>
    public class StarOutAnimation : StarAnimation
    {
        internal StarOutAnimation()
        {
            this.Initialize();
        }

        /// <summary>
        /// 初始化StarOutAnimation类的新实例.
        /// </summary>
        /// <param name="owner">应用动画对象.</param>
        public StarOutAnimation(UIElement owner) : base(owner)
        {
            this.Initialize();
        }

        /// <summary>
        /// Initializes the animation's storyboard and target.
        /// </summary>
        protected override void InitializeStoryboard()
        {
            var selectedElement = this.Owner as FrameworkElement;
            if (selectedElement != null)
            {
                double width = selectedElement.ActualWidth;
                double height = selectedElement.ActualHeight;
                double max = Math.Max(width, height);
                // Same square as StarIn's end, so an out animation begins where an in animation
                // for the same owner finishes.
                this.StartSize = (Sytazo.Storage.Standard.Size)new System.Windows.Size(max, max);
            }
            // EndSize is reset to zero even when the owner is not a FrameworkElement; StartSize
            // then keeps its earlier value.
            this.EndSize = (Sytazo.Storage.Standard.Size)new System.Windows.Size(0d, 0d);

            base.InitializeStoryboard();
        }

        private void Initialize()
        {
            this.AccelerationRatio = 0d;
            this.DecelerationRatio = 1d;   // deceleration at the end
        }
    }
}
