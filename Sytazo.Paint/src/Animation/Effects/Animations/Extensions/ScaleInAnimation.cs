/*
 * Grows an element from zero to full size about the center of its transformed bounds, with all of
 * the motion decelerating.
 */
using System;
using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;
using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

/// <summary>
/// 缩放进入
/// </summary>
public class ScaleInAnimation : ScaleAnimation
{
    /// <summary>
    /// 创建动画的实例
    /// </summary>
    internal ScaleInAnimation()
    {
        Initialize();
    }

    /// <summary>
    /// 创建动画的实例
    /// </summary>
    public ScaleInAnimation(Element owner) : base(owner)
    {
        Initialize();
    }

    /// <inheritdoc />
    protected override void InitializeStoryboard()
    {
        if (Owner is not Element element)
        {
            throw new ArgumentException("Owner isn't element!");
        }
        // Computed when the storyboard is built rather than at construction, so a move or resize
        // is reflected; transformed bounds keep the pivot on the element as drawn.
        ScaleCenter = Geometry2D.Center(element.TransformedBounds());
        base.InitializeStoryboard();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    private void Initialize()
    {
        // Scale 0 to 1 with DecelerationRatio 1: the growth starts fast and eases into full size.
        StartScale = new Size(0, 0);
        EndScale = new Size(1, 1);
        DecelerationRatio = 1;
    }
}
