/*
 * Ripple variant that runs progress from 1.0 down to 0.0. Both constructors call Initialize after
 * the base constructor, so these values win.
 */
using System.Windows;
using Sytazo.Paint.Animation.Effects.Shaders.Transition;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

public class RippleInEffectAnimation : RippleEffectAnimation
{
    #region 构造

    internal RippleInEffectAnimation()
    {
        Initialize();
    }

    /// <inheritdoc />
    public RippleInEffectAnimation(UIElement owner) : base(owner)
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
