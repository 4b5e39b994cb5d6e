/*
 * Drives a FireWorksTransitionEffect. Before the storyboard is built, it pads the effect area into
 * a square whose side is twice the element's longer side.
 */
using System;
using System.Windows;
using Sytazo.Paint.Animation.Effects.Shaders.Transition;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

public class FireWorksEffectAnimation : ElementEffectAnimation
{
    #region 常量

    private const double Scale = 2;

    #endregion
    
    #region 构造

    internal FireWorksEffectAnimation()
    {
        Initialize();
    }

    /// <inheritdoc />
    public FireWorksEffectAnimation(UIElement owner) : base(owner)
    {
        Initialize();
    }

    protected override void InitializeStoryboard()
    {
        if (Owner is not Element element)
        {
            throw new ArgumentException("Owner isn't element!");
        }

        // If TransitionEffect has been replaced by another type, the padding step is skipped.
        if (TransitionEffect is FireWorksTransitionEffect transition)
        {
            // For a 200x100 element, wid is 400. That gives 100 padding left and right and 150 top
            // and bottom, so the padded area is 400x400 and centred on the element.
            var wid = Math.Max(element.Bounds.Width, element.Bounds.Height) * Scale;
            var paddingHor = (wid - element.Bounds.Width) / 2;
            var paddingVer = (wid - element.Bounds.Height) / 2;

            transition.SetPadding(new EffectPadding
            {
                PaddingLeft = paddingHor,
                PaddingRight = paddingHor,
                PaddingTop = paddingVer,
                PaddingBottom = paddingVer
            });
        }

        base.InitializeStoryboard();
    }

    private void Initialize()
    {
        TransitionEffect = new FireWorksTransitionEffect();
    }

    #endregion
}
