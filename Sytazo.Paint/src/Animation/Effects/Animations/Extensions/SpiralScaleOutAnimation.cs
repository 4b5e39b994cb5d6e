/*
 * A spiral exit: the element follows the entrance spiral traced backward, from 0,0 out to its far
 * end, while it scales from 1 to 0 and accelerates throughout. Both constructors apply the same
 * settings.
 */
using System.Windows;
using System.Windows.Media.Animation;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

/// <summary>
/// 螺旋退出
/// </summary>
public class SpiralScaleOutAnimation : SpiralScaleAnimation
{
    /// <summary>
    /// 螺旋路径
    /// </summary>
    private const string SpiralPath = "M0,0Q0,-50,-50,-50C-100,-50 -150,0 -150,50 -150,100 -100,200 50,200 150,200 300,150 300,-50 300,-200 150,-300 -150,-300 -400,-300 -1250,-100 -1250,50";

    /// <summary>
    /// 创建动画的实例
    /// </summary>
    public SpiralScaleOutAnimation()
    {
        // Scale shrinks 1 to 0 and AccelerationRatio 1 makes the motion gather speed as it leaves.
        StartScale = new Size(1, 1);
        EndScale = new Size(0, 0);
        AccelerationRatio = 1;
        DecelerationRatio = 0;
        // The base constructor already ran Initialize with its field still unset, so this call
        // installs the reversed spiral used by every later build.
        Initialize(SpiralPath);
    }

    /// <summary>
    /// 创建动画的实例
    /// </summary>
    /// <param name="owner"></param>
    public SpiralScaleOutAnimation(UIElement owner) : base(owner)
    {
        StartScale = new Size(1, 1);
        EndScale = new Size(0, 0);
        AccelerationRatio = 1;
        DecelerationRatio = 0;
        Initialize(SpiralPath);
    }
}
