/*
 * Only chains to the wave base constructors; no progress or effect settings are changed here.
 */
using System.Windows;
using Sytazo.Paint.Animation.Effects.Shaders.Transition;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

public class WaveOutEffectAnimation : WaveEffectAnimation
{
    #region 构造

    internal WaveOutEffectAnimation()
    {
    }

    /// <inheritdoc />
    public WaveOutEffectAnimation(UIElement owner) : base(owner)
    {
    }

    #endregion
}
