/*
 * Only chains to the base constructors, keeping the base progress range, while the In variant
 * overrides it to 1.0 to 0.0.
 */
using System.Windows;
using Sytazo.Paint.Animation.Effects.Shaders.Transition;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

public class RandomizedLinesOutEffectAnimation : RandomizedLinesEffectAnimation
{
    #region 构造

    internal RandomizedLinesOutEffectAnimation()
    {
    }

    /// <inheritdoc />
    public RandomizedLinesOutEffectAnimation(UIElement owner) : base(owner)
    {
    }

    #endregion
}
