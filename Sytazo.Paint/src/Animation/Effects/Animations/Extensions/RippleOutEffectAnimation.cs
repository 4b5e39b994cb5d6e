/*
 * Adds nothing to the ripple base: both constructors only chain, so progress keeps the base range.
 */
using System.Windows;
using Sytazo.Paint.Animation.Effects.Shaders.Transition;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

public class RippleOutEffectAnimation : RippleEffectAnimation
{
    #region 构造

    internal RippleOutEffectAnimation()
    {
    }

    /// <inheritdoc />
    public RippleOutEffectAnimation(UIElement owner) : base(owner)
    {
    }

    #endregion
}
