/*
 * Routed event arguments with no data of their own; each constructor only forwards the optional
 * routed event and source to RoutedEventArgs.
 */
using System.Runtime.InteropServices;
using System.Windows;

namespace Sytazo.Windows.Media;

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
internal class ImageReloadedEventArgs : RoutedEventArgs
{
  /// <inheritdoc />
  public ImageReloadedEventArgs()
  {
  }

  /// <inheritdoc />
  public ImageReloadedEventArgs(RoutedEvent routedEvent)
    : base(routedEvent)
  {
  }

  /// <inheritdoc />
  public ImageReloadedEventArgs(RoutedEvent routedEvent, object source)
    : base(routedEvent, source)
  {
  }
}
