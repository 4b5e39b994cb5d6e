/*
 * Grows the owner from nothing to three times its size around its transformed center over twice
 * Duration, fading it in during the first third and out during the last third.
 * InitializeStoryboard saves the owner's opacity and transform, appends a ScaleTransform after the
 * old transform and builds four animations. OnCompleted clears those animations and restores the
 * saved values, so the saved fields must survive between the two calls.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Mathematics;
using Point = System.Windows.Point;

namespace Sytazo.Paint.Effects.Animations.Extensions
{
    public class InchingScaleInAnimation : DirectAnimation
    {
        internal InchingScaleInAnimation() { }

        public InchingScaleInAnimation(Element owner) : base(owner) { }

        /// <summary>
        /// Opacity and transform saved in InitializeStoryboard and put back in OnCompleted.
        /// </summary>
        private double _oldOpacity;

        private Transform _oldTransform;

        protected override void InitializeStoryboard()
        {
            // Needs an Element for its TransformedBounds; any other owner throws
            // ArgumentException.
            var element = Owner as Element;
            if (element == null)
            {
                throw new ArgumentException(@"Owner");
            }
            // The scale centers on the transformed bounds because it is applied after the existing
            // transform in the group below.
            var center = Geometry2D.Center(element.TransformedBounds());
            _oldOpacity = Owner.Opacity;
            _oldTransform = Owner.RenderTransform;
            var scale = new ScaleTransform { CenterX = center.X, CenterY = center.Y };
            var transformGroup = new TransformGroup();
            // Child order matters: the property paths target index 1, the ScaleTransform, with the
            // old transform at index 0.
            transformGroup.Children.Add(_oldTransform);
            transformGroup.Children.Add(scale);
            Owner.RenderTransform = transformGroup;
            // All timing spans twice Duration. Example: Duration 1 s gives seconds 2; the fade in
            // runs from 0 to 0.667 s, the scale runs from 0 to 2 s, and the fade out starts at
            // 1.333 s and lasts 0.667 s, ending together with the scale.
            var seconds = Duration.TotalSeconds * 2;
            var scaleBeginTime = TimeSpan.FromSeconds(0);
            var scaleCenterTime = TimeSpan.FromSeconds(seconds * 2 / 3);
            // Used as the fade-out's length, not as a start time.
            var scaleEndTime = TimeSpan.FromSeconds(seconds * 1 / 3);
            var scaleDuration = TimeSpan.FromSeconds(seconds * 1 / 3);
            var scaleXAnimation = new DoubleAnimationUsingKeyFrames();
            var scaleYAnimation = new DoubleAnimationUsingKeyFrames();
            Storyboard.SetTarget(scaleXAnimation, Owner);
            Storyboard.SetTargetProperty(scaleXAnimation,
                new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(ScaleTransform.ScaleX)"));
            Storyboard.SetTarget(scaleYAnimation, Owner);
            Storyboard.SetTargetProperty(scaleYAnimation,
                new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(ScaleTransform.ScaleY)"));
            // The scale starts at 0 and reaches 3 at the end of the doubled time, with its pace
            // shaped by the key spline.
            var keyFrame1 = new SplineDoubleKeyFrame
            {
                KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0)),
                Value = 0
            };
            var keyFrame2 = new SplineDoubleKeyFrame
            {
                KeySpline = new KeySpline(0.66, 0.55, 1, 0),
                KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(seconds)),
                Value = 3
            };
            scaleXAnimation.KeyFrames.Add(keyFrame1);
            scaleYAnimation.KeyFrames.Add(keyFrame1);
            scaleXAnimation.KeyFrames.Add(keyFrame2);
            scaleYAnimation.KeyFrames.Add(keyFrame2);

            // Fades the owner in over the first third of the doubled time.
            var inAnimation = new DoubleAnimation
            {
                BeginTime = scaleBeginTime,
                Duration = scaleDuration,
                AccelerationRatio = 0.3,
                DecelerationRatio = 0.7,
            };
            Storyboard.SetTarget(inAnimation, Owner);
            Storyboard.SetTargetProperty(inAnimation, new PropertyPath("Opacity"));
            inAnimation.From = 0;
            inAnimation.To = 1;

            // Fades out over the last third, so the owner vanishes while it is still growing
            // toward 3.
            var outAnimation = new DoubleAnimation
            {
                BeginTime = scaleCenterTime,
                Duration = scaleEndTime,
                EasingFunction = new PowerEase { EasingMode = EasingMode.EaseIn },
                AccelerationRatio = 0.7,
                DecelerationRatio = 0.3
            };
            Storyboard.SetTarget(outAnimation, Owner);
            Storyboard.SetTargetProperty(outAnimation, new PropertyPath("Opacity"));
            outAnimation.From = 1;
            outAnimation.To = 0;

            CustomStoryboard.Children.Clear();
            CustomStoryboard.Children.Add(scaleXAnimation);
            CustomStoryboard.Children.Add(scaleYAnimation);
            CustomStoryboard.Children.Add(inAnimation);
            CustomStoryboard.Children.Add(outAnimation);
        }

        protected override void OnCompleted()
        {
            // Removes any animation held on RenderTransform and Opacity, then restores the saved
            // values so the owner returns to its prior look.
            Owner.BeginAnimation(UIElement.RenderTransformProperty, null);
            Owner.BeginAnimation(UIElement.OpacityProperty, null);
            Owner.RenderTransform = _oldTransform;
            Owner.Opacity = _oldOpacity;
            base.OnCompleted();
        }
    }
}
