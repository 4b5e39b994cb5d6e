/*
 * A star-shaped exit that slows down throughout. Each time its storyboard is built, it starts the
 * star at the element's rendered size and shrinks it to nothing.
 */
using System;
using System.Windows;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

/// <summary>
/// 星形退出
/// </summary>
public class StarOutAnimation : StarAnimation
{
    /// <summary>
    /// 创建动画的实例
    /// </summary>
    internal StarOutAnimation()
    {
        Initialize();
    }

    /// <summary>
    /// 创建动画的实例
    /// </summary>
    public StarOutAnimation(UIElement owner) : base(owner)
    {
        Initialize();
    }

    /// <inheritdoc />
    protected override void InitializeStoryboard()
    {
        /// 星形动画中使用的半径，与渲染内容无关，因此需要通过计算得到需要渲染的星形的大小。
        if (Owner is FrameworkElement frameworkElement)
        {
            double actualWidth = frameworkElement.ActualWidth;
            double actualHeight = frameworkElement.ActualHeight;
            // The larger side gives a square, so a 200 by 80 element starts at 200 by 200. An
            // owner that is not a FrameworkElement keeps its previous StartSize.
            double size = Math.Max(actualWidth, actualHeight);
            StartSize = (Sytazo.Storage.Standard.Size)new System.Windows.Size(size, size);
        }
        // Set outside the check, so the star always closes to zero, whatever the owner type.
        EndSize = (Sytazo.Storage.Standard.Size)new System.Windows.Size(0, 0);
        base.InitializeStoryboard();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    private void Initialize()
    {
        // AccelerationRatio 0 and DecelerationRatio 1: the star shrinks fast at first, then eases
        // to its end.
        AccelerationRatio = 0;
        DecelerationRatio = 1;
    }
}
