/*
 * Drops the owner into place from 300 units above by animating a translation placed in front of
 * its existing render transform, then restores the original transform on completion.
 * InitializeStoryboard wraps the transform and builds the storyboard, and OnCompleted undoes the
 * wrap, so _oldTransform must stay untouched between the two calls.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Sytazo.Paint.Effects.Animations.Extensions
{
    public class DropAnimation : DirectAnimation
    {
        private Transform _oldTransform;

        public DropAnimation()
        {
            Initialize();
        }

        public DropAnimation(Element owner) : base(owner)
        {
            Initialize();
        }

        private void Initialize()
        {
            // ElasticEase is only the default; WipeDropInAnimation, for one, replaces it with a
            // bounce.
            EasingFunction = new ElasticEase();
        }

        protected override void InitializeStoryboard()
        {
            _oldTransform = Owner.RenderTransform;
            var translateTransform = new TranslateTransform();
            var transformGroup = new TransformGroup();
            // The translation sits at child index 0, which the property path below targets; the
            // saved transform follows at index 1.
            transformGroup.Children.Add(translateTransform);
            transformGroup.Children.Add(_oldTransform);
            Owner.RenderTransform = transformGroup;
            // Y runs from -300 to 0, so the owner starts 300 units up and ends at its own
            // position.
            var dropAnimation = new DoubleAnimation
            {
                From = -300,
                To = 0,
                Duration = Duration,
                EasingFunction = EasingFunction,
                AccelerationRatio = AccelerationRatio,
                DecelerationRatio = DecelerationRatio
            };
            Storyboard.SetTarget(dropAnimation, Owner);
            Storyboard.SetTargetProperty(dropAnimation,
                new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(TranslateTransform.Y)"));
            CustomStoryboard.Children.Clear();
            CustomStoryboard.Children.Add(dropAnimation);
        }

        protected override void OnCompleted()
        {
            // Drops any animation held on RenderTransform, then puts back the transform saved in
            // InitializeStoryboard.
            Owner.BeginAnimation(UIElement.RenderTransformProperty, null);
            Owner.RenderTransform = _oldTransform;
            base.OnCompleted();
        }
    }
}
