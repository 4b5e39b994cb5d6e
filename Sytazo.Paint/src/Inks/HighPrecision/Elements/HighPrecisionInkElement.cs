/*
 * Draws a finished ink stroke through an InkStrokeRender chosen once at construction. The shared
 * high-precision renderer is used when there are no render settings, no pressure converter, or a
 * high-precision converter; otherwise a renderer is built from the settings. OnRender draws the
 * temporary pieces while an erase is in progress, otherwise the inner stroke. Pieces created by
 * erasing reuse this element's renderer. IsDebugMode is forwarded to every render call.
 */
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks.HighPrecision.Inking;
using Sytazo.Paint.Inks.PointToGeometry;

namespace Sytazo.Paint.Inks.HighPrecision.Elements;

/// <summary>
/// 表示高精度墨迹元素。
/// </summary>
public class HighPrecisionInkElement : Ink
{
    /// <summary>
    /// 创建 <see cref="HighPrecisionInkElement"/> 的新实例。
    /// </summary>
    public HighPrecisionInkElement(Stroke stroke, InkStrokeRenderSettings? inkStrokeRenderSettings) : base(stroke)
    {
        // The null-conditional makes null settings and a null converter take the same branch, the
        // shared instance.
        if (inkStrokeRenderSettings?.PressureFactorToScaleConverter == null
            || inkStrokeRenderSettings.PressureFactorToScaleConverter is HighPrecisionPressureFactorToScaleConverter)
        {
            InkStrokeRender = HighPrecisionInkStrokeRender.Instance;
        }
        else
        {
            InkStrokeRender = new InkStrokeRender(inkStrokeRenderSettings);
        }
    }

    /// <summary>
    /// Used only by CreateNewInkOnErased, so erased fragments share the parent's renderer instead
    /// of choosing one again from settings.
    /// </summary>
    private HighPrecisionInkElement(Stroke stroke, InkStrokeRender inkStrokeRender) : base(stroke)
    {
        InkStrokeRender = inkStrokeRender;
    }

    /// <summary>
    /// 获取或设置追加绘制用笔画绘制器。
    /// </summary>
    public InkStrokeRender InkStrokeRender { get; set; }

    /// <summary>
    /// 调用此方法时向绘制上下文提供当前笔画的几何信息。
    /// </summary>
    /// <param name="drawingContext">绘制上下文。</param>
    protected override void OnRender(DrawingContext drawingContext)
    {
        var element = (IErasableInk)this;
        // During erasing the remaining pieces live in TempInkContainer; the early return keeps the
        // untouched InnerStroke from being drawn on top of them.
        if (element.IsErasing)
        {
            foreach (var stroke in element.TempInkContainer)
            {
                DrawStroke(drawingContext, stroke);
            }

            return;
        }

        DrawStroke(drawingContext, InnerStroke);
    }

    /// <inheritdoc />
    protected override Element CreateNewInkOnErased(Stroke stroke)
    {
        return new HighPrecisionInkElement(stroke, InkStrokeRender);
    }

    private void DrawStroke(DrawingContext drawingContext,
        Stroke stroke)
    {
        // A new brush is built from the stroke's colour on every draw, so colour changes in
        // DrawingAttributes show up on the next render.
        InkStrokeRender.RenderInk(drawingContext,
            stroke.StylusPoints,
            stroke.DrawingAttributes,
            new SolidColorBrush(stroke.DrawingAttributes.Color),
            IsDebugMode);
    }

    public bool IsDebugMode
    {
        get { return (bool)GetValue(IsDebugModeProperty); }
        set { SetValue(IsDebugModeProperty, value); }
    }

    /// <summary>
    /// AffectsRender makes toggling the flag re-run OnRender, so the debug output appears or
    /// disappears without other invalidation.
    /// </summary>
    public static readonly DependencyProperty IsDebugModeProperty =
        DependencyProperty.Register(
            nameof(IsDebugMode),
            typeof(bool),
            typeof(HighPrecisionInkElement),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));
}
