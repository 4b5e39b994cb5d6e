/*
 * A spiral entrance: the element follows a fixed path that winds inward and ends at 0,0, while it
 * scales from 0 to 1 and decelerates throughout. Both constructors apply the same settings.
 */
using System.Windows;
using System.Windows.Media.Animation;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

/// <summary>
/// 螺旋进入
/// </summary>
public class SpiralScaleInAnimation : SpiralScaleAnimation
{
    // 螺旋线
    private const string SpiralPath = "M-1250,50C-1250,-100 -400,-300 -150,-300 150,-300 300,-200 300,-50 300,150 150,200 50,200 -100,200 -150,100 -150,50 -150,0 -100,-50 -50,-50Q0,-50,0,0";

    /// <summary>
    /// 创建动画的实例
    /// </summary>
    public SpiralScaleInAnimation()
    {
        // Scale grows 0 to 1 and DecelerationRatio 1 makes the motion settle into place.
        StartScale = new Size(0, 0);
        EndScale = new Size(1, 1);
        AccelerationRatio = 0;
        DecelerationRatio = 1;
        // The base constructor already ran Initialize with its field still unset, so this call
        // installs the spiral; InitializeStoryboard applies it again before each build.
        Initialize(SpiralPath);
    }

    /// <summary>
    /// 创建动画的实例
    /// </summary>
    /// <param name="owner"></param>
    public SpiralScaleInAnimation(UIElement owner) : base(owner)
    {
        StartScale = new Size(0, 0);
        EndScale = new Size(1, 1);
        AccelerationRatio = 0;
        DecelerationRatio = 1;
        Initialize(SpiralPath);
    }
}
