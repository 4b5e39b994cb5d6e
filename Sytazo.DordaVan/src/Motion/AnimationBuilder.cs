/*
 * Builds storyboard timelines already bound to a target element and property, ready for a
 * Storyboard to run. The two translate builders share one layout. They make sure RenderTransform
 * is a TransformGroup of scale, skew, rotate and translate transforms, and point the property path
 * at child 3, the TranslateTransform. The visibility and opacity builders target plain element
 * properties.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Sytazo.DordaVan.Motion
{
    public static class AnimationBuilder
    {
        public static Timeline GetTranslateXAnimation(UIElement target, TimeSpan timeSpan, double to, double? fromValue = null)
        {
            // With no fromValue only the end frame exists, so the animation starts from the
            // property's current value; a given fromValue adds a frame at time zero that jumps
            // there first.
            DoubleAnimationUsingKeyFrames animation = new();
            if (fromValue.HasValue)
            {
                 EasingDoubleKeyFrame startFrame = new(fromValue.Value, KeyTime.FromTimeSpan(TimeSpan.Zero));
                animation.KeyFrames.Add(startFrame);
            }

            // PowerEase with EaseOut slows down toward the end value over timeSpan.
            EasingDoubleKeyFrame? endFrame = new EasingDoubleKeyFrame(to, KeyTime.FromTimeSpan(timeSpan), new PowerEase() { EasingMode = EasingMode.EaseOut });
            animation.KeyFrames.Add(endFrame);

            // An existing TransformGroup is kept as it is, so it must already hold a
            // TranslateTransform at index 3 for the path below; any other RenderTransform is
            // replaced, which drops its values.
            if (target.RenderTransform is not TransformGroup)
            {
                TransformGroup transformGroup = new();
                transformGroup.Children.Add(new ScaleTransform());
                transformGroup.Children.Add(new SkewTransform());
                transformGroup.Children.Add(new RotateTransform());
                transformGroup.Children.Add(new TranslateTransform());

                target.RenderTransform = transformGroup;
            }

            Storyboard.SetTarget(animation, target);
            // Index 3 is the fourth child added above, the TranslateTransform.
            Storyboard.SetTargetProperty(animation,
                new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[3].(TranslateTransform.X)"));

            return animation;
        }

        public static Timeline GetTranslateYAnimation(UIElement target, TimeSpan timeSpan, double to, double? fromValue = null)
        {
            DoubleAnimationUsingKeyFrames animation = new();
            if (fromValue.HasValue)
            {
                EasingDoubleKeyFrame startFrame = new(fromValue.Value, KeyTime.FromTimeSpan(TimeSpan.Zero));
                animation.KeyFrames.Add(startFrame);
            }

            // Mirrors the X builder step for step, except that the path below ends at
            // TranslateTransform.Y.
            EasingDoubleKeyFrame endFrame = new(to, KeyTime.FromTimeSpan(timeSpan), new PowerEase() { EasingMode = EasingMode.EaseOut });

            animation.KeyFrames.Add(endFrame);

            if (target.RenderTransform is not TransformGroup)
            {
                TransformGroup transformGroup = new();
                transformGroup.Children.Add(new ScaleTransform());
                transformGroup.Children.Add(new SkewTransform());
                transformGroup.Children.Add(new RotateTransform());
                transformGroup.Children.Add(new TranslateTransform());

                target.RenderTransform = transformGroup;
            }

            Storyboard.SetTarget(animation, target);
            Storyboard.SetTargetProperty(animation,
                new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[3].(TranslateTransform.Y)"));

            return animation;
        }

        public static Timeline GetVisibilityAnimation(UIElement target, TimeSpan timeSpan, Visibility visibility)
        {
            // The single discrete frame sits at timeSpan, so the visibility stays unchanged for
            // the whole span and switches only at its end.
            ObjectAnimationUsingKeyFrames animation = new();

            DiscreteObjectKeyFrame animationStart = new(visibility, KeyTime.FromTimeSpan(timeSpan));
            animation.KeyFrames.Add(animationStart);

            Storyboard.SetTarget(animation, target);
            Storyboard.SetTargetProperty(animation, new PropertyPath("Visibility"));

            return animation;
        }

        public static Timeline GetOpacityAnimation(UIElement target, TimeSpan timeSpan, double to)
        {
            // Only To is set, so the fade starts from the current opacity and runs linearly with
            // no easing.
            DoubleAnimation animation = new()
            {
                To = to,
                Duration = timeSpan
            };

            Storyboard.SetTarget(animation, target);
            Storyboard.SetTargetProperty(animation, new PropertyPath("Opacity"));

            return animation;
        }
    }
}
