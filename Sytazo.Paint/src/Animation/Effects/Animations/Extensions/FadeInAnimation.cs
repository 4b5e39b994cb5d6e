/*
 * Fade variant that raises opacity from 0 to 1 with AccelerationRatio 1. FadeOutAnimation swaps
 * both the opacity endpoints and the two ratios.
 */
using System.Windows;

using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

public class FadeInAnimation : FadeAnimation
{
    #region 构造

    internal FadeInAnimation()
    {
        Initialize();
    }

    /// <inheritdoc />
    public FadeInAnimation(UIElement owner) : base(owner)
    {
        Initialize();
    }

    private void Initialize()
    {
        StartOpacity = 0;
        EndOpacity = 1;

        AccelerationRatio = 1;
        DecelerationRatio = 0;
    }

    #endregion
}
