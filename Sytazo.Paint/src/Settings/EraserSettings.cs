/*
 * Holds the board's eraser appearance and base size. GetEraserSize scales the static 48x72 default
 * by the system DPI factors, then by primary-monitor width relative to 1920 pixels, then inversely
 * by the board's content scale. CreateEraserVisual builds the element shown under the eraser.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Paint.Inks.Resources;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Windows.Dpi;
using Sytazo.Windows.Monitor;

namespace Sytazo.Paint.Settings;

/// <summary>
/// 橡皮擦设置
/// </summary>
public class EraserSettings: BoardFilterSettings
{
    public EraserSettings()
    {
        // Instances start with the built-in EraserView factory. Assigning null hides the eraser
        // visual.
        CreateEraserVisual = DefaultCreateEraserVisual;
    }

    public static Size DefaultEraserSize { get; set; } = new Size(48, 72);
    /// <summary>
    /// 表示展示的橡皮擦样式，如果值为 null 则不展示样式，否则展示（默认展示最原始样式）
    /// </summary>
    public Func<Size, FrameworkElement>? CreateEraserVisual
    {
        get => _createEraserVisual;
        set => _createEraserVisual = value;
    }

    /// <summary>
    /// 获取当前画板橡皮尺寸
    /// </summary>
    /// <remarks>
    /// 在适配高分屏（>1920*1080）的情况下动态获取当前画板橡皮擦尺寸
    /// </remarks>
    internal Size GetEraserSize()
    {
        // Screen width sets the ratio, for example 3840 / 1920 / 1.2 ≈ 1.67. A 1920-wide screen
        // gives about 0.83.
        var widthRatio = PrimaryDevice.PixelBounds.Width / 1920.0 / 1.2;


        var eraserSize = GetEraserSizeOfDpi();
        // Dividing by the board's content scale keeps the eraser's on-screen size steady. At
        // ContentScaleX 2, the width halves.
        var width = eraserSize.Width * widthRatio / Board.ContentScaleX;
        var height = eraserSize.Height * widthRatio / Board.ContentScaleY;
        return new Size(width, height);
    }
    
    internal static FrameworkElement DefaultCreateEraserVisual(Size touchArea)
    {
        return new EraserView
        {
            Width = touchArea.Width,
            Height = touchArea.Height,
            RenderTransform = new TranslateTransform(),
            IsHitTestVisible = false,
            Cursor = Cursors.None
        };
    }


    /// <summary>
    /// 由高dpi自适应算法计算调整橡皮擦比例
    /// </summary>
    private Size GetEraserSizeOfDpi()
    {
        // 考虑到939 系统 dpi获取报错的兼容性问题
        if (Sytazo.Windows.Dpi.System.FactorX.Equals(0.0) || Sytazo.Windows.Dpi.System.FactorY.Equals(0.0))
        {
            // A zero factor would divide by zero below, so the unscaled default is returned
            // instead.
            return DefaultEraserSize;
        }

        var eraserSize = DefaultEraserSize;
        // At a factor of 1.5, the 48x72 default becomes 32x48.
        return new Size(eraserSize.Width / Sytazo.Windows.Dpi.System.FactorX, eraserSize.Height / Sytazo.Windows.Dpi.System.FactorY);
    }

    private Func<Size, FrameworkElement>? _createEraserVisual;
}
