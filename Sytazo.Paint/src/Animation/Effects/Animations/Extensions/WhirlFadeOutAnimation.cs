/*
 * Builds a composite exit that runs a fade-out and a whirl-out on the same owner. Both children
 * receive this object's Duration and its acceleration and deceleration ratios as they stand when
 * the constructor runs.
 */
using System.Windows;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions
{
    public class WhirlFadeOutAnimation : ComposedAnimation
    {
        /// <summary>
        /// 复合动画组
        /// </summary>
        internal WhirlFadeOutAnimation() { }

        /// <summary>
        /// 复合动画组
        /// </summary>
        public WhirlFadeOutAnimation(Element owner) : base(owner)
        {
            Initialize(owner);
        }

        private void Initialize(Element owner)
        {
            // This mirrors the entrance: 70% of the time accelerates, then 30% decelerates. The
            // ratios sum to 1, so no constant-speed phase is left.
            AccelerationRatio = 0.7;
            DecelerationRatio = 0.3;

            FadeOutAnimation fadeOutAnimation = new(owner)
            {
                Duration = Duration,
                AccelerationRatio = AccelerationRatio,
                DecelerationRatio = DecelerationRatio
            };

            WhirlOutAnimation whirlTrackAnimation = new(owner)
            {
                Duration = Duration,
                AccelerationRatio = AccelerationRatio,
                DecelerationRatio = DecelerationRatio
            };

            Children.Clear();
            Children.Add(fadeOutAnimation);
            Children.Add(whirlTrackAnimation);
        }
    }
}
