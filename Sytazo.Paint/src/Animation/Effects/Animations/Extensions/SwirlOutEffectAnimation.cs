/*
 * Both constructors only chain to the swirl base, leaving its effect and progress range untouched.
 */
using System.Windows;
using Sytazo.Paint.Animation.Effects.Shaders.Transition;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

public class SwirlOutEffectAnimation : SwirlEffectAnimation
{
    #region 构造

    internal SwirlOutEffectAnimation()
    {
    }

    /// <inheritdoc />
    public SwirlOutEffectAnimation(UIElement owner) : base(owner)
    {
    }

    #endregion
}
