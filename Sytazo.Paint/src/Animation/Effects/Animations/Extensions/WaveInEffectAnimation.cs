/*
 * Wave variant whose progress runs from 1.0 down to 0.0. Initialize writes this after the base
 * constructor in both construction paths.
 */
using System.Windows;
using Sytazo.Paint.Animation.Effects.Shaders.Transition;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

public class WaveInEffectAnimation : WaveEffectAnimation
{
    #region 构造

    internal WaveInEffectAnimation()
    {
        Initialize();
    }

    /// <inheritdoc />
    public WaveInEffectAnimation(UIElement owner) : base(owner)
    {
        Initialize();
    }

    private void Initialize()
    {
        StartProgress = 1.0;
        EndProgress = 0.0;
    }

    #endregion
}
