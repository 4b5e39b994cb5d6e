/*
 * Drives a DownfallTransitionEffect on the owner element and pads the effect area from the
 * element's bounds just before the storyboard is built.
 */
using System;
using System.Windows;
using Sytazo.Paint.Animation.Effects.Shaders.Transition;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

public class DownfallEffectAnimation : ElementEffectAnimation
{
    #region 常量
    
    private const double Padding = 0.5;

    #endregion
    
    #region 构造

    internal DownfallEffectAnimation()
    {
        Initialize();
    }

    /// <inheritdoc />
    public DownfallEffectAnimation(UIElement owner) : base(owner)
    {
        Initialize();
    }

    protected override void InitializeStoryboard()
    {
        if (Owner is not Element element)
        {
            throw new ArgumentException("Owner isn't element!");
        }

        // If TransitionEffect has been replaced by another type, no padding is applied.
        if (TransitionEffect is DownfallTransitionEffect transition)
        {
            // Left and right each get half the width, and the top gets Bounds.Y clamped at 0. A
            // 200-wide element at Y 80 gets 100, 100, 80, 0; at Y -30 the top padding is 0.
            transition.SetPadding(new EffectPadding
            {
                PaddingLeft = Padding * element.Bounds.Width,
                PaddingRight = Padding * element.Bounds.Width,
                PaddingTop = element.Bounds.Y < 0 ? 0.0 : element.Bounds.Y,
                PaddingBottom = 0.0
            });
        }

        base.InitializeStoryboard();
    }

    private void Initialize()
    {
        TransitionEffect = new DownfallTransitionEffect();
    }

    #endregion
}
