/*
 * Routed event arguments that carry how an image is to be reloaded and a DPI scale factor. Both
 * are required, so callers must set them in the object initializer, and the value given for Scale
 * replaces its default of 1.
 */
using System.Runtime.InteropServices;
using System.Windows;

namespace Sytazo.Windows.Media;

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
internal class ImageReloadingEventArgs : RoutedEventArgs
{
  /// <summary>
  ///   图像重载方式。
  /// </summary>
  internal required ReloadMode ReloadMode { get; init; }

  /// <summary>
  ///   DPI 缩放因子。
  /// </summary>
  internal required double Scale { get; init; } = 1;

  /// <inheritdoc />
  public ImageReloadingEventArgs()
  {
  }

  /// <inheritdoc />
  public ImageReloadingEventArgs(RoutedEvent routedEvent)
    : base(routedEvent)
  {
  }

  /// <inheritdoc />
  public ImageReloadingEventArgs(RoutedEvent routedEvent, object source)
    : base(routedEvent, source)
  {
  }
}
