/*
 * Builds a read-only text placeholder control. A faint dashed rectangle and a padded text editor
 * are stacked in one grid, with the editor drawn above the outline.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Sytazo.Paint.Framework.Controls;
using Sytazo.Paint.Framework.Controls.Texts;
using Sytazo.Windows.TextEditorPlus.Api;

namespace Sytazo.Paint;

/// <summary>
/// 文本占位符控件
/// </summary>
public class TextPlaceholder : UserControl
{
    public TextPlaceholder()
    {
        // The dash pattern is measured in stroke thicknesses. At thickness 1, a square cap adds
        // half a unit to each end, so a 2-unit dash draws about 3 units long and leaves a gap of
        // about 3.
        DottedBorder = new Rectangle
        {
            Stroke = Brushes.Black,
            Opacity = 0.2,
            StrokeThickness = 1,
            StrokeDashArray = new DoubleCollection(new double[] { 2, 4 }),
            StrokeDashCap = PenLineCap.Square,
        };
        // Aliased edges keep the 1-pixel dashed line sharp instead of blurring it across two
        // pixels.
        DottedBorder.SetValue(RenderOptions.EdgeModeProperty, EdgeMode.Aliased);

        var unitBox = new BoardUnitBox
        {
            UseLayoutRounding = true,
            Child = DottedBorder,
        };

        // The 10-unit padding keeps the text inset from the dashed outline.
        var border = new Border { Padding = new Thickness(10) };
        TextEditor = new PaintTextEditor
        {
            IsEditable = false,
            FontName = new FontName("微软雅黑"),
            FontSize = 40,
        };
        border.Child = TextEditor;

        // Children of a Grid draw in the order they are added, so the editor sits above the dashed
        // box.
        var grid = new Grid();
        grid.Children.Add(unitBox);
        grid.Children.Add(border);
        Content = grid;
    }

    /// <summary>
    /// 虚线边框
    /// </summary>
    public Rectangle DottedBorder { get; }

    /// <summary>
    /// 文本编辑器
    /// </summary>
    public PaintTextEditor TextEditor { get; }
}
