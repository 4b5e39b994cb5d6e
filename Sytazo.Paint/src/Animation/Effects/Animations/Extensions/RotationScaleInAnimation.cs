/*
 * A rotation-scale entrance: Effect is fixed to In, and each Begin sets Center to the Location of
 * the element's bounds before the base animation starts.
 */
using System;
using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

/// <summary>
/// 旋转缩放进入
/// </summary>
public class RotationScaleInAnimation : RotationScaleAnimation
{
    /// <summary>
    /// 创建动画的实例
    /// </summary>
    internal RotationScaleInAnimation()
    {
        Initialize();
    }

    /// <summary>
    /// 创建动画的实例
    /// </summary>
    /// <param name="owner"></param>
    public RotationScaleInAnimation(Element owner) : base(owner)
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
        Effect = AnimationEffect.In;
    }
}
