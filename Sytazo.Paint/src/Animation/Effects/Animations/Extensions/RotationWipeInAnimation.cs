using System.Windows;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

/// <summary>
/// 旋转擦除进入
/// </summary>
public class RotationWipeInAnimation : RotationWipeAnimaiton
{
    /// <summary>
    /// 创建动画的实例
    /// </summary>
    internal RotationWipeInAnimation()
    {
    }

    /// <summary>
    /// 创建动画的实例
    /// </summary>
    /// <param name="owner"></param>
    public RotationWipeInAnimation(UIElement owner) : base(owner)
    {
    }
}
