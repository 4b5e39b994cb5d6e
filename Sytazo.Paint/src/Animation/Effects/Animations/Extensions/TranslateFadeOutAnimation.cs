/*
 * Fades the owner out from opacity 1 to 0 while sliding it from its place to a point 150 units
 * away in the Orientation direction. InitializeComposedAnimation replaces Children with two
 * children that both share Duration: a fade built from the fade-in type with explicit opacities,
 * and a line from (0, 0) to the orientation's end point. A later Orientation change rewrites only
 * the end point of the existing line children.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Animation;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions
{
    public class TranslateFadeOutAnimation : TranslateFadeAnimation
    {
        internal TranslateFadeOutAnimation()
        {
        }

        public TranslateFadeOutAnimation(Framework.Element owner) : base(owner)
        {
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            if (e.PropertyName == nameof(Orientation))
            {
                // The start point is (0, 0) for every direction, so only EndPoint has to follow a
                // new Orientation.
                foreach (var animation in Children)
                {
                    if (animation is LineAnimation lineAnimation)
                    {
                        lineAnimation.EndPoint = GetEndPoint();
                    }
                }
            }
        }

        public override void InitializeComposedAnimation(Framework.Element owner)
        {
            // Explicit StartOpacity 1 and EndOpacity 0 make this fade-in type run as a fade-out.
            var fadeInAnimation = new FadeInAnimation(owner)
            {
                Duration = Duration,
                StartOpacity = 1,
                EndOpacity = 0,
                EasingFunction = new CircleEase()
                {
                    EasingMode = EasingMode.EaseOut
                }
            };

            // The line copies the ratios from Initialize (0 and 1), so when it is built through
            // the owner constructor, the slide decelerates through the whole duration under the
            // ease-in-out curve.
            var lineAnimation = new LineAnimation(owner)
            {
                Duration = Duration,
                AccelerationRatio = AccelerationRatio,
                DecelerationRatio = DecelerationRatio,
                StartPoint = new System.Windows.Point(0, 0),
                EndPoint = GetEndPoint(),
                EasingFunction = new CircleEase()
                {
                    EasingMode = EasingMode.EaseInOut
                }
            };

            // Clearing first means repeated calls leave exactly one fade child and one line child.
            Children.Clear();
            Children.Add(fadeInAnimation);
            Children.Add(lineAnimation);
        }

        /// <summary>
        /// Signs are the mirror of the fade-in start point, e.g. LeftToRight exits to (150, 0) and BottomToTop to
        /// (0, -150); the named side is where the object comes from, not where it goes.
        /// </summary>
        private Point GetEndPoint()
        {
            switch (Orientation)
            {
                case AnimationOrientation.LeftToRight:
                    return new Point(DefaultDisplacement, 0);
                case AnimationOrientation.RightToLeft:
                    return new Point(-DefaultDisplacement, 0);
                case AnimationOrientation.TopToBottom:
                    return new Point(0, DefaultDisplacement);
                case AnimationOrientation.BottomToTop:
                    return new Point(0, -DefaultDisplacement);

                case AnimationOrientation.LeftTopToRightBottom:
                    return new Point(DefaultDisplacement, DefaultDisplacement);
                case AnimationOrientation.LeftBottomToRightTop:
                    return new Point(DefaultDisplacement, -DefaultDisplacement);
                case AnimationOrientation.RightTopToLeftBottom:
                    return new Point(-DefaultDisplacement, DefaultDisplacement);
                case AnimationOrientation.RightBottomToLeftTop:
                    return new Point(-DefaultDisplacement, -DefaultDisplacement);
                // Unhandled orientation values throw here, both during initialization and when
                // Orientation is changed later.
                default:
                    throw new InvalidOperationException("Orientation is invalid");
            }
        }
    }
}
