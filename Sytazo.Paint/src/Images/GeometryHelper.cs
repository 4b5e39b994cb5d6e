/*
 * Refits path geometries to a target size and carries pluggable rectangle adjusters.
 * GetResizeGeometry turns a PathGeometry into mini-language text and parses it into a
 * FreeShapeRenderer. It then replays that result through a scaling decorator. The rectangle
 * adjuster is an attached property on RectangleGeometry, read and written by extension methods.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages;
using Sytazo.Paint.Features.Elements.Shapes.Utils;

namespace Sytazo.Paint.Images;

/// <summary>
/// 几何辅助类
/// </summary>
internal static class GeometryHelper
{
    /// <summary>
    /// 获取调整大小的路径
    /// </summary>
    /// <param name="geometry">几何路径</param>
    /// <param name="size">目标大小</param>
    public static Geometry GetResizeGeometry(PathGeometry geometry, Size size)
    {
        //自由多边形几何路径
        var freeShapeRender = new FreeShapeRenderer();
        // 目前没有提供直接通过 geometry 转 FreeShapeRenderer 的方法 需要转换一下
        MiniLanguageParser.Visit(geometry.Figures.ToString(CultureInfo.InvariantCulture), freeShapeRender);
        // 计算结果
        var scalingX = size.Width == 0 ? 1 : size.Width / geometry.Bounds.Size.Width;
        // Each scale factor is the target size over the current bounds, or 1 for a zero target
        // dimension: bounds of 50×25 fitted to 200×100 give 4 and 4.
        var scalingY = size.Height == 0 ? 1 : size.Height / geometry.Bounds.Size.Height;

        // 将 PathGeometry 通过不同的倍率计算转换后 再渲染到 FreeShapeRenderer 中
        var visitorDecorator =
            new GeometryScalingVisitorDecorator(freeShapeRender, scalingX, scalingY,
                new Point(size.Width / 2, size.Height / 2));
        // A clone is enumerated so the path being read is a separate object from the renderer's
        // PathGeometry, which the decorator feeds and which is returned below.
        PathGeometryEnumerator.Visit(freeShapeRender.PathGeometry.Clone(), visitorDecorator);
        var nextGeometry = freeShapeRender.PathGeometry;
        // The mini-language text holds only the figures, so the source fill rule is copied back.
        nextGeometry.FillRule = geometry.FillRule;
        return nextGeometry;
    }

    /// <summary>
    /// 获取调整规则
    /// </summary>
    /// <param name="rectangleGeometry"></param>
    public static IGeometryAdjuster<RectangleGeometry> GetGeometryAdjuster(this RectangleGeometry rectangleGeometry)
        => rectangleGeometry.GetValue(RectangleGeometryAdjusterProperty) as IGeometryAdjuster<RectangleGeometry>;

    /// <summary>
    /// 设置调整规则
    /// </summary>
    /// <param name="rectangleGeometry"></param>
    /// <param name="value"></param>
    public static void SetGeometryAdjuster(this RectangleGeometry rectangleGeometry,
        IGeometryAdjuster<RectangleGeometry> value)
        => rectangleGeometry.SetValue(RectangleGeometryAdjusterProperty, value);

    /// <summary>
    /// 矩形 geometry 的调整规则
    /// </summary>
    public static readonly DependencyProperty RectangleGeometryAdjusterProperty =
        DependencyProperty.RegisterAttached("RectangleGeometryAdjuster",
            typeof(IGeometryAdjuster<RectangleGeometry>),
            typeof(RectangleGeometry));
}
