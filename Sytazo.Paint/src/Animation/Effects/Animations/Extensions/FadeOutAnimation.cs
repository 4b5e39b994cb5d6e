/*
 * Fade variant that lowers opacity from 1 to 0 with DecelerationRatio 1, mirroring
 * FadeInAnimation. The values are set after the base constructor has run.
 */
using System.Windows;

using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

public class FadeOutAnimation : FadeAnimation
{
    #region 构造

    internal FadeOutAnimation()
    {
        Initialize();
    }

    /// <inheritdoc />
    public FadeOutAnimation(UIElement owner) : base(owner)
    {
        Initialize();
    }

    private void Initialize()
    {
        StartOpacity = 1;
        EndOpacity = 0;

        AccelerationRatio = 0;
        DecelerationRatio = 1;
    }

    #endregion
}
