/*
 * Plays a bounce by wrapping the owner's render transform in a group holding the saved transform,
 * a scale and a translation. A nested storyboard lifts the element, drops it, then squashes it at
 * its bottom edge. Magnitude sets the length of one bounce, and RepeatTimes fits as many bounces
 * as Duration allows. InitializeStoryboard must run before playback because it installs the group
 * that the property paths address, and OnCompleted puts the saved transform back.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;
using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

public class BounceAnimation : MagnitudeAnimation
{
    internal BounceAnimation() 
    { 
        IsFrequencyCompatibility = true;
    }

    public BounceAnimation(Element owner) 
        : base(owner) => IsFrequencyCompatibility = true;

    private Transform _ownerBeforeTransform;

    /// <summary>
    /// Base class declaration of once total seconds.
    /// </summary>
    protected double OnceTotalSeconds
    {
        // Seconds per bounce: Weak gives 1.0, Strong gives 0.4, and Medium or any other value
        // gives 0.7.
        get
        {
            switch (Magnitude)
            {
                case AnimationMagnitude.Weak:
                    return OnceWeakMilliseconds / 1000d;
                case AnimationMagnitude.Strong:
                    return OnceStrongMilliseconds / 1000d;
                default:
                    return OnceMediumMilliseconds / 1000d;
            }
        }
    }
    
    protected const double OnceWeakMilliseconds = 1000;

    protected const double OnceMediumMilliseconds = 700;
    protected const double OnceStrongMilliseconds = 400;

    public override double RepeatTimes
    {
        get
        {
            if (Duration.TotalMilliseconds < 50) return 0;

            // Stays 1 if Magnitude matches none of the three cases.
            double repeatTimes = 1d;
            switch (Magnitude)
            {
                case AnimationMagnitude.Weak:
                    repeatTimes = Duration.TotalMilliseconds / OnceWeakMilliseconds;
                    break;
                case AnimationMagnitude.Medium:
                    repeatTimes = Duration.TotalMilliseconds / OnceMediumMilliseconds;
                    break;
                case AnimationMagnitude.Strong:
                    repeatTimes = Duration.TotalMilliseconds / OnceStrongMilliseconds;
                    break;
            }

            // Rounded to a whole count of at least 1: Medium with 2000 ms gives 2000/700 ≈ 2.86,
            // so 3, and Weak with 300 ms gives 0.3, raised to 1.
            return repeatTimes < 1d ? 1 : Math.Round(repeatTimes);
        }
    }

    /// <summary>
    /// Initialize the animation player.
    /// </summary>
    protected override void InitializeStoryboard()
    {
        // Bounds is only available on Element, so any other owner is rejected.
        if (Owner is not Element shapeWrapper) throw new ArgumentException("Owner isn't element!");

        // The scale pivot is the centre of Bounds moved down by half the height, which is the
        // bottom centre, so the squash keeps the base in place.
        Point center = Geometry2D.Center(shapeWrapper.Bounds);

        center.Offset(0, shapeWrapper.Bounds.Height / 2);

        // The jump height is 1.2 times the element height, so an element 100 high rises by 120.
        double offsetY = shapeWrapper.Bounds.Height * 0.2 + shapeWrapper.Bounds.Height;

        // Saved so it can sit first in the group and be restored in OnCompleted.
        _ownerBeforeTransform = Owner.RenderTransform;

        // Create the storyboard to playing.
        var scaleXAnimate = new DoubleAnimationUsingKeyFrames()
        {
            KeyFrames =
            {
                new LinearDoubleKeyFrame(1d, KeyTime.FromTimeSpan(TimeSpan.FromSeconds((OnceTotalSeconds / 8) * 6))),
                new LinearDoubleKeyFrame(1.2, KeyTime.FromTimeSpan(TimeSpan.FromSeconds((OnceTotalSeconds / 8) * 7))),
                new LinearDoubleKeyFrame(1, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(OnceTotalSeconds))),
            }
        };
        // For Medium (0.7 s), both scales hold 1 until 0.525 s, reach 1.2 wide and 0.8 tall at
        // 0.6125 s, and return to 1 at 0.7 s, giving a squash on landing.
        var scaleYAnimate = new DoubleAnimationUsingKeyFrames()
        {
            KeyFrames =
            {
                new LinearDoubleKeyFrame(1d, KeyTime.FromTimeSpan(TimeSpan.FromSeconds((OnceTotalSeconds / 8) * 6))),
                new LinearDoubleKeyFrame(0.8, KeyTime.FromTimeSpan(TimeSpan.FromSeconds((OnceTotalSeconds / 8) * 7))),
                new LinearDoubleKeyFrame(1, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(OnceTotalSeconds))),
            }
        };

        var ty_from = -offsetY;
        var ty_to = 0;
        // Rises to -offsetY by 3/8 of the bounce with an ease-out, falls back to 0 by 6/8 with an
        // ease-in, then rests while the squash plays.
        var translateY = new DoubleAnimationUsingKeyFrames()
        {
            KeyFrames =
            {
                new EasingDoubleKeyFrame(ty_from, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(OnceTotalSeconds / 8 * 3))){ EasingFunction = new QuadraticEase(){EasingMode = EasingMode.EaseOut} },
                new EasingDoubleKeyFrame(ty_to, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(OnceTotalSeconds / 8 * 6))){ EasingFunction = new QuadraticEase(){EasingMode = EasingMode.EaseIn} },
                new LinearDoubleKeyFrame(ty_to, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(OnceTotalSeconds)))
            }
        };

        // Indices 1 and 2 are the scale and translate children added to the group below, and the
        // saved transform is child 0, so changing the order of the adds breaks these paths.
        Storyboard.SetTarget(scaleXAnimate, Owner);
        Storyboard.SetTargetProperty(scaleXAnimate, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(ScaleTransform.ScaleX)"));
        Storyboard.SetTarget(scaleYAnimate, Owner);
        Storyboard.SetTargetProperty(scaleYAnimate, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(ScaleTransform.ScaleY)"));

        Storyboard.SetTarget(translateY, Owner);
        Storyboard.SetTargetProperty(translateY, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[2].(TranslateTransform.Y)"));
        // The inner storyboard carries the repeat count so that each bounce plays whole.
        var bounceStoryboard = new Storyboard()
        {
            RepeatBehavior = new RepeatBehavior(RepeatTimes)
        };
        bounceStoryboard.Children.Clear();
        bounceStoryboard.Children.Add(scaleXAnimate);
        bounceStoryboard.Children.Add(scaleYAnimate);
        bounceStoryboard.Children.Add(translateY);

        CustomStoryboard.Children.Clear();
        CustomStoryboard.Children.Add(bounceStoryboard);

        // Applies to the whole outer timeline: the first 10% speeds up and the last 60% slows
        // down.
        CustomStoryboard.AccelerationRatio = 0.1;
        CustomStoryboard.DecelerationRatio = 0.6;

        var scaleTransform = new ScaleTransform()
        {
            CenterX = center.X,
            CenterY = center.Y,
        };
        var translateTransform = new TranslateTransform();

        var transform = new TransformGroup();
        transform.Children.Add(_ownerBeforeTransform);
        transform.Children.Add(scaleTransform);
        transform.Children.Add(translateTransform);

        Owner.RenderTransform = transform;
    }

    protected override void OnCompleted()
    {
        // Removes any animation on RenderTransform itself so the local value set next is not
        // overridden.
        Owner.BeginAnimation(UIElement.RenderTransformProperty, null);

        // Drops the group with its scale and translation and returns the owner to its transform
        // from before the bounce.
        Owner.RenderTransform = _ownerBeforeTransform;

        base.OnCompleted();
    }
}
