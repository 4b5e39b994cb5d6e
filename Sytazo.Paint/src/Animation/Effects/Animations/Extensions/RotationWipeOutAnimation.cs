using System.Windows;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

/// <summary>
/// 旋转擦除退出
/// </summary>
public class RotationWipeOutAnimation : RotationWipeAnimaiton
{
    /// <summary>
    /// 创建动画的实例
    /// </summary>
    internal RotationWipeOutAnimation()
    {
        Initialize();
    }

    /// <summary>
    /// 创建动画的实例
    /// </summary>
    /// <param name="owner"></param>
    public RotationWipeOutAnimation(UIElement owner) : base(owner)
    {
        Initialize();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    private void Initialize()
    {
        // Only the exit direction differs from the base; the entrance variant keeps the base
        // default.
        Effect = AnimationEffect.Out;
    }
}
