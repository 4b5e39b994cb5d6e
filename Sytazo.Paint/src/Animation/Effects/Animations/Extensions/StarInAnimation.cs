/*
 * A star-shaped entrance that speeds up throughout and, each time its storyboard is built, sets
 * the star's final size from the element's rendered size.
 */
using System;
using System.Windows;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

/// <summary>
/// 星形进入
/// </summary>
public class StarInAnimation : StarAnimation
{
    /// <summary>
    /// 创建动画的实例
    /// </summary>
    internal StarInAnimation()
    {
        Initialize();
    }

    /// <summary>
    /// 创建动画的实例
    /// </summary>
    public StarInAnimation(UIElement owner) : base(owner)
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
            // The larger side gives a square, so a 200 by 80 element yields a 200 by 200 end size.
            // An owner that is not a FrameworkElement keeps its previous EndSize.
            double size = Math.Max(actualWidth, actualHeight);
            // The WPF Size is cast to the storage Size type that EndSize holds.
            EndSize = (Sytazo.Storage.Standard.Size)new System.Windows.Size(size, size);
        }
        base.InitializeStoryboard();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    private void Initialize()
    {
        // AccelerationRatio 1 and DecelerationRatio 0: the star starts slowly and speeds up.
        AccelerationRatio = 1;
        DecelerationRatio = 0;
    }
}
