/*
 * Draws a straight line between the first and last key points, with optional arrow heads at either
 * end stored as a tip point mapped to two wing points. RefreshKeyPoints moves the key points so
 * their bounding box starts at the origin, sets the size, recomputes the arrows and calls
 * RedrawGeometry. RedrawGeometry builds BaseGeometry and a separate arrow geometry, lineEnd.
 * Saving stores the first two key points as fractions of the shape size, and loading multiplies
 * those fractions by the current Size.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Storage.Standard;
using Geometry = System.Windows.Media.Geometry;
using Point = System.Windows.Point;
using Rect = System.Windows.Rect;

namespace Sytazo.Paint.Features.Elements.Shapes;

/// <summary>
///     直线
/// </summary>
internal class LineShape : LineShapeBase
{
    /// <summary>
    /// Maps an arrow's tip point to its two wing points; ContainsArrow is true whenever it has any
    /// entry.
    /// </summary>
    private readonly Dictionary<Point, List<Point>> _lineDic = new();
    /// <summary>
    /// Arrow wings geometry; it is drawn and included in bounds, render geometry and shadow only
    /// while ContainsArrow is true.
    /// </summary>
    private StreamGeometry? lineEnd;
    private bool ContainsArrow => _lineDic.Any();

    public LineShape()
    {
        // Takes the stroke from ShapeReferenceInfo when set, else the default; a reference
        // thickness of 0.001 or less falls back to 2.
        Stroke = ShapeReferenceInfo.Stroke ?? ShapeDefaultInfo.DefaultStroke;
        if (ShapeReferenceInfo.StrokeThickness > 0.001)
        {
            StrokeThickness = ShapeReferenceInfo.StrokeThickness;
        }
        else
        {
            StrokeThickness = 2;
        }

        // ArrowPen starts with the line's stroke and thickness and is refreshed before each arrow
        // draw.
        ArrowPen = new Pen(Stroke, StrokeThickness);
        // A new line runs 300 units horizontally from the origin.
        KeyPoints = new PointCollection { new(0, 0), new(300, 0) };
        IsClosed = false;

        MouseEnter += LineShape_MouseEnter;
        // Hovering dims the line to 60% of its current opacity; leaving restores it.
        MouseLeave += (_, _) => { Opacity = ShapeCurrentOpacity; };

        IsContainArrow = true;
        IsContainText = false;
    }

    private void LineShape_MouseEnter(object? sender, MouseEventArgs e)
    {
        Opacity = 0.6 * ShapeCurrentOpacity;
    }

    public sealed override void RedrawGeometry()
    {
        var streamGeometry = new StreamGeometry();
        using (var streamGeometryContext = streamGeometry.Open())
        {
            // Only the first and last key points are used, drawn as one open figure without fill.
            streamGeometryContext.BeginFigure(KeyPoints.First(), false, false);
            streamGeometryContext.LineTo(KeyPoints.Last(), true, true);
        }

        BaseGeometry = streamGeometry;

        if (!ContainsArrow)
        {
            return;
        }

        lineEnd = new StreamGeometry();
        // The context is disposed at the end of the method, after all arrow figures have been
        // written.
        using var streamGeometryEnd = lineEnd.Open();
        foreach (var line in _lineDic)
        {
            if (line.Value != null)
            {
                // Each arrow is an open V from one wing, through the tip, to the other wing.
                streamGeometryEnd.BeginFigure(line.Value[0], false, false);
                streamGeometryEnd.LineTo(line.Key, true, false);
                streamGeometryEnd.LineTo(line.Value[1], true, false);
            }
        }
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        // The line is drawn with EnhancePen before the base rendering, and arrows are drawn last
        // with ArrowPen and a transparent fill.
        drawingContext.DrawGeometry(Fill, EnhancePen, BaseGeometry);
        base.OnRender(drawingContext);
        if (ContainsArrow)
        {
            RefreshArrowPen(ArrowPen);
            drawingContext.DrawGeometry(Brushes.Transparent, ArrowPen, lineEnd);
        }
    }

    /// <summary>
    /// 刷新关键点及箭头
    /// </summary>
    public sealed override void RefreshKeyPoints()
    {
        // The dictionary is keyed by the tip point. When both ends share the same point, the
        // start arrow replaces the end arrow.
        _lineDic.Clear();
        SetPointsInfo();
        var startPoint = KeyPoints.First();
        var endPoint = KeyPoints.Last();
        // The end arrow is computed from start toward end, and the start arrow from end toward
        // start.
        if (EndArrow == ArrowType.Arrow)
        {
            var lineEndPoint1 = new Point();
            var lineEndPoint2 = new Point();
            GetArrowPoints(startPoint, endPoint, ref lineEndPoint1, ref lineEndPoint2);
            _lineDic.Add(endPoint, new List<Point> { lineEndPoint1, lineEndPoint2 });
        }

        if (StartArrow == ArrowType.Arrow)
        {
            var lineEndPoint1 = new Point();
            var lineEndPoint2 = new Point();
            GetArrowPoints(endPoint, startPoint, ref lineEndPoint1, ref lineEndPoint2);
            _lineDic[startPoint] = new List<Point> { lineEndPoint1, lineEndPoint2 };
        }

        SetTextLocationInfo();
        RedrawGeometry();
    }

    /// <summary>
    /// 将关键点平移到原点并设置大小
    /// </summary>
    private void SetPointsInfo()
    {
        // Finds the bounding box of the key points, shifts every point by its minimum corner and
        // uses its extent as the size. For example, (10,20) and (110,20) become (0,0) and (100,0),
        // and the zero height is clamped up by SetSize.
        var minX = double.MaxValue;
        var minY = double.MaxValue;
        var maxX = double.MinValue;
        var maxY = double.MinValue;
        foreach (var point in KeyPoints)
        {
            if (maxX < point.X)
            {
                maxX = point.X;
            }

            if (minX > point.X)
            {
                minX = point.X;
            }

            if (maxY < point.Y)
            {
                maxY = point.Y;
            }

            if (minY > point.Y)
            {
                minY = point.Y;
            }
        }

        for (var i = 0; i < KeyPoints.Count; i++)
        {
            KeyPoints[i] = new Point(KeyPoints[i].X - minX, KeyPoints[i].Y - minY);
        }

        SetSize(maxX - minX, maxY - minY);
    }

    public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
    {
        var geometryPreset = new PresetGeometry
        {
            GeometryType = ShapeType.ToString()
        };
        // Each of the first two key points is saved as a fraction of the size; for a size of 300
        // by 0.001 with points (0,0) and (300,0), the ratios are (0,0) and (1,0).
        var adjusts = new List<AdjustSaveInfo>
        {
            new AdjustSaveInfo
            {
                Id = @"0",
                ScaleX = KeyPoints[0].X / Size.Width,
                ScaleY = KeyPoints[0].Y / Size.Height
            },
            new AdjustSaveInfo
            {
                Id = @"1",
                ScaleX = KeyPoints[1].X / Size.Width,
                ScaleY = KeyPoints[1].Y / Size.Height
            }
        };
        geometryPreset.Adjusts = adjusts;
        return geometryPreset;
    }

    public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
    {
        if (saveInfo.Geometry is not PresetGeometry geometry)
        {
            return;
        }

        var adjusts = geometry.Adjusts;
        if (adjusts == null)
        {
            return;
        }

        // 考虑到直线在书写过程中，会出现为 0 的情况；此时传入的坐标值显然丢失了修饰关系
        if (adjusts[0].ScaleX == 0 && adjusts[0].ScaleY == 0
                                   && adjusts[1].ScaleX == 0 && adjusts[1].ScaleY == 0)
        {
            // When all four ratios are 0, the second point is set to (1,1), so the restored line
            // spans the box diagonally instead of collapsing onto one point.
            adjusts[1].ScaleX = 1;
            adjusts[1].ScaleY = 1;
        }

        // The ratios are scaled by the current Size; this needs at least two adjusts and two key
        // points.
        KeyPoints[0] = new Point(adjusts[0].ScaleX * Size.Width, adjusts[0].ScaleY * Size.Height);
        KeyPoints[1] = new Point(adjusts[1].ScaleX * Size.Width, adjusts[1].ScaleY * Size.Height);
    }

    public override Rect GetRenderBounds()
    {
        if (!ContainsArrow)
        {
            return base.GetRenderBounds();
        }

        // With arrows, the bounds come from the line and arrow geometry together, measured with
        // DefaultPen.
        return GetRenderGeometry().GetRenderBounds(DefaultPen);
    }

    public override void SetSymmetry()
    {
        IsMirror = !IsMirror;
        // Mirrors the key points, then recomputes placement and arrows so they follow the new
        // ends.
        SetKeypointsSymmetry();
        RefreshKeyPoints();
        InvalidateVisual();
    }

    /// <summary>
    /// 矩形区域展示。
    /// </summary>
    /// <returns></returns>
    public override Geometry GetRenderGeometry()
    {
        var geometryGroup = new GeometryGroup();
        geometryGroup.Children.Add(BaseGeometry);
        if (ContainsArrow)
        {
            geometryGroup.Children.Add(lineEnd);
        }

        return geometryGroup;
    }

    [CanBeNull]
    public override DrawingVisual? GetShadowDrawingVisual(CustomShadowContext customShadowContext)
    {
        // Arrow geometry is passed as extra shapes so the shadow also covers the arrow heads.
        IList<Geometry>? additionalGeometries = null;
        if (ContainsArrow)
        {
            additionalGeometries = new List<Geometry>();
            additionalGeometries.Add(lineEnd);
        }

        return ShapeElementShadowHelper.GetLineShadowDrawingVisual(customShadowContext, BaseGeometry,
            additionalGeometries);
    }
}
