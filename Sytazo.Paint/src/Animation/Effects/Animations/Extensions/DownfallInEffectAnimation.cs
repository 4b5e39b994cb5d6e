/*
 * Downfall variant whose progress runs from 0.0 up to 2.0. Initialize runs after the base
 * constructor, so these values replace any range set there.
 */
using System.Windows;
using Sytazo.Paint.Animation.Effects.Shaders.Transition;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

public class DownfallInEffectAnimation : DownfallEffectAnimation
{
    #region 构造

    internal DownfallInEffectAnimation()
    {
        Initialize();
    }

    /// <inheritdoc />
    public DownfallInEffectAnimation(UIElement owner) : base(owner)
    {
        Initialize();
    }

    private void Initialize()
    {
        StartProgress = 0.0;
        EndProgress = 2.0;
    }

    #endregion
}
