/*
 * Flips an element horizontally back and forth by animating ScaleX through 1, -1 and 1 on a scale
 * transform centred on its bounds. Magnitude sets the length of one flip cycle and, through
 * RepeatTimes, how many cycles run within Duration. The owner's transform is kept as the first
 * child of a group and restored when the animation completes.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;
using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions
{
    public class ReversalAnimation : MagnitudeAnimation
    {
        #region Constructors

        internal ReversalAnimation()
        {
            Initialize();
        }

        public ReversalAnimation(Element owner) : base(owner)
        {
            Initialize();
        }

        #endregion

        #region Override Members

        protected override void InitializeStoryboard()
        {
            if (!(Owner is Element element))
            {
                throw new ArgumentException("Owner isn't element!");
            }

            _transform = Owner.RenderTransform;
            Point rotationCenter = Geometry2D.Center(element.Bounds);
            var scaleTransform = new ScaleTransform
            {
                ScaleX = 1,
                ScaleY = 1,
                CenterX = rotationCenter.X,
                CenterY = rotationCenter.Y
            };
            var transformGroup = new TransformGroup();
            transformGroup.Children.Add(_transform);
            transformGroup.Children.Add(scaleTransform);
            Owner.RenderTransform = transformGroup;

            // Only the first key frame has an explicit time; the other two use the default uniform
            // key time, so -1 is reached at mid-cycle and 1 at the end. The 0.5 ratios from
            // Initialize ease each cycle in and out.
            var animationScaleX = new DoubleAnimationUsingKeyFrames
            {
                KeyFrames = new DoubleKeyFrameCollection
                    {
                        new SplineDoubleKeyFrame(1, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0))),
                        new SplineDoubleKeyFrame(-1),
                        new SplineDoubleKeyFrame(1)
                    },
                RepeatBehavior = new RepeatBehavior(RepeatTimes),
                Duration = OnceReversalDuration,
                AccelerationRatio = AccelerationRatio,
                DecelerationRatio = DecelerationRatio
            };

            Storyboard.SetTarget(animationScaleX, Owner);
            // Index 1 is the scale transform added after the original transform, which sits at
            // index 0.
            Storyboard.SetTargetProperty(animationScaleX, new PropertyPath(
                    $"(UIElement.RenderTransform).(TransformGroup.Children)[{1}].({nameof(ScaleTransform.ScaleX)})"));
            CustomStoryboard.Children.Clear();
            CustomStoryboard.Children.Add(animationScaleX);
        }

        protected override void OnCompleted()
        {
            Owner.BeginAnimation(UIElement.RenderTransformProperty, null);
            Owner.RenderTransform = _transform;
            base.OnCompleted();
        }

        #endregion

        #region Utility

        /// <summary>
        /// Both constructors call this, so every instance starts with the same easing and flag.
        /// </summary>
        private void Initialize()
        {
            IsFrequencyCompatibility = true;
            AccelerationRatio = 0.5;
            DecelerationRatio = 0.5;
        }

        /// <summary>
        /// One full flip cycle: 800 ms for Strong, 200 ms for Weak, and OnceWeakMilliseconds for
        /// any other magnitude.
        /// </summary>
        protected TimeSpan OnceReversalDuration
        {
            get
            {
                switch (Magnitude)
                {
                    case AnimationMagnitude.Strong:
                        return TimeSpan.FromMilliseconds(800);
                    case AnimationMagnitude.Weak:
                        return TimeSpan.FromMilliseconds(200);
                    default:
                        return TimeSpan.FromMilliseconds(OnceWeakMilliseconds);
                }
            }
        }

        /// <summary>
        /// A Duration under 50 ms gives 0 repeats. Weak uses Duration / 100 / 2 and Medium uses
        /// Duration / 200 / 2, so 1000 ms with Weak gives 5. Any magnitude not listed keeps 1.
        /// </summary>
        public override double RepeatTimes
        {
            get
            {
                if (Duration.TotalMilliseconds < 50)
                {
                    return 0;
                }

                double times = 1;
                switch (Magnitude)
                {
                    case AnimationMagnitude.Strong:
                        // Repeats are the total duration over a flip period and over 2. E.g. 2000
                        // ms with Medium gives 2000/200/2 = 5. Results below 1 become 1; others
                        // are rounded.
                        times = Duration.TotalMilliseconds / OnceWeakMilliseconds / 2;
                        break;
                    case AnimationMagnitude.Medium:
                        times = Duration.TotalMilliseconds / 200 / 2;
                        break;
                    case AnimationMagnitude.Weak:
                        times = Duration.TotalMilliseconds / 100 / 2;
                        break;
                }

                return times < 1 ? 1 : Math.Round(times);
            }
        }

        /// <summary>
        /// The transform in place before InitializeStoryboard, restored by OnCompleted.
        /// </summary>
        private Transform _transform;

        #endregion
    }
}
