/*
 * Pairs the picture's load-time size with the requested target size, so the crop-to-shape parser
 * can rescale stored shape paths between them.
 */
using System.Windows;

namespace Sytazo.Paint.Features.Elements.Images;

internal class PictureCropToShapeSizeInfo
{
    private readonly Size _sourceSize;
    private readonly Size _targetSize;

    public PictureCropToShapeSizeInfo(Size sourceSize, Size targetSize)
    {
        _sourceSize = sourceSize;
        _targetSize = targetSize;
    }

    public Size SourceSize => _sourceSize;

    public Size TargetSize => _targetSize;
}
