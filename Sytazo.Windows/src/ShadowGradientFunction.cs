namespace Sytazo.Windows;

/// <summary>
/// 阴影从内向外衰减的曲线。
/// </summary>
public enum ShadowGradientFunction
{
  /// <summary>线性。</summary>
  Liear,

  /// <summary>二次。</summary>
  Quadratic,

  /// <summary>三次。</summary>
  Cubic,

  /// <summary>正弦。</summary>
  Sine,
}
