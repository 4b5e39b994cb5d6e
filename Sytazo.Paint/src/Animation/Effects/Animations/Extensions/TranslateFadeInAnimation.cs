/*
 * Slides the owner back to its place from a point 150 units off toward the Orientation side, while
 * fading it in. InitializeComposedAnimation builds two children that share the animation's
 * Duration: a fade with a circular ease-out, and a line from the orientation's start point to (0,
 * 0). When Orientation changes later, the existing line children get a recomputed start point
 * rather than being rebuilt.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Animation;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions
{
    public class TranslateFadeInAnimation : TranslateFadeAnimation
    {
        internal TranslateFadeInAnimation()
        {
        }

        public TranslateFadeInAnimation(Framework.Element owner) : base(owner)
        {
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            if (e.PropertyName == nameof(Orientation))
            {
                // Only line children carry a position, so the fade child is skipped; its opacity
                // does not depend on Orientation.
                foreach (var animation in Children)
                {
                    if (animation is LineAnimation lineAnimation)
                    {
                        lineAnimation.StartPoint = GetStartPoint();
                    }
                }
            }
        }

        public override void InitializeComposedAnimation(Framework.Element owner)
        {
            var fadeInAnimation = new FadeInAnimation(owner)
            {
                Duration = Duration,
                EasingFunction = new CircleEase()
                {
                    EasingMode = EasingMode.EaseOut
                }
            };

            // The line copies the ratios set by Initialize (0 and 1), so it decelerates over the
            // whole run under its ease-in-out curve. The fade child is not given these ratios.
            var lineAnimation = new LineAnimation(owner)
            {
                Duration = Duration,
                AccelerationRatio = AccelerationRatio,
                DecelerationRatio = DecelerationRatio,
                StartPoint = GetStartPoint(),
                EndPoint = new System.Windows.Point(0, 0),
                EasingFunction = new CircleEase()
                {
                    EasingMode = EasingMode.EaseInOut
                }
            };

            // Clearing first keeps repeated initialization from stacking duplicate fade and line
            // children.
            Children.Clear();
            Children.Add(fadeInAnimation);
            Children.Add(lineAnimation);
        }
        
        /// <summary>
        /// The object starts displaced toward the chosen side and slides back, e.g. LeftToRight gives
        /// (-150, 0) and a diagonal like RightTopToLeftBottom gives (150, -150).
        /// </summary>
        private Point GetStartPoint()
        {
            switch (Orientation)
            {
                case AnimationOrientation.LeftToRight:
                    return new Point(-DefaultDisplacement, 0);
                case AnimationOrientation.RightToLeft:
                    return new Point(DefaultDisplacement, 0);
                case AnimationOrientation.TopToBottom:
                    return new Point(0, -DefaultDisplacement);
                case AnimationOrientation.BottomToTop:
                    return new Point(0, DefaultDisplacement);
                case AnimationOrientation.LeftTopToRightBottom:
                    return new Point(-DefaultDisplacement, -DefaultDisplacement);
                case AnimationOrientation.LeftBottomToRightTop:
                    return new Point(-DefaultDisplacement, DefaultDisplacement);
                case AnimationOrientation.RightTopToLeftBottom:
                    return new Point(DefaultDisplacement, -DefaultDisplacement);
                case AnimationOrientation.RightBottomToLeftTop:
                    return new Point(DefaultDisplacement, DefaultDisplacement);
                // Any value outside the eight handled directions throws here, which also stops
                // InitializeComposedAnimation before any child is added.
                default:
                    throw new InvalidOperationException("Orientation is invalid");
            }
        }
    }
}
