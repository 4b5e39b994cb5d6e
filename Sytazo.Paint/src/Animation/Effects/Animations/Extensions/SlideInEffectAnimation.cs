/*
 * Slide variant marked as an entrance through Effect. It uses AccelerationRatio 1 and
 * DecelerationRatio 0, the same ratios as FadeInAnimation, and both constructors set them after
 * the base runs.
 */
using System.Windows;
using Sytazo.Paint.Animation.Effects.Shaders;
using Sytazo.Paint.Animation.Effects.Shaders.Transition;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

public class SlideInEffectAnimation : SlideEffectAnimation
{
    #region 构造

    internal SlideInEffectAnimation()
    {
        Initialize();
    }

    /// <inheritdoc />
    public SlideInEffectAnimation(UIElement onwer) : base(onwer)
    {
        Initialize();
    }

    private void Initialize()
    {
        Effect = AnimationEffect.In;

        AccelerationRatio = 1;
        DecelerationRatio = 0;
    }

    #endregion
}
