/*
 * Plays a fade-in and a rotate-in on the same element as one composed animation, whose two
 * children copy its duration and its easing ratios when they are built.
 */
using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

/// <summary>
/// 旋转淡入
/// </summary>
public class RotationFadeInAnimation : ComposedAnimation
{
    /// <summary>
    /// 创建动画的实例
    /// </summary>
    internal RotationFadeInAnimation()
    {
    }

    /// <summary>
    /// 创建动画的实例
    /// </summary>
    public RotationFadeInAnimation(Element owner) : base(owner)
    {
        // Only this constructor builds the children; the parameterless one leaves Children as the
        // base set it.
        Initialize(owner);
    }

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="owner"></param>
    private void Initialize(Element owner)
    {
        // The ratios are set before the children are built because each child copies them, along
        // with Duration, at construction.
        AccelerationRatio = 0.7;
        DecelerationRatio = 0.3;

        var fadeInAnimation = new FadeInAnimation(owner)
        {
            Duration = Duration,
            AccelerationRatio = AccelerationRatio,
            DecelerationRatio = DecelerationRatio,
        };

        var rotationInAnimation = new RotationInAnimation(owner)
        {
            Duration = Duration,
            AccelerationRatio = AccelerationRatio,
            DecelerationRatio = DecelerationRatio,
        };

        // Clearing first keeps the composition to exactly these two children.
        Children.Clear();
        Children.Add(fadeInAnimation);
        Children.Add(rotationInAnimation);
    }
}
