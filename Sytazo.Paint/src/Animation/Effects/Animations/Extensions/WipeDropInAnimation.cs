/*
 * Runs a diagonal wipe-in and a drop on the same element as one composed animation. Initialize
 * sets the default timing and a bouncing ease, builds the two child animations, copies shared
 * settings into them and replaces the child list with just these two. After that, every property
 * change on the composition copies its Duration to both children and its EasingFunction to the
 * drop again. The internal constructor skips Initialize, so both children stay null and the sync
 * helpers do nothing.
 */
using System;
using System.ComponentModel;
using System.Windows.Media.Animation;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;


public class WipeDropInAnimation : ComposedAnimation {
    internal WipeDropInAnimation() {
    }

    public WipeDropInAnimation(Element owner) : base(owner) {
        Initialize(owner);
    }

    /// <summary>
    /// The children copy AccelerationRatio and DecelerationRatio only here, so later changes to
    /// those two ratios reach neither child.
    /// </summary>
    private void Initialize(Element owner) {
        // A default value
        AccelerationRatio = 0.3;
        DecelerationRatio = 0.7;
        EasingFunction = new BounceEase() {
            EasingMode = EasingMode.EaseOut,
            Bounces = 3,
            Bounciness = 3
        };
        wipeInAnimation = new DiagonalWipeInAnimation(owner) {
            Orientation = AnimationOrientation.LeftTopToRightBottom,
            AccelerationRatio = AccelerationRatio,
            DecelerationRatio = DecelerationRatio
        };
        dropAnimation = new DropAnimation(owner) {
            AccelerationRatio = AccelerationRatio,
            DecelerationRatio = DecelerationRatio
        };
        // SetDuration and SetEasingFunction need both fields assigned first, because each returns
        // early while a child is still null.
        SetDuration();
        SetEasingFunction();
        // Clearing first leaves exactly the wipe and the drop as children.
        Children.Clear();
        Children.Add(wipeInAnimation);
        Children.Add(dropAnimation);
    }

    private void SetDuration() {
        if (dropAnimation == null || wipeInAnimation == null) return;
        // 需要保证 dropAnimation 和 _wipeAnimation 同时结束，所以两者都使用完整时长。
        dropAnimation.Duration = Duration;
        wipeInAnimation.Duration = Duration;
    }

    /// <summary>
    /// Only the drop gets the composition's easing, so the bounce acts on the drop while the wipe
    /// keeps its own easing.
    /// </summary>
    private void SetEasingFunction() {
        if (dropAnimation == null) return;
        dropAnimation.EasingFunction = EasingFunction;
    }

    /// <summary>
    /// After base handling, every property change re-syncs the children, whichever property
    /// changed.
    /// </summary>
    protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e) {
        base.OnPropertyChanged(sender, e);
        SetDuration();
        SetEasingFunction();
    }

    private DropAnimation dropAnimation;
    private DiagonalWipeInAnimation wipeInAnimation;
}
