/*
 * Both constructors only chain to the base. Unlike DoubleWipeOutAnimation it never sets Effect, so
 * it keeps the base value.
 */
using System.Windows;

using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

public class DoubleWipeInAnimation : DoubleWipeAnimation
{
    #region 构造

    internal DoubleWipeInAnimation()
    {
    }

    /// <inheritdoc />
    public DoubleWipeInAnimation(UIElement owner) : base(owner)
    {
    }

    #endregion
}
