/*
 * Holds a finished hard-pen stroke: its points plus one colour and one width used for both
 * DrawingAttributes.Width and Height. It converts to and from HardPenInkSaveInfo for storage. The
 * settings constructor derives the width as InkThickness × InkScale, so thickness 2 at scale 1.5
 * gives a width of 3. Only Width is saved as Thickness, and SetSaveInfo restores Width and Height
 * from that one value.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Paint.Inks.Storage;
using Sytazo.Paint.Settings;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Inks;

/// <summary>
/// 硬笔书写笔迹
/// </summary>
public class HardPenStroke : StrokeBase<HardPenInkSaveInfo>
{
    #region 构造方法

    /// <summary>
    /// 初始化可序列化笔迹
    /// </summary>
    [UsedImplicitly]
    protected HardPenStroke()
    {
    }

    /// <summary>
    /// 初始化硬笔笔迹
    /// </summary>
    public HardPenStroke(StylusPointCollection stylusPoints, InkBoardSettings state) : this(stylusPoints,
        state.InkColor, state.InkThickness * state.InkScale)
    {
    }

    /// <summary>
    /// 初始化硬笔笔迹
    /// </summary>
    public HardPenStroke(StylusPointCollection stylusPoints, Color strokeColor, double strokeWidth) : base(
        stylusPoints)
    {
        InitStroke(stylusPoints, strokeColor, strokeWidth);
    }

    /// <summary>
    /// Width and Height get the same value, so the pen tip is symmetric. This matches what
    /// SetSaveInfo rebuilds from the single saved Thickness.
    /// </summary>
    private void InitStroke(StylusPointCollection stylusPoints, Color strokeColor, double strokeWidth)
    {
        DrawingAttributes.Width = strokeWidth;
        DrawingAttributes.Height = strokeWidth;
        DrawingAttributes.Color = strokeColor;

        StylusPoints = stylusPoints;
    }

    #endregion

    /// <summary>
    /// Height is not stored. It is always treated as equal to Width.
    /// </summary>
    public override HardPenInkSaveInfo GetSaveInfo()
    {
        return new HardPenInkSaveInfo()
        {
            Thickness = DrawingAttributes.Width,
            Foreground = (Sytazo.Storage.Standard.Color)DrawingAttributes.Color,
            Points = (Sytazo.Storage.Standard.StylusPointArray)StylusPoints
        };
    }

    /// <summary>
    /// Fills in a stroke from stored data, for example after the protected parameterless
    /// constructor used for serialization.
    /// </summary>
    public override void SetSaveInfo(HardPenInkSaveInfo saveInfo)
    {
        DrawingAttributes.Width = saveInfo.Thickness;
        DrawingAttributes.Height = saveInfo.Thickness;
        DrawingAttributes.Color = (Color)saveInfo.Foreground;

        StylusPoints = (StylusPointCollection)saveInfo.Points;
    }

    /// <summary>
    /// Fills a square of side size centred on the point, with no outline. For example, size 4 at
    /// (10,10) covers (8,8) to (12,12).
    /// </summary>
    private void DrawMark(DrawingContext drawingContext, StylusPoint point, Color color, double size)
    {
        var radius = new Vector(size / 2, size / 2);
        var pt = point.ToPoint();
        var brush = new SolidColorBrush(color);
        drawingContext.DrawRectangle(brush, null, new Rect(pt - radius, pt + radius));
    }
}
