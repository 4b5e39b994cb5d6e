/*
 * Draws transient feedback over an element. It draws a green box with a count badge as a preview
 * while rows or columns are being added, and a thick line at a row or column boundary being
 * resized. Each draw method builds one DrawingVisual with the shared static pens and brushes and
 * hands it to AddVisual. Previews always call ClearValue first; the split-line methods can skip it
 * so that lines are added alongside existing visuals.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Sytazo.Windows.Media;

namespace Sytazo.Paint.Table;

/// <summary>
///     表格绘制器主要用绘制行预览，列预览，缩放分割线
/// </summary>
public class TableAdorner : ElementAdorner
{
    public TableAdorner(UIElement adornedElement) : base(adornedElement)
    {
    }

    /// <summary>
    ///     绘制一个列预览，其高度为height，位置为position
    /// </summary>
    public void DrawColumnPreview(int columnCount, double height, Point position)
    {
        ClearValue();

        // Caps the box at 200, so a tall column previews as at most 200 units high.
        height = Math.Min(height, outlineSize);
        var drawingVisual = new DrawingVisual();
        // Centres the 60-wide box on position.X and starts it 10 above position.Y; for example,
        // (100, 50) gives a rect at (70, 40).
        var rec = new Rect(new Point(position.X - columnPreviewHalfWidth, position.Y - bgDeviation),
            new Size(columnPreviewWidth, height));
        var text = new FormattedText(columnCount.ToString(), CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
            new Typeface("Microsoft YaHei"), 14, Brushes.White);
        using (var drawingContext = drawingVisual.RenderOpen())
        {
            drawingContext.DrawRectangle(bgBrush, pen1, rec);
            // The badge is a circle of radius 12 on the rect's top-right corner, and the count
            // text is centred on that same point.
            drawingContext.DrawEllipse(bgCornerBrush, null, rec.TopRight, CornerRadius, CornerRadius);
            drawingContext.DrawText(text,
                new Point(rec.TopRight.X - text.Width / 2, rec.TopRight.Y - text.Height / 2));
        }

        AddVisual(drawingVisual);
    }

    /// <summary>
    ///     绘制一个行预览，其宽度为width，中心位置为position
    /// </summary>
    public void DrawRowPreview(int rowCount, double width, Point position)
    {
        ClearValue();

        // Same 200 cap, applied to the width.
        width = Math.Min(width, outlineSize);
        var drawingVisual = new DrawingVisual();
        // Starts 10 left of position.X and centres the 40-high box on position.Y.
        var rec = new Rect(new Point(position.X - bgDeviation, position.Y - rowPreviewHalfHeight),
            new Size(width, rowPreviewHeight));
        var text = new FormattedText(rowCount.ToString(), CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
            new Typeface("Microsoft YaHei"), 14, Brushes.White);
        using (var drawingContext = drawingVisual.RenderOpen())
        {
            drawingContext.DrawRectangle(bgBrush, pen1, rec);
            drawingContext.DrawEllipse(bgCornerBrush, null, rec.TopRight, CornerRadius, CornerRadius);
            drawingContext.DrawText(text,
                new Point(rec.TopRight.X - text.Width / 2, rec.TopRight.Y - text.Height / 2));
        }

        AddVisual(drawingVisual);
    }

    /// <summary>
    ///     在第 row行，距离底部 offset距离画一条宽度为width的线
    /// </summary>
    public void DrawRowSplitLine(int row, double offset, double width, List<double> rowHeights, bool clearValue = true)
    {
        // Passing false keeps what is already drawn, so callers can add several lines in one pass.
        if (clearValue)
        {
            ClearValue();
        }

        var height = 0.0;
        // rowHeights must have at least row entries. Example: heights [30, 40, 50], row 2 and
        // offset 5 give y = 75.
        for (var i = 0; i < row; i++)
        {
            height += rowHeights[i];
        }

        height += offset;
        var drawingVisual = new DrawingVisual();
        using (var drawingContext = drawingVisual.RenderOpen())
        {
            // The line spans x from 0 to width using the 3-thick pen.
            drawingContext.DrawLine(pen2, new Point(0, height), new Point(width, height));
        }

        AddVisual(drawingVisual);
    }

    /// <summary>
    ///     在第column列，距离前部offset距离画一条高度为height的线
    /// </summary>
    public void DrawColumnSplitLine(int column, double offset, double height, List<double> colWidth,
        bool clearValue = true)
    {
        if (clearValue)
        {
            ClearValue();
        }

        var width = 0.0;
        for (var i = 0; i < column; i++)
        {
            // Same sum as the row line, using column widths; the line runs from y 0 to height.
            width += colWidth[i];
        }

        width += offset;

        var drawingVisual = new DrawingVisual();
        using (var drawingContext = drawingVisual.RenderOpen())
        {
            drawingContext.DrawLine(pen2, new Point(width, 0), new Point(width, height));
        }

        AddVisual(drawingVisual);
    }

    #region model

    // 绘制的时候重复创建带来的开销过大，因此直接static
    private static readonly Pen pen1;
    private static readonly Pen pen2;
    private static readonly Brush bgBrush;
    private static readonly Brush bgCornerBrush;

    private const double bgDeviation = 10;
    private const double CornerRadius = 12;

    private const double columnPreviewHalfWidth = 30;
    private const double columnPreviewWidth = 60;
    private const double rowPreviewHalfHeight = 20;
    private const double rowPreviewHeight = 40;

    private const double outlineSize = 200;

    /// <summary>
    /// The pens are frozen, which makes them immutable in WPF; bgBrush is left unfrozen with 0.2
    /// opacity.
    /// </summary>
    static TableAdorner()
    {
        pen1 = new Pen(BrushCreator.GetOrCreate("#FF2CBA5B"), 1);
        pen1.Freeze();
        pen2 = new Pen(BrushCreator.GetOrCreate("#FF28D592"), 3);
        pen2.Freeze();
        bgBrush = new SolidColorBrush(Color.FromRgb(96, 230, 69)) { Opacity = 0.2 };
        bgCornerBrush = BrushCreator.GetOrCreate("#FF2CBA5B");
    }

    #endregion
}
