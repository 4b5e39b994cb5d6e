/*
 * Fireworks variant whose progress runs from 0.0 up to 1.6. Initialize sets this after the base
 * constructor has installed the transition effect.
 */
using System.Windows;
using Sytazo.Paint.Animation.Effects.Shaders.Transition;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

public class FireWorksInEffectAnimation : FireWorksEffectAnimation
{
    #region 构造

    internal FireWorksInEffectAnimation()
    {
        Initialize();
    }

    /// <inheritdoc />
    public FireWorksInEffectAnimation(UIElement owner) : base(owner)
    {
        Initialize();
    }

    private void Initialize()
    {
        StartProgress = 0.0;
        EndProgress = 1.6;
    }

    #endregion
}
