namespace Sytazo.Paint.Animation.Effects.Particles;

/// <summary>
/// 表示圆形粒子的类型
/// </summary>
public enum CircleType
{
    /// <summary>
    /// 环行
    /// </summary>
    Ring,

    /// <summary>
    /// 放射性扩散
    /// </summary>
    RadialSpread,

    /// <summary>
    /// 中心向内扩散
    /// </summary>
    CentralInward
}
