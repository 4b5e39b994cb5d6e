/*
 * Holds what an image control needs to draw its bitmap: the bitmap's native and display pixel
 * sizes, transforms to the root, DPI scale and the device-snapped bounds it was laid out in.
 * Render draws into the stored snapped bounds, while RenderInto first shifts their width and
 * height by how far a new render size differs from the stored RenderSize. Both then go through
 * RenderCore, which picks between guideline-aligned drawing and plain drawing at the origin. The
 * shared Invisible package has no bitmap, zero display and render sizes and an identity transform.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using Sytazo.Windows.Media.FlexibleImageModels;

namespace Sytazo.Windows.Media;

/// <summary>渲染包。</summary>
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
internal class FlexibleImageRenderPackage
{
  public required FlexibleImageRenderType RenderedType { get; init; }

  public required PixelSize BitmapNativeSize { get; init; }

  /// <summary>若图像很小，其实无优化必要。</summary>
  public bool IsBitmapTooSmallToOptimize => BitmapNativeSize is { Width: <= 128, Height: <= 128 };

  public required Matrix FastTransformToRoot { get; init; }

  public required Matrix TransformToRoot { get; init; }

  public required bool SnapsToDevicePixels { get; init; }

  public required PixelSize DisplaySize { get; init; }

  public required VisualPreciseRect SnappedBounds { get; init; }

  public required VisualPreciseSize RenderSize { get; init; }

  public required double DpiScale { get; init; }

  public BitmapSource? Bitmap { get; init; }

  /// <summary>不可见的渲染包。</summary>
  public static FlexibleImageRenderPackage Invisible { get; } = new()
  {
      RenderedType = FlexibleImageRenderType.Invisible,
      BitmapNativeSize = new PixelSize(1, 1),
      FastTransformToRoot = Matrix.Identity,
      TransformToRoot = Matrix.Identity,
      SnapsToDevicePixels = true,
      DisplaySize = new PixelSize(0, 0),
      SnappedBounds = new VisualPreciseRect(0, 0, 0, 0),
      RenderSize = new VisualPreciseSize(0, 0),
      DpiScale = 1
  };

  /// <summary>
  ///   渲染图像。
  /// </summary>
  /// <param name="drawingContext"></param>
  internal void Render(DrawingContext drawingContext)
  {
    RenderCore(drawingContext, SnappedBounds);
  }

  /// <summary>
  ///   渲染图像。
  /// </summary>
  /// <param name="drawingContext"></param>
  internal void RenderInto(DrawingContext drawingContext, VisualPreciseSize renderSize)
  {
    // Only the size changes, the position is kept: with RenderSize 100x50, renderSize 120x50 and
    // SnappedBounds (2, 3, 100.4, 50), the bounds become (2, 3, 120.4, 50).
    var deltaWidth  = renderSize.Width - RenderSize.Width;
    var deltaHeight = renderSize.Height - RenderSize.Height;
    var bounds = new VisualPreciseRect(
        SnappedBounds.X,
        SnappedBounds.Y,
        SnappedBounds.Width + deltaWidth,
        SnappedBounds.Height + deltaHeight
    );
    RenderCore(drawingContext, bounds);
  }

  private void RenderCore(DrawingContext drawingContext, VisualPreciseRect snappedBounds)
  {
    if (SnapsToDevicePixels)
    {
      var rect  = snappedBounds.DangerousToRect();
      // Guidelines on the left, right, top and bottom edges make WPF align those edges to device
      // pixels, so the bitmap is not blurred across pixel boundaries.
      var guiGl = new GuidelineSet(
          new[] { rect.X, rect.X + rect.Width },
          new[] { rect.Y, rect.Y + rect.Height }
      );
      drawingContext.PushGuidelineSet(guiGl);
      drawingContext.DrawImage(Bitmap, rect);
      // Pops the guideline set pushed above, so it does not apply to anything drawn after this
      // image.
      drawingContext.Pop();
      return;
    }
    // Without snapping, the X and Y of the bounds are ignored and the image is drawn from the
    // origin at the bounds' size.
    drawingContext.DrawImage(Bitmap, new Rect(0, 0, snappedBounds.Width, snappedBounds.Height));
  }
}
