/*
 * Installs a StacksTransitionEffect and otherwise relies on ElementEffectAnimation, which aims the
 * effect at the owner's child visual. No padding or scale is adjusted.
 */
using System.Windows;
using Sytazo.Paint.Animation.Effects.Shaders.Transition;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

public class StacksEffectAnimation : ElementEffectAnimation
{
    #region 构造

    internal StacksEffectAnimation()
    {
        Initialize();
    }

    /// <inheritdoc />
    public StacksEffectAnimation(UIElement owner) : base(owner)
    {
        Initialize();
    }

    private void Initialize()
    {
        TransitionEffect = new StacksTransitionEffect();
    }

    #endregion
}
