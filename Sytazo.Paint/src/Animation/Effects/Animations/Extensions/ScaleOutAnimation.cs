/*
 * Shrinks an element from full size to zero about the center of its transformed bounds, with all
 * of the motion accelerating.
 */
using System;
using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;
using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

/// <summary>
/// 缩放退出
/// </summary>
public class ScaleOutAnimation : ScaleAnimation
{
    /// <summary>
    /// 创建动画的实例
    /// </summary>
    internal ScaleOutAnimation()
    {
        Initialize();
    }

    /// <summary>
    /// 创建动画的实例
    /// </summary>
    public ScaleOutAnimation(UIElement owner) : base(owner)
    {
        // The constructor accepts any UIElement, but InitializeStoryboard throws unless the owner
        // is an Element.
        Initialize();
    }

    /// <inheritdoc />
    protected override void InitializeStoryboard()
    {
        if (Owner is not Element element)
        {
            throw new ArgumentException("Owner isn't element!");
        }
        // Computed when the storyboard is built, so a move or resize since construction is
        // reflected.
        ScaleCenter = Geometry2D.Center(element.TransformedBounds());
        base.InitializeStoryboard();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    private void Initialize()
    {
        // Scale 1 to 0 with AccelerationRatio 1: the shrink starts slowly and speeds up as the
        // element vanishes.
        StartScale = new Size(1, 1);
        EndScale = new Size(0, 0);
        AccelerationRatio = 1;
    }
}
