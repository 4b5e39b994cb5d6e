namespace Sytazo.Windows.Media.FlexibleImageModels;

/// <summary>
///   以整数像素表示的尺寸。
/// </summary>
public readonly record struct PixelSize(int Width, int Height);

/// <summary>
///   以 WPF 单位表示、不做舍入的精确尺寸。
/// </summary>
public readonly record struct VisualPreciseSize(double Width, double Height);

/// <summary>
///   以 WPF 单位表示、不做舍入的精确矩形；宽高可以为负，因此转换为 <see cref="Rect" /> 可能抛出异常。
/// </summary>
public readonly record struct VisualPreciseRect(double X, double Y, double Width, double Height)
{
  /// <summary>
  ///   转换为 <see cref="Rect" />；宽或高为负时抛出 <see cref="ArgumentException" />。
  /// </summary>
  public Rect DangerousToRect() => new(X, Y, Width, Height);
}

/// <summary>
///   图像渲染的方式。
/// </summary>
public enum FlexibleImageRenderType
{
  /// <summary>不可见，不渲染。</summary>
  Invisible,

  /// <summary>按显示尺寸解码后渲染。</summary>
  Display,

  /// <summary>按原始尺寸渲染。</summary>
  Natural,
}

/// <summary>
///   图像渲染轨迹中的步骤。
/// </summary>
public enum FlexibleImageRenderTraceStep
{
  /// <summary>文件名改变。</summary>
  FileNameChanged,

  /// <summary>布局尺寸改变。</summary>
  SizeChanged,

  /// <summary>重新加载。</summary>
  Reloading,

  /// <summary>渲染。</summary>
  Render,
}
