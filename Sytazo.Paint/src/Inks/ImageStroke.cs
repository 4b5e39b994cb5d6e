/*
 * Draws a finished image stroke by stamping the image centred on each stylus point. The stamp size
 * comes from DrawingAttributes, which the constructor sets to the pixel size × bitmapScale.
 * Assigning BitmapScale later does not change DrawingAttributes.
 */
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Sytazo.Paint.Inks;

/// <summary>
/// 图片笔迹
/// </summary>
public class ImageStroke : StrokeBase
{
    #region 属性

    /// <summary>
    /// 当前笔迹的图片
    /// </summary>
    internal BitmapImage InkImage => _inkImage;

    /// <summary>
    /// 获取或设置图片的缩放比例
    /// </summary>
    public double BitmapScale { get; set; }

    #endregion

    #region 构造方法

    /// <summary>
    /// 图片笔迹
    /// </summary>
    public ImageStroke(StylusPointCollection stylusPoints, BitmapImage inkImage, double bitmapScale)
    {
        _inkImage = inkImage;
        StylusPoints = stylusPoints;
        BitmapScale = bitmapScale;

        // For example, a 64×32 pixel image at scale 0.5 gives stamps of 32×16.
        DrawingAttributes.Width = inkImage.PixelWidth * bitmapScale;
        DrawingAttributes.Height = inkImage.PixelHeight * bitmapScale;
    }

    #endregion

    /// <summary>
    /// 笔迹绘制代码
    /// </summary>
    protected override void DrawCore(DrawingContext drawingContext, DrawingAttributes drawingAttributes)
    {
        // A frozen WPF Freezable skips change tracking and can be used from other threads.
        // Freezing is attempted only when CanFreeze reports that it is possible.
        if (InkImage.CanFreeze)
            InkImage.Freeze();

        // The size is read from the drawingAttributes argument passed to DrawCore, not from this
        // stroke's own attributes.
        var width = drawingAttributes.Width;
        var height = drawingAttributes.Height;
        foreach (StylusPoint point in StylusPoints)
        {
            Rect rect = new Rect(point.X - width / 2, point.Y - height / 2, width, height);
            drawingContext.DrawImage(InkImage, rect);
        }
    }

    private readonly BitmapImage _inkImage;
}
