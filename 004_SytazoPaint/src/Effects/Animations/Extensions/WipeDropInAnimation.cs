/*
 * Combines a quick bottom-to-top wipe with a bouncing drop for the owner's entry. Initialize
 * builds both children and adds them to Children. SetDuration and SetEasingFunction derive the
 * children's timing and easing from this composition, and they run again from OnPropertyChanged,
 * so edits made through it reach the children.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Animation;
using Sytazo.Windows;

namespace Sytazo.Paint.Effects.Animations.Extensions
{
    public class WipeDropInAnimation : ComposedAnimation
    {
        internal WipeDropInAnimation()
        {
            Initialize(null);
        }

        public WipeDropInAnimation(Element owner) : base(owner)
        {
            Initialize(owner);
        }

        private DropAnimation _dropAnimation;

        private DiagonalWipeInAnimation _diagonalWipeInAnimation;

        private void Initialize(Element owner)
        {
            // Set before the children exist, so the initializers below copy these values.
            AccelerationRatio = 0.3;
            DecelerationRatio = 0.7;
            // Replaces DropAnimation's own ElasticEase once SetEasingFunction runs.
            EasingFunction = new BounceEase
            {
                EasingMode = EasingMode.EaseOut,
                Bounces = 3,
                Bounciness = 3
            };
            // The initializer runs after DiagonalWipeInAnimation's constructor, so BottomToTop
            // replaces its diagonal orientation.
            _diagonalWipeInAnimation = new DiagonalWipeInAnimation(owner)
                                       {
                                           Orientation = AnimationOrientation.BottomToTop,
                                           AccelerationRatio = AccelerationRatio,
                                           DecelerationRatio = DecelerationRatio
                                       };
            _dropAnimation = new DropAnimation(owner)
                             {
                                 AccelerationRatio = AccelerationRatio,
                                 DecelerationRatio = DecelerationRatio
                             };
            SetDuration();
            SetEasingFunction();
            Children.Clear();
            Children.Add(_diagonalWipeInAnimation);
            Children.Add(_dropAnimation);
        }

        private void SetDuration()
        {
            // Returns early until both children are created, since OnPropertyChanged also calls
            // this.
            if (_dropAnimation == null || _diagonalWipeInAnimation == null)
            {
                return;
            }
            // The drop gets twice Duration and the wipe 0.3 of it. Example: Duration 1 s gives a 2
            // s drop and a 0.3 s wipe.
            _dropAnimation.Duration = TimeSpan.FromSeconds(Duration.TotalSeconds * 2.0);
            _diagonalWipeInAnimation.Duration = TimeSpan.FromSeconds(Duration.TotalSeconds * 0.3);
        }

        private void SetEasingFunction()
        {
            if (_dropAnimation == null)
            {
                return;
            }
            // Only the drop takes the composed easing; the wipe keeps its own.
            _dropAnimation.EasingFunction = EasingFunction;
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The base handler runs first, then the children are brought back in line with
            // Duration and EasingFunction.
            base.OnPropertyChanged(sender, e);
            SetDuration();
            SetEasingFunction();
        }
    }
}
