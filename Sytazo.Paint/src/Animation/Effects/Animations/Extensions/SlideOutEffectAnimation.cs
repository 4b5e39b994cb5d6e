/*
 * Both constructors run Initialize after any base setup, so the exit direction and easing ratios
 * are set whichever constructor is used.
 */
using System.Windows;
using Sytazo.Paint.Animation.Effects.Shaders;
using Sytazo.Paint.Animation.Effects.Shaders.Transition;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

/// <summary>
/// Exit slide that decelerates the whole way, mirroring the entrance variant.
/// </summary>
public class SlideOutEffectAnimation : SlideEffectAnimation
{
    #region 构造

    /// <summary>
    /// This constructor passes no owner to the base but still applies the same exit settings.
    /// </summary>
    internal SlideOutEffectAnimation()
    {
        Initialize();
    }

    /// <inheritdoc />
    public SlideOutEffectAnimation(UIElement onwer) : base(onwer)
    {
        Initialize();
    }
    
    private void Initialize()
    {
        Effect = AnimationEffect.Out;

        AccelerationRatio = 0;
        DecelerationRatio = 1;
    }
    #endregion
}
