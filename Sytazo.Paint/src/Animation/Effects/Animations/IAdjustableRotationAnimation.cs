using System.Windows;

namespace Sytazo.Paint.Animation.Effects.Animations;

/// <summary>
/// 可调整旋转动画参数的动画
/// </summary>
public interface IAdjustableRotationAnimation
{
    /// <summary>
    /// 可调整的旋转中心
    /// </summary>
    Point AdjustableRotationCenter { get; set; }
    /// <summary>
    /// 可调整的旋转角度
    /// </summary>
    double AdjustableRotationAngle { get; }
}
