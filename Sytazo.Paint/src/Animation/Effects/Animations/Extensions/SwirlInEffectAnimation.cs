/*
 * Swirl variant that plays progress in reverse, from 1.0 to 0.0. Initialize is called in both
 * constructors after the base one.
 */
using System.Windows;
using Sytazo.Paint.Animation.Effects.Shaders.Transition;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

public class SwirlInEffectAnimation : SwirlEffectAnimation
{
    #region 构造

    internal SwirlInEffectAnimation()
    {
        Initialize();
    }

    /// <inheritdoc />
    public SwirlInEffectAnimation(UIElement owner) : base(owner)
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
