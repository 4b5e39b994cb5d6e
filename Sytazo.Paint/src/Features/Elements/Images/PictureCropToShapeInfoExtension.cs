/*
 * Copies stroke settings between a crop-to-shape info and a LineRahmenInfo in both directions. The
 * brush and thickness are copied directly, and the line type is mapped through switch tables.
 */
using System.Windows.Media;
using Sytazo.Paint.Images;

namespace Sytazo.Paint.Features.Elements.Images;

internal static class PictureCropToShapeInfoExtension
{
    internal static void UpdateByLineRahmenInfo(this PictureCropToShapeInfo cropToShapeInfo,
        LineRahmenInfo lineRahmenInfo)
    {
        // A null frame info leaves the brush, thickness and line type as they were.
        if (lineRahmenInfo == null)
            return;

        cropToShapeInfo.Foreground = lineRahmenInfo.LineRahmenBrush;
        cropToShapeInfo.Thickness = lineRahmenInfo.LineRahmenThickness;
        // DotDashFrame maps to DotDash, not LongDash. Both map back to DotDashFrame, so a
        // round trip turns LongDash into DotDash.
        cropToShapeInfo.LineType = lineRahmenInfo.PictureRahmenType switch
        {
            PictureRahmenType.DotDashFrame => global::Sytazo.Paint.Framework.LineType.DotDash,
            PictureRahmenType.LongDashFrame => global::Sytazo.Paint.Framework.LineType.Dash,
            PictureRahmenType.NormalFrame => global::Sytazo.Paint.Framework.LineType.Normal,
            _ => global::Sytazo.Paint.Framework.LineType.Normal,
        };
    }

    /// <summary>
    /// Dash and LongDashFrame map to each other, so they survive a round trip unchanged. Any
    /// unlisted value falls back to NormalFrame here, just as unlisted frame types fall back to
    /// Normal above.
    /// </summary>
    internal static LineRahmenInfo ToLineRahmenInfo(this PictureCropToShapeInfo cropToShapeInfo)
    {
        PictureRahmenType pictureRahmenType = cropToShapeInfo.LineType switch
        {
            global::Sytazo.Paint.Framework.LineType.Normal => PictureRahmenType.NormalFrame,
            global::Sytazo.Paint.Framework.LineType.LongDash => PictureRahmenType.DotDashFrame,
            global::Sytazo.Paint.Framework.LineType.DotDash => PictureRahmenType.DotDashFrame,
            global::Sytazo.Paint.Framework.LineType.Dash => PictureRahmenType.LongDashFrame,
            _ => PictureRahmenType.NormalFrame
        };

        return new LineRahmenInfo(
            pictureRahmenType,
            cropToShapeInfo.Thickness,
            cropToShapeInfo.Foreground as SolidColorBrush ?? Brushes.Red
        );
    }
}
