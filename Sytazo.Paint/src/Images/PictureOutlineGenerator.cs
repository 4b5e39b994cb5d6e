/*
 * Draws an image outline by placing a stroked Path inside an OutlinePathPanel in a host panel.
 * UpdatePictureOutline replaces whatever the host holds with a new outline built from the
 * description's geometry, brush, thickness, dash type and margin. RemovePictureOutline empties the
 * host. OutlinePathPanel widens the stroke by one and pushes the path outward with a negative
 * margin. On every render it refits the geometry to its RenderSize plus the stroke width and
 * shifts it by half the stroke.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Sytazo.Paint.Features.Elements.Images;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Images;

public static class PictureOutlineGenerator
{
    /// <summary>
    /// 更新图片描边
    /// </summary>
    /// <param name="picture"></param>
    /// <param name="description"></param>
    /// <param name="outlineFrameHost"></param>
    public static void UpdatePictureOutline(Picture picture, PictureOutlineDescription description,
        Panel outlineFrameHost)
    {
        // A null description or host does nothing, and any existing outline stays in place.
        if (description == null || outlineFrameHost == null)
        {
            return;
        }

        DrawPictureOutline(description, outlineFrameHost);
    }

    /// <summary>
    /// 删除图片描边
    /// </summary>
    /// <param name="outlineFrameHost"></param>
    public static void RemovePictureOutline(Panel outlineFrameHost)
        => ClearOutlineFrameHost(outlineFrameHost);

        /// <summary>
        /// 绘制图片描边
        /// </summary>
        /// <param name="description"></param>
        /// <param name="outlineFrameHost"></param>
        private static void DrawPictureOutline(PictureOutlineDescription description, Panel outlineFrameHost)
        {
            // Clearing first keeps at most one outline per host, but it removes every child of the
            // host, not only outlines.
            ClearOutlineFrameHost(outlineFrameHost);
            var path = new Path
            {
                Stretch = Stretch.None,
                Fill = Brushes.Transparent, //使用Path绘制，填充色为透明色
                Stroke = description.OutlineBrush,
                Data = description.OutlineGeometry,
                StrokeThickness = description.OutlineThickness,
                StrokeDashArray = SetDashStyle(description.OutlineType),
                Margin = description.OutlineMargin
            };
            var host = new OutlinePathPanel(path);
            outlineFrameHost.Children.Add(host);
        }

    /// <summary>
    /// 清空描边
    /// </summary>
    /// <param name="outlineFrameHost"></param>
    private static void ClearOutlineFrameHost(Panel outlineFrameHost)
    {
        outlineFrameHost.Children.Clear();
    }

    /// <summary>
    /// 设置虚点类型
    /// </summary>
    /// <param name="dashStyle"></param>
    private static DoubleCollection SetDashStyle(LineType dashStyle)
    {
        // Both DotDash and LongDash map to their own collections; any unknown value falls back
        // to a solid line.
        return dashStyle switch
        {
            LineType.Normal => DashCollection.Normal,
            LineType.Dash => DashCollection.Dash,
            LineType.DotDash => DashCollection.DotDash,
            LineType.LongDash => DashCollection.LongDash,
            _ => DashCollection.Normal,
        };
    }
}

/// <summary>
/// Path 的容器（防锯齿用的）
/// </summary>
internal class OutlinePathPanel : System.Windows.Controls.Grid
{
    private readonly Path _path;
    private readonly Geometry _geometry;

    public Path OutlinePath => _path;

    public Geometry OriginGeometry => _geometry;

    public OutlinePathPanel(Path path)
    {
        _path = path ?? throw new ArgumentNullException(nameof(path));
        // This adds 1 to the stroke, and UpdateOutlinePath subtracts it again to recover the
        // requested thickness.
        _path.StrokeThickness = _path.StrokeThickness + 1;
        Children.Add(OutlinePath);
        _geometry = OutlinePath.Data;
        // After the increment this is a margin of minus the requested thickness: a 4-pixel outline
        // gets stroke 5 and margin -4 on each side.
        OutlinePath.Margin = new Thickness(-(OutlinePath.StrokeThickness) + 1);
    }

    protected override void OnRender(DrawingContext dc)
    {
        // The geometry is refitted from the current RenderSize before each render, so the outline
        // follows the panel's size.
        UpdateOutlinePath();
        base.OnRender(dc);
    }

    private void UpdateOutlinePath()
    {
        // This recovers the requested thickness t. Each shape is sized t larger than the panel and
        // shifted by t/2, so a 100×60 panel with t of 4 gives a 104×64 shape offset by (2,2).
        var newThickness = OutlinePath.StrokeThickness - 1;
        if (OriginGeometry is not null)
        {
            var width = RenderSize.Width;
            var height = RenderSize.Height;
            // Paths are rebuilt as a new geometry each time, while ellipse and rectangle data are
            // changed in place on the original object.
            if (OriginGeometry is PathGeometry pathGeometry)
            {
                var radiusSize = new Size(width + newThickness, height + newThickness);
                var result = GeometryHelper.GetResizeGeometry(pathGeometry, radiusSize);
                result.Transform = new TranslateTransform(newThickness / 2, newThickness / 2);
                OutlinePath.Data = result;
            }
            else if (OriginGeometry is EllipseGeometry ellipseData)
            {
                var radiusX = (width + newThickness) / 2;
                var radiusY = (height + newThickness) / 2;

                ellipseData.Center = new Point(radiusX, radiusY);
                ellipseData.RadiusX = radiusX;
                ellipseData.RadiusY = radiusY;
                ellipseData.Transform = new TranslateTransform(newThickness / 2, newThickness / 2);
                OutlinePath.Data = ellipseData;
            }
            else if (OriginGeometry is RectangleGeometry rectangleGeometry)
            {
                var radiusSize = new Size(width + newThickness, height + newThickness);
                var adjuster = GeometryHelper.GetGeometryAdjuster(rectangleGeometry);
                if (adjuster is not null)
                {
                    // The adjuster's result is the geometry used from here on;
                    // FixRoundRectangleGeometryAdjuster returns a new one, or the original when
                    // the smaller side is 1 or less.
                    rectangleGeometry = adjuster.Adjust(rectangleGeometry, new Point(), radiusSize);
                }
                else
                {
                    // Without an adjuster, the original rectangle keeps its radii and just takes
                    // the enlarged size from (0,0).
                    rectangleGeometry.Rect = new Rect(radiusSize);
                }

                rectangleGeometry.Transform = new TranslateTransform(newThickness / 2, newThickness / 2);
                OutlinePath.Data = rectangleGeometry;
            }
        }
    }
}
