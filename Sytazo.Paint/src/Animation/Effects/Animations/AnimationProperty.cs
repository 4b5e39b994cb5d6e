namespace Sytazo.Paint.Animation.Effects.Animations;

/// <summary>
/// 动画属性的种类枚举
/// </summary>
public enum AnimationProperty
{
    /// <summary>
    /// 频率
    /// </summary>
    Frequency,
    /// <summary>
    /// 震幅
    /// </summary>
    Magnitude,
    /// <summary>
    /// 方向
    /// </summary>
    Orientation,
    /// <summary>
    /// 水平方向
    /// </summary>
    HorizontalOrientation,
    /// <summary>
    /// 方向
    /// </summary>
    Direction,
    /// <summary>
    /// 旋转角度数
    /// </summary>
    RotationAngle,
    /// <summary>
    /// 旋转中心
    /// </summary>
    RotationCenter,

    /// <summary>
    /// 缩放比例
    /// </summary>
    ZoomScale,

    /// <summary>
    /// 透明度
    /// </summary>
    Transparency,

    /// <summary>
    /// 动画顺序
    /// </summary>
    Sequence,
}
