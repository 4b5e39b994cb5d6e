/*
 * Both constructors only chain to the base, so this dissolve keeps the base's progress range and
 * behaviour unchanged.
 */
using System.Windows;

using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

public class DissolveOutEffectAnimation : DissolveEffectAnimation
{
    #region 构造

    internal DissolveOutEffectAnimation()
    {
    }

    /// <inheritdoc />
    public DissolveOutEffectAnimation(UIElement owner) : base(owner)
    {
    }

    #endregion
}
