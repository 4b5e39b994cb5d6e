/*
 * Drives a ScrollTransitionEffect whose Scale starts at 0.8 when created and is recomputed from
 * the element's aspect ratio each time the storyboard is built.
 */
using System;
using System.Windows;
using Sytazo.Paint.Animation.Effects.Shaders.Transition;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

public class ScrollEffectAnimation : ElementEffectAnimation
{
    #region 常量

    private const double Scale = 0.8;

    #endregion
    
    #region 构造

    internal ScrollEffectAnimation()
    {
        Initialize();
    }

    /// <inheritdoc />
    public ScrollEffectAnimation(UIElement owner) : base(owner)
    {
        Initialize();
    }

    protected override void InitializeStoryboard()
    {
        // An owner that is not an Element raises ArgumentException before the effect is adjusted.
        if (Owner is not Element element)
        {
            throw new ArgumentException("Owner isn't element!");
        }

        if (TransitionEffect is ScrollTransitionEffect transition)
        {
            // For a 200x100 element, Scale becomes 0.8 x 2 = 1.6; a zero height keeps the
            // base Scale.
            transition.Scale = element.Bounds.Height > 0
                ? Scale * (element.Bounds.Width / element.Bounds.Height)
                : Scale;
        }

        base.InitializeStoryboard();
    }

    private void Initialize()
    {
        // The constant 0.8 here only holds until InitializeStoryboard replaces it with the
        // bounds-based value.
        TransitionEffect = new ScrollTransitionEffect
        {
            Scale = Scale
        };
    }

    #endregion
}
