using System.Runtime.InteropServices;

namespace Sytazo.Windows.Media;

/// <summary>
///   表示应用程序中所有图像控件的内存使用情况。
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public readonly record struct FlexibleImageMemoryUsage
{
  /// <summary>
  ///   应用程序中图像控件的数量。
  /// </summary>
  public required int ImageCount { get; init; }

  /// <summary>依然存活的位图对象的数量，包括无引用但还未被垃圾回收的。</summary>
  public required int BitmapCount { get; init; }

  /// <summary>
  ///   图像控件当前使用的位图像素数量。
  /// </summary>
  public required long BitmapPixelCount { get; init; }

  /// <summary>
  /// 已渲染的像素数量。
  /// </summary>
  public required long RenderedPixelCount { get; init; }
}
