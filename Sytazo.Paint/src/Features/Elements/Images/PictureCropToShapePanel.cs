using System.Windows;
using System.Windows.Media;
using Sytazo.Windows.Media;

namespace Sytazo.Paint.Features.Elements.Images;

/// <summary>
/// Lays the darker and lighter parts of a crop shape over the picture, at the size it is given.
/// </summary>
internal class PictureCropToShapePanel : FrameworkElement
{
    private readonly PictureCropToShapeInfo _cropToShapeInfo;

    public PictureCropToShapePanel(PictureCropToShapeInfo cropToShapeInfo)
    {
        _cropToShapeInfo = cropToShapeInfo;
        IsHitTestVisible = false;
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        var size = RenderSize;
        drawingContext.DrawGeometry(BrushCreator.GetOrCreate("#66000000"), null, _cropToShapeInfo.GetDarkenGeometry(size));
        drawingContext.DrawGeometry(BrushCreator.GetOrCreate("#33000000"), null, _cropToShapeInfo.GetDarkenLessGeometry(size));
        drawingContext.DrawGeometry(BrushCreator.GetOrCreate("#66FFFFFF"), null, _cropToShapeInfo.GetLightenGeometry(size));
        drawingContext.DrawGeometry(BrushCreator.GetOrCreate("#33FFFFFF"), null, _cropToShapeInfo.GetLightenLessGeometry(size));
    }
}
