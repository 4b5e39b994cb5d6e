/*
 * Builds a flicker effect that fades the owner element's opacity from 1 to 0 and back, repeated to
 * fill the configured Duration. Magnitude picks the length of one fade through
 * OnceFlickerDuration, and RepeatTimes divides Duration by twice that length. InitializeStoryboard
 * puts this single opacity animation into CustomStoryboard, and OnCompleted clears the opacity
 * animation on the owner before base completion runs.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations;

public class FlickerAnimation : MagnitudeAnimation
{
    protected TimeSpan OnceFlickerDuration
    {
        get
        {
            // Medium and any other value use 200 ms per fade, Strong uses 100 ms.
            return Magnitude switch
            {
                AnimationMagnitude.Weak => TimeSpan.FromMilliseconds(OnceWeakMilliseconds),
                AnimationMagnitude.Strong => TimeSpan.FromMilliseconds(100),
                _ => TimeSpan.FromMilliseconds(200)
            };
        }
    }

    public override double RepeatTimes
    {
        get
        {
            // Durations under 50 ms yield zero repeats.
            if (Duration.TotalMilliseconds < 50d) return 0d;
            // Starting at 1 means a magnitude outside the three cases gets one repeat.
            var value = 1d;

            switch (Magnitude)
            {
                case AnimationMagnitude.Weak:
                    // Each repeat is one fade out and back, so it takes two flicker durations;
                    // 2000 ms at Medium gives 2000/200/2 = 5 flickers. Results below 1 become 1.
                    value = Duration.TotalMilliseconds / OnceWeakMilliseconds / 2;
                    break;
                case AnimationMagnitude.Medium:
                    value = Duration.TotalMilliseconds / 200d / 2;
                    break;
                case AnimationMagnitude.Strong:
                    value = Duration.TotalMilliseconds / 100d / 2;
                    break;
            }

            // Math.Round rounds halves to even, so 500 ms at Medium gives 1.25, which rounds to 1,
            // and 1000 ms at Strong gives 5.
            return value < 1 ? 1 : Math.Round(value);
        }
    }

    /// <summary>
    /// 序列化的时候需要这个东西。
    /// </summary>
    internal FlickerAnimation()
    {
        IsFrequencyCompatibility = true;
    }

    public FlickerAnimation(UIElement owner) : base(owner)
    {
        IsFrequencyCompatibility = true;
    }

    protected override void InitializeStoryboard()
    {
        // AutoReverse makes each repeat a fade out and back in, which is why RepeatTimes divides
        // by two.
        var storyboard = new DoubleAnimation()
        {
            From = 1d,
            To = 0d,
            Duration = OnceFlickerDuration,
            FillBehavior = FillBehavior.Stop,
            RepeatBehavior = new RepeatBehavior(RepeatTimes),
            AutoReverse = true,
            EasingFunction = new PowerEase() { EasingMode = EasingMode.EaseInOut }
        };

        Storyboard.SetTarget(storyboard, Owner);
        Storyboard.SetTargetProperty(storyboard, new PropertyPath("Opacity"));
        // Clearing first stops a rebuild from stacking a second opacity animation.
        CustomStoryboard.Children.Clear();
        CustomStoryboard.Children.Add(storyboard);
    }

    protected override void OnCompleted()
    {
        // Passing null removes the opacity animation so the element returns to its base opacity.
        Owner.BeginAnimation(UIElement.OpacityProperty, null);
        base.OnCompleted();
    }
}
