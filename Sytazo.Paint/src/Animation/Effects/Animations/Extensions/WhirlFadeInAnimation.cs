/*
 * Builds a composite entrance that runs a fade-in and a whirl-in on the same owner. Both children
 * receive this object's Duration and its acceleration and deceleration ratios as they stand when
 * the constructor runs.
 */
using System.Windows;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions
{
    public class WhirlFadeInAnimation : ComposedAnimation
    {
        /// <summary>
        /// 复合动画组
        /// </summary>
        internal WhirlFadeInAnimation() { }

        /// <summary>
        /// 复合动画组
        /// </summary>
        public WhirlFadeInAnimation(Element owner) : base(owner)
        {
            Initialize(owner);
        }

        private void Initialize(Element owner)
        {
            // The ratios sum to 1, so there is no constant-speed phase: the first 30% of the time
            // accelerates and the remaining 70% decelerates.
            AccelerationRatio = 0.3;
            DecelerationRatio = 0.7;

            FadeInAnimation fadeInAnimation = new(owner)
            {
                Duration = Duration,
                AccelerationRatio = AccelerationRatio,
                DecelerationRatio = DecelerationRatio
            };

            WhirlInAnimation whirlTrackAnimation = new(owner)
            {
                Duration = Duration,
                AccelerationRatio = AccelerationRatio,
                DecelerationRatio = DecelerationRatio
            };

            Children.Clear();
            Children.Add(fadeInAnimation);
            Children.Add(whirlTrackAnimation);
        }
    }
}
