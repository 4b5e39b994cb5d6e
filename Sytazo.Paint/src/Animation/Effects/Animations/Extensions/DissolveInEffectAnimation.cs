/*
 * Dissolve variant whose progress runs from 1.0 down to 0.0. Both constructors call Initialize
 * after the base constructor has run, so this range replaces whatever the base set.
 */
using System.Windows;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

public class DissolveInEffectAnimation : DissolveEffectAnimation
{
    #region 构造

    internal DissolveInEffectAnimation()
    {
        Initialize();
    }

    /// <inheritdoc />
    public DissolveInEffectAnimation(UIElement owner) : base(owner)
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
