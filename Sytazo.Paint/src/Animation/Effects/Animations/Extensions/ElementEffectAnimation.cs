/*
 * Effect animation that applies its effect to the owner's child visual rather than the owner
 * itself, and resolves that visual again each time the storyboard is built.
 */
using System;
using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

public class ElementEffectAnimation : EffectAnimation
{
     #region 构造

    protected ElementEffectAnimation(UIElement owner) : base(owner)
    {
    }

    public ElementEffectAnimation()
    {
    }

    protected override void InitializeStoryboard()
    {
        // Only Element owners are accepted; any other owner raises ArgumentException before
        // EffectElement is touched.
        if (Owner is not Element element)
        {
            throw new ArgumentException("Owner isn't element!");
        }

        EffectElement = (UIElement)element.GetChildrenVisual();
        
        base.InitializeStoryboard();
    }

    #endregion
}
