namespace Sytazo.Paint.Animation.Effects.Animations;

/// <summary>
/// 动画标记
/// </summary>
public interface IAnimationAnnotation
{
    /// <summary>
    /// 是否支持预览
    /// </summary>
    bool IsSupportPreview { get; }
}
