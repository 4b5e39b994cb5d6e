/*
 * A rotation-scale exit: Effect is fixed to Out, and each Begin sets Center to the Location of the
 * element's bounds before the base animation starts.
 */
using System;
using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

/// <summary>
/// 旋转缩放退出
/// </summary>
public class RotationScaleOutAnimation : RotationScaleAnimation
{
    /// <summary>
    /// 创建动画的实例
    /// </summary>
    internal RotationScaleOutAnimation()
    {
        Initialize();
    }

    /// <summary>
    /// 创建动画的实例
    /// </summary>
    /// <param name="owner"></param>
    public RotationScaleOutAnimation(Element owner) : base(owner)
    {
        Initialize();
    }

    /// <inheritdoc />
    public override void Begin()
    {
        // With no owner there is nothing to animate, so Begin returns without starting; an owner
        // that is not an Element throws instead.
        if (Owner is null)
        {
            return;
        }

        /// 获取位置
        if (Owner is not Element element)
        {
            throw new ArgumentException("Owner isn't element!");
        }
        // Read on every Begin, so a move since construction is picked up.
        Center = element.Bounds.Location;
        base.Begin();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    private void Initialize()
    {
        Effect = AnimationEffect.Out;
    }
}
