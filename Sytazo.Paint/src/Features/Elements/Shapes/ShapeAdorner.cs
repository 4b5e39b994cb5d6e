/*
 * Draws temporary overlay graphics above a slide or element while shapes are created or edited:
 * line previews with arrowheads, free lines, polygons with a translucent fill, quadratic and cubic
 * Bezier segments with their handles, ruler ticks, right-angle guides and circles. Each drawing
 * method renders into a new DrawingVisual and puts it in one VisualCollection, which the
 * VisualChildrenCount and GetVisualChild overrides expose to WPF. Many methods drop the newest
 * visual when a flag marks it as a temporary preview, so callers drive an add-then-replace cycle
 * as the pointer moves. The polygon fill visual sits at index 0 so segments draw above it, and
 * marker sizes come from RadiuX, which divides a pixel size by the board's content scale.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Media;
using Sytazo.Paint.Framework.GeometryMath;

namespace Sytazo.Paint.Features.Elements.Shapes;

/// <summary>
/// The public constructors accept only a Slide or an Element, and RadiuX relies on that when it
/// picks the content scale; every visible child is a visual kept in _visualChildren.
/// </summary>
public class ShapeAdorner : Adorner
{
    /// <summary>
    /// Stroke width shared by the static pen and by every dashed helper pen the drawing methods
    /// build.
    /// </summary>
    private static readonly double lastCreatedPen = 2d;
    /// <summary>
    /// One pen in the free-shape stroke brush shared by all instances; it is frozen in the
    /// constructor before any drawing uses it.
    /// </summary>
    private static readonly Pen _lastCreatedPen = new Pen(FreeShapeInfo.FreeStroke, lastCreatedPen);

    /// <summary>
    /// Overlay visuals in z-order: index 0 is drawn first and underneath, and the last entry is the
    /// one RemoveLast drops, so the newest preview is always on top.
    /// </summary>
    private readonly VisualCollection _visualChildren;
    /// <summary>
    /// Only written by SetGetNewViewInfo.
    /// </summary>
    private readonly AdornerViewInfo _adornerViewInfo;
    /// <summary>
    /// Fixed at construction; makes RadiuX start from 7 instead of 3.
    /// </summary>
    private readonly bool _isDisplay;
    /// <summary>
    /// Fill layer made by InsertPolygonFillVisual and reused while it is still in the collection;
    /// null until the first polygon fill.
    /// </summary>
    private DrawingVisual polygonFillVisual;

    /// <summary>
    /// 获取装饰器当前应当采用的描点半径。
    /// </summary>
    private double RadiuX
    {
        // The radius is divided by the content scale so markers keep a steady on-screen size.
        // Example: scale 2 and not a display adorner gives 3 / 2 = 1.5; scale 4 gives 0.75, which
        // is raised to 1.1; as a display adorner at scale 2 the result is 3.5.
        get
        {
            // 获取渲染缩放系数。
            double contentScale = AdornedElement switch
            {
                Slide slide => Board.GetContentScale(slide),
                Element element => Board.GetContentScale(element),
                _ => throw new InvalidOperationException("构造函数中已经限制了装饰元素类型，因此不可能是除 Slide 和 Element 之外的类型。")
            };

            // 计算缩放后的大小。
            // 在呈现时的缩放系数下，我们期待在实际屏幕上渲染得到的图形为正常大小，即 3 像素。因此在被缩放后，绘制出的图形应当变为 3 / 缩放系数 个像素。
            double width = _isDisplay ? 7 / contentScale : 3 / contentScale;

            // 过小的半径在呈现时不够醒目，会极为难以对准图形。
            // 因此干脆设一个阈值，阈值以下不再缩小。
            return width < 1.1
                ? 1.1
                : width;
        }
    }

    /// <summary>
    /// 创建一个新的形状装饰。
    /// </summary>
    /// <param name="slide">要装饰的幻灯片。</param>
    /// <param name="isDisplay">是否作为展示装饰器。</param>
    public ShapeAdorner(Slide slide, bool isDisplay = false) : this((UIElement)slide, isDisplay)
    {
    }

    /// <summary>
    /// 创建一个新的形状装饰。
    /// </summary>
    /// <param name="element">要装饰的元素。</param>
    /// <param name="isDisplay">是否作为展示装饰器。</param>
    public ShapeAdorner(Element element, bool isDisplay = false) : this((UIElement)element, isDisplay)
    {
    }

    /// <summary>
    /// 创建一个新的形状装饰。
    /// </summary>
    /// <param name="element">要装饰的元素。</param>
    /// <param name="isDisplay">是否作为展示装饰器。</param>
    private ShapeAdorner(UIElement element, bool isDisplay = false) : base(element)
    {
        // The collection is parented to this adorner, so the visuals added to it become its visual
        // children.
        _visualChildren = new VisualCollection(this);
        _adornerViewInfo = new AdornerViewInfo();
        _isDisplay = isDisplay;
        // The pen is static, so freezing it here makes it read-only before any instance draws with
        // it.
        _lastCreatedPen.Freeze();
    }

    /// <summary>
    /// 清理所有对象。
    /// </summary>
    public void ClearValue()
    {
        // Also removes the polygon fill visual; the next InsertPolygonFillVisual finds it missing
        // and creates a new one at index 0.
        _visualChildren.Clear();
    }

    /// <summary>
    /// 绘制直线试图选择直线的端点。
    /// </summary>
    /// <param name="shape">形状对象</param>
    /// <param name="firstPoint">直线起始位置</param>
    /// <param name="secondPoint">直线结束位置</param>
    public void DrawLineview(ShapeBase shape, Point firstPoint, Point secondPoint)
    {
        // A shape that provides its own preview gets that visual as the only child, and the
        // default drawing below is skipped.
        if (shape is ICustomShapePreviewProvider shapePreviewProvider)
        {
            // The custom visual is built before the collection is cleared, so the previous preview
            // stays visible until the new one is ready.
            var previewVisual = shapePreviewProvider.BuildLineview(firstPoint, secondPoint);

            _visualChildren.Clear();
            _visualChildren.Add(previewVisual);
            return;
        }

        // Default preview: the line in the shape's own stroke, thickness and dash pattern, plus
        // optional arrowheads at either end.
        DrawingVisual drawingVisual = new DrawingVisual();

        using (DrawingContext drawingContext = drawingVisual.RenderOpen())
        {
            //带笔触
            Pen strokedPen = new Pen(shape.Stroke, shape.StrokeThickness);
            // Miter joins keep the corners sharp where the stroke bends.
            strokedPen.LineJoin = PenLineJoin.Miter;
            // The dash pattern is taken from the shape's DashArray, so the preview matches the
            // shape's line style.
            strokedPen.DashStyle = new DashStyle { Dashes = shape.DashArray };

            //绘制直线
            drawingContext.PushOpacity(0.8);
            // The opacity pushed just above is never popped, so the line and both arrowheads are
            // all drawn at 0.8.
            drawingContext.DrawLine(
                strokedPen,
                firstPoint,
                secondPoint);

            // 绘制图片视图下绘制的箭头开始位置和结束位置
            Pen strokedPenClone = strokedPen.Clone();
            // With IsArrowDash null the arrows reuse the line's dashes; with true they keep them;
            // with false they switch to solid. The clone keeps this from changing the pen already
            // used for the line.
            if (shape.IsArrowDash is not null)
            {
                // 若箭头存在虚线属性，只有属性为真才为虚线
                strokedPenClone.DashStyle = shape.IsArrowDash.Value ? strokedPenClone.DashStyle : DashStyles.Solid;
            }

            // 绘制箭头
            if (shape.EndArrow == ArrowType.Arrow)
            {
                // GetArrowPoints fills these two wing points for an arrow whose tip is
                // secondPoint, sized from the stroke thickness.
                Point point11 = new Point();
                Point point12 = new Point();

                ShapeElementHelper.GetArrowPoints(
                    firstPoint,
                    secondPoint,
                    ref point11,
                    ref point12,
                    shape.StrokeThickness);

                // No fill is given, so the arrowhead is only the stroked V that
                // CreateArrowGeometry returns.
                drawingContext.DrawGeometry(null, strokedPenClone,
                    CreateArrowGeometry(point11, point12, secondPoint));
            }

            if (shape.StartArrow == ArrowType.Arrow)
            {
                Point point21 = new Point();
                Point point22 = new Point();

                // The arguments are swapped so the start arrow points back at firstPoint.
                ShapeElementHelper.GetArrowPoints(
                   secondPoint,
                   firstPoint,
                   ref point21,
                   ref point22,
                   shape.StrokeThickness);
                drawingContext.DrawGeometry(null, strokedPenClone,
                    CreateArrowGeometry(point21, point22, firstPoint));
            }
        }

        // The preview replaces every child, so only one line preview is ever shown.
        _visualChildren.Clear();
        _visualChildren.Add(drawingVisual);
    }

    /// <summary>
    /// 创建箭头的几何图形。
    /// </summary>
    /// <param name="p1">箭头的第一个点。</param>
    /// <param name="p2">箭头的第二个点。</param>
    /// <param name="p">箭头尾部开始的点。</param>
    /// <returns>由箭头配置生成的箭头图形。</returns>
    private Geometry CreateArrowGeometry(Point p1, Point p2, Point p)
    {
        // Builds an open, unfilled figure p1 → p → p2: a V with its tip at p, meant to be stroked
        // only.
        StreamGeometry geometry = new StreamGeometry();
        using (StreamGeometryContext ctx = geometry.Open())
        {
            ctx.BeginFigure(p1, false, false);
            ctx.LineTo(p, true, false);
            ctx.LineTo(p2, true, false);
        }

        return geometry;
    }

    /// <summary>
    /// 绘制临时选择自由线条
    /// </summary>
    /// <param name="stroke">笔触</param>
    /// <param name="fill">填充</param>
    /// <param name="freeLinePoints">构成自由线段点集合</param>
    /// <param name="bezierInfos">贝塞尔信息</param>
    /// <param name="isClosed">是否闭合</param>
    /// <param name="strokeThickness">笔触粗细</param>
    /// <param name="rotation">旋转角</param>
    /// <param name="rotatedPoint">旋转中心点</param>
    public void DrawFreeLineAllView(Brush stroke, Brush fill, List<Point> freeLinePoints,
        BezierInfos bezierInfos, bool isClosed, double strokeThickness, double rotation, Point rotatedPoint)
    {
        // Draws the whole free shape as one translucent, rotated visual and makes it the only
        // child.
        DrawingVisual drawingVisual = new DrawingVisual();

        using (DrawingContext drawingContext = drawingVisual.RenderOpen())
        {
            //带笔触
            Pen strokedPen = new Pen(stroke, strokeThickness);
            // Frozen because the pen is not changed after this point.
            strokedPen.Freeze();

            // GeometryHelper turns the anchor points and Bezier info into one path, closed or open
            // as isClosed says.
            Geometry geometry = GeometryHelper.GetBezierGeometry(freeLinePoints, bezierInfos, isClosed, true);
            //填充
            drawingContext.DrawGeometry(fill, strokedPen, geometry);
        }

        // Opacity on the visual fades fill and stroke together to half strength.
        drawingVisual.Opacity = 0.5;

        // 旋转角
        drawingVisual.Transform = new RotateTransform(rotation, rotatedPoint.X, rotatedPoint.Y);
        // Clearing first makes this the only child; DrawAllViewOfBezier relies on that to stack
        // its handle visual on top.
        _visualChildren.Clear();
        _visualChildren.Add(drawingVisual);
    }

    /// <summary>
    /// 绘制描点
    /// </summary>
    /// <param name="curPoint">当前的点</param>
    /// <param name="remove">是否需要删除</param>
    public void DrawIntersectPoint(Point curPoint, bool remove)
    {
        // Adds a red dot of RadiuX at the point.
        DrawingVisual drawingVisual = new DrawingVisual();
        using (DrawingContext drawingContext = drawingVisual.RenderOpen())
        {
            drawingContext.DrawEllipse(Brushes.Red, null, curPoint, RadiuX, RadiuX);
        }

        // With remove set, the previous marker is dropped first, so the new dot replaces it rather
        // than adding to it.
        if (remove)
        {
            RemoveLast();
        }

        _visualChildren.Add(drawingVisual);
    }

    /// <summary>
    /// 贝塞尔图形锚点全视图
    /// </summary>
    /// <param name="stroke">边线笔触</param>
    /// <param name="fill">填充笔触</param>
    /// <param name="freeLinePoints">自由线集合</param>
    /// <param name="bezierInfos">贝塞尔相关信息</param>
    /// <param name="isClosed">是否闭合</param>
    /// <param name="strokeThickness">边线线宽</param>
    /// <param name="types">锚点两边类型</param>
    /// <param name="edit">编辑锚点</param>
    /// <param name="rotation">旋转角度</param>
    /// <param name="rotatedPoint">旋转中心点</param>
    public void DrawAllViewOfBezier(Brush stroke, System.Windows.Media.Brush fill, List<Point> freeLinePoints,
        BezierInfos bezierInfos, bool isClosed, double strokeThickness, Tuple<BezierType?, BezierType?> types, int edit, double rotation, Point rotatedPoint)
    {
        // The curve is redrawn first, which clears the collection; the handle visual below is then
        // added as the second child.
        DrawFreeLineAllView(stroke, fill, freeLinePoints, bezierInfos, isClosed, strokeThickness, rotation, rotatedPoint);

        DrawingVisual drawingVisual = new DrawingVisual();
        using (DrawingContext drawingContext = drawingVisual.RenderOpen())
        {
            // The coloured pen dashes 3 on and 3 off; the white pen below uses offset 3, so its
            // dashes fall in the coloured pen's gaps and the two lines alternate.
            var limitPen = new Pen(FreeShapeInfo.FreeStroke, lastCreatedPen)
                { DashStyle = new DashStyle(new double[] { 3, 3 }, 0) };
            limitPen.Freeze();
            // The brush string gives a half-transparent white.
            var whiteLimitPen = new Pen(BrushCreator.GetOrCreate("#80FFFFFF"), lastCreatedPen)
                { DashStyle = new DashStyle(new double[] { 3, 3 }, 3) };
            whiteLimitPen.Freeze();
            var blackPathPen = new Pen(Brushes.Black, lastCreatedPen);
            blackPathPen.Freeze();
            //左侧锚点
            if (types.Item1 is not null)
            {
                // Wraps to the last point when editing the first anchor. Example: 5 points and
                // edit 0 give prePoint 4.
                int prePoint = (edit - 1) < 0
                    ? freeLinePoints.Count - 1
                    : (edit - 1);
                // The white dashes are drawn first and the coloured dashes over them on the same
                // segment.
                drawingContext.DrawLine(whiteLimitPen, freeLinePoints[edit], freeLinePoints[prePoint]);
                drawingContext.DrawLine(limitPen, freeLinePoints[edit], freeLinePoints[prePoint]);
                // Handle circles use a fixed radius of 3.5 rather than RadiuX, so they do not
                // follow the content scale.
                drawingContext.DrawEllipse(Brushes.White, blackPathPen, freeLinePoints[prePoint], 3.5, 3.5);
            }

            //右侧锚点
            if (types.Item2 is not null)
            {
                // Wraps to the first point when editing the last anchor. Example: 5 points and
                // edit 4 give nextPoint 0.
                int nextPoint = (edit + 1) > (freeLinePoints.Count - 1)
                    ? 0
                    : (edit + 1);

                drawingContext.DrawLine(whiteLimitPen, freeLinePoints[edit], freeLinePoints[nextPoint]);
                drawingContext.DrawLine(limitPen, freeLinePoints[edit], freeLinePoints[nextPoint]);
                drawingContext.DrawEllipse(Brushes.White, blackPathPen, freeLinePoints[nextPoint], 3.5, 3.5);
            }
            // The edited anchor is drawn last so it sits above both handle lines.
            drawingContext.DrawEllipse(Brushes.White, blackPathPen, freeLinePoints[edit], 3.5, 3.5);
        }
        // Uses the same rotation as the curve so the handles line up with the rotated shape.
        drawingVisual.Transform = new RotateTransform(rotation, rotatedPoint.X, rotatedPoint.Y);
        _visualChildren.Add(drawingVisual);
    }

    /// <summary>
    /// 绘制三阶贝塞尔前的两条线
    /// </summary>
    /// <param name="p1"></param>
    /// <param name="p02"></param>
    /// <param name="p3"></param>
    /// <param name="isRemoveLast"></param>
    /// <param name="isClosed"></param>
    public void DrawBesizerFreeLine(Point p1, Point p02, Point p3, bool isRemoveLast, bool isClosed)
    {
        // Draws one curved segment with markers at p02 and p3, then trims earlier visuals
        // according to the flags.
        DrawingVisual drawingVisual = new DrawingVisual();

        using (DrawingContext drawingContext = drawingVisual.RenderOpen())
        {
            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext ctx = geometry.Open())
            {
                ctx.BeginFigure(p1, false, false);
                // The quadratic control point is computed by GeometryHelper.GetBezierP1 from p02,
                // p1 and p3; p02 itself is only drawn as a marker.
                var p2 = GeometryHelper.GetBezierP1(p02, p1, p3);
                ctx.QuadraticBezierTo(p2, p3, true, true);
            }

            // The curve uses the shared solid pen and no fill.
            drawingContext.DrawGeometry(null, _lastCreatedPen, geometry);

            // 绘制点
            drawingContext.DrawEllipse(FreeShapeInfo.FreeStroke, null, p02, RadiuX, RadiuX);
            drawingContext.DrawEllipse(FreeShapeInfo.FreeStroke, null, p3, RadiuX, RadiuX);
        }

        // 判断是否为闭合路径，如果是，需要移除掉最后添加的线形状
        if (_visualChildren.Count > 0)
        {
            // With both flags set, two visuals are removed. Example: [fill, segment, preview] with
            // isRemoveLast and isClosed leaves only [fill] before the new visual is added; with
            // one flag set, only one is removed.
            if (isRemoveLast)
            {
                RemoveLast();
                if (isClosed)
                {
                    RemoveLast();
                }
            }
            else if (isClosed)
            {
                RemoveLast();
            }
        }

        _visualChildren.Add(drawingVisual);
    }

    /// <summary>
    /// 绘制二阶段贝塞尔的路径
    /// </summary>
    /// <param name="p0">起点</param>
    /// <param name="p1">控制点</param>
    /// <param name="p2">终点</param>
    /// <param name="devicePoint">鼠标指针位置</param>
    /// <param name="isRemoveLast">是否删除上一次创建的图形</param>
    /// <param name="isClosed">是否绘制闭合</param>
    public void DrawQuadraticBezierLine(Point p0, Point p1, Point p2, Point? devicePoint, bool isRemoveLast, bool isClosed)
    {
        // Draws a quadratic segment and, while the pointer is known, a dashed helper from the
        // pointer to the control point.
        DrawingVisual drawingVisual = new DrawingVisual();

        using (DrawingContext drawingContext = drawingVisual.RenderOpen())
        {
            //带笔触
            Pen strokedPen = new Pen(FreeShapeInfo.FreeStroke, lastCreatedPen)
                { DashStyle = new DashStyle(new double[] { 2, 2 }, 2) };
            strokedPen.Freeze();

            //锚点间隔曲线
            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext ctx = geometry.Open())
            {
                ctx.BeginFigure(p0, false, false);
                ctx.QuadraticBezierTo(p1, p2, true, true);
            }

            drawingContext.DrawGeometry(null, _lastCreatedPen, geometry);

            ////绘制点
            drawingContext.DrawEllipse(FreeShapeInfo.FreeStroke, null, p2, RadiuX, RadiuX);

            // Without a pointer position, only the end point marker is drawn; with one, the
            // pointer marker, the dashed helper to p1 and a marker on p1 are added.
            if (devicePoint is not null)
            {
                drawingContext.DrawEllipse(FreeShapeInfo.FreeStroke, null, devicePoint.Value, RadiuX, RadiuX);
                //画辅助线
                drawingContext.DrawLine(strokedPen, devicePoint.Value, p1);
                //画点
                drawingContext.DrawEllipse(FreeShapeInfo.FreeStroke, null, p1, RadiuX, RadiuX);
            }
        }

        // 判断是否为闭合路径，如果是，需要移除掉最后添加的线形状
        if (_visualChildren.Count > 0)
        {
            // Here either flag, or both, removes exactly one visual, unlike the two-step removal
            // in DrawBesizerFreeLine and DrawCubicBezierLine.
            if (isRemoveLast || isClosed)
            {
                RemoveLast();
            }
        }

        _visualChildren.Add(drawingVisual);
    }

    /// <summary>
    /// 用于绘制全视图线段
    /// </summary>
    /// <param name="p0">起点</param>
    /// <param name="p1">控制点</param>
    /// <param name="p2">终点</param>
    public void DrawQuadraticBezierLineWithoutControlPoint(Point p0, Point p1, Point p2)
    {
        // Nothing is removed, so repeated calls add up to the full set of quadratic segments.
        StreamGeometry geometry = new StreamGeometry();
        using (StreamGeometryContext ctx = geometry.Open())
        {
            ctx.BeginFigure(p0, false, false);
            ctx.QuadraticBezierTo(p1, p2, true, true);
        }

        DrawGeometry(geometry);
    }

    /// <summary>
    /// Always appends with the shared pen and never removes, so callers manage the cleanup.
    /// </summary>
    private void DrawGeometry(Geometry geometry)
    {
        //最终产生的新图形   
        DrawingVisual newVisual = new DrawingVisual();
        using (DrawingContext drawingContext = newVisual.RenderOpen())
        {
            drawingContext.DrawGeometry(null, _lastCreatedPen, geometry);
        }
        _visualChildren.Add(newVisual);
    }

    /// <summary>
    /// 用于绘制全视图线段
    /// </summary>
    /// <param name="p0">起点</param>
    /// <param name="p1">控制点</param>
    /// <param name="p2">控制点</param>
    /// <param name="p3">终点</param>
    public void DrawCubicBezierLineWithoutControlPoint(Point p0, Point p1, Point p2, Point p3)
    {
        // Cubic counterpart of the quadratic method above; it also only appends.
        StreamGeometry geometry = new StreamGeometry();
        using (StreamGeometryContext ctx = geometry.Open())
        {
            ctx.BeginFigure(p0, false, false);
            ctx.BezierTo(p1, p2, p3, true, true);
        }

        DrawGeometry(geometry);
    }

    /// <summary>
    /// 绘制三阶段贝塞尔的路径
    /// </summary>
    /// <param name="p0">起点</param>
    /// <param name="p1">控制点</param>
    /// <param name="p2">控制点</param>
    /// <param name="p3">终点</param>
    /// <param name="devicePoint">鼠标指针位置</param>
    /// <param name="isRemoveLast">是否删除上一次创建的图形</param>
    /// <param name="isClosed">是否绘制闭合</param>
    public void DrawCubicBezierLine(Point p0, Point p1, Point p2, Point p3, Point devicePoint, bool isRemoveLast, bool isClosed)
    {
        // The pointer position is not nullable here, so the pointer marker and the dashed helper
        // to p2 are always drawn.
        DrawingVisual drawingVisual = new DrawingVisual();

        using (DrawingContext drawingContext = drawingVisual.RenderOpen())
        {
            //带笔触
            Pen strokedPen = new Pen(FreeShapeInfo.FreeStroke, lastCreatedPen)
                { DashStyle = new DashStyle(new double[] { 2, 2 }, 2) };
            strokedPen.Freeze();

            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext ctx = geometry.Open())
            {
                ctx.BeginFigure(p0, false, false);
                ctx.BezierTo(p1, p2, p3, true, true);
            }

            drawingContext.DrawGeometry(null, _lastCreatedPen, geometry);

            ////绘制点
            drawingContext.DrawEllipse(FreeShapeInfo.FreeStroke, null, p3, RadiuX, RadiuX);

            drawingContext.DrawEllipse(FreeShapeInfo.FreeStroke, null, devicePoint, RadiuX, RadiuX);
            //画辅助线
            drawingContext.DrawLine(strokedPen, devicePoint, p2);
            //画点
            drawingContext.DrawEllipse(FreeShapeInfo.FreeStroke, null, p2, RadiuX, RadiuX);
        }

        // 判断是否为闭合路径，如果是，需要移除掉最后添加的线形状
        if (_visualChildren.Count > 0)
        {
            // Same trimming as DrawBesizerFreeLine: both flags remove two visuals, either one
            // alone removes one.
            if (isRemoveLast)
            {
                RemoveLast();
                if (isClosed)
                {
                    RemoveLast();
                }
            }
            else if (isClosed)
            {
                RemoveLast();
            }
        }

        _visualChildren.Add(drawingVisual);
    }

    /// <summary>
    /// 绘制自由线。
    /// </summary>
    /// <param name="prePoint">左端点</param>
    /// <param name="currentPoint">右端点</param>
    /// <param name="removeLast">是否需要删除上一条线段（临时线段）</param>
    /// <param name="isClosed">是否闭合，若闭合也删除上一条线段（临时线段）</param>
    public void DrawFreeLine(Point prePoint, Point currentPoint, bool removeLast, bool isClosed)
    {
        // Draws a straight segment with a marker at its new end, then replaces the previous
        // temporary segment when asked.
        DrawingVisual drawingVisual = new DrawingVisual();

        using (DrawingContext drawingContext = drawingVisual.RenderOpen())
        {
            drawingContext.DrawLine(_lastCreatedPen, prePoint, currentPoint);
            drawingContext.DrawEllipse(FreeShapeInfo.FreeStroke, null, currentPoint, RadiuX, RadiuX);
        }
        if (_visualChildren.Count > 0)
        {
            // Either flag removes exactly one visual, and only when the collection is not empty.
            if (removeLast || isClosed)
            {
                RemoveLast();
            }
        }

        _visualChildren.Add(drawingVisual);
    }

    /// <summary>
    /// 绘制多边形
    /// </summary>
    /// <param name="prePoint">左端点</param>
    /// <param name="currentPoint">右端点</param>
    /// <param name="remove">是否需要删除上一条线段（临时线段）</param>
    /// <param name="isClosed">是否闭合，若闭合也删除上一条线段（临时线段）</param>
    /// <param name="allPoints">全部的点位置</param>
    /// <param name="getCorrect">是否矫正</param>
    public void DrawPolygon(Point prePoint, Point currentPoint, List<Point> allPoints, bool remove, bool isClosed, bool getCorrect)
    {
        // The temporary segment is removed before anything is drawn or the fill is refreshed, so
        // RemoveLast acts on the previous preview.
        if (_visualChildren.Count > 0)
        {
            if (remove || isClosed)
            {
                RemoveLast();
            }
        }

        DrawingVisual drawingVisual = new DrawingVisual();

        using (DrawingContext drawingContext = drawingVisual.RenderOpen())
        {
            drawingContext.DrawLine(_lastCreatedPen, prePoint, currentPoint);
            // When getCorrect is set, the current point's marker turns red.
            drawingContext.DrawEllipse(getCorrect ? Brushes.Red : FreeShapeInfo.FreeStroke, _lastCreatedPen, currentPoint, RadiuX, RadiuX);

            // With two or more stored points, the fill polygon is redrawn; with fewer, the start
            // point gets its own marker instead. Example: a single stored point draws markers on
            // both ends of the first segment.
            if (allPoints.Count >= 2)
            {
                // The fill goes into the separate visual at index 0, not into this drawing
                // context, so it stays beneath all segments.
                InsertPolygonFillVisual(allPoints, currentPoint);
            }
            else
            {
                drawingContext.DrawEllipse(FreeShapeInfo.FreeStroke, null, prePoint, RadiuX, RadiuX);
            }
        }

        _visualChildren.Add(drawingVisual);
    }

    /// <summary>
    /// 绘制虚线、实线线段。
    /// </summary>
    /// <param name="prePoint">左端点</param>
    /// <param name="currentPoint">右端点</param>
    /// <param name="remove">是否需要删除上一条线段（临时线段）</param>
    public void DrawLine(Point prePoint, Point currentPoint, bool remove, double strokeThickness, Brush stroke, DoubleCollection array)
    {
        // Dashed or solid line in the caller's stroke, thickness and dash array (offset 2), with
        // markers on both ends.
        DrawingVisual drawingVisual = new DrawingVisual();

        using (DrawingContext drawingContext = drawingVisual.RenderOpen())
        {
            //带笔触
            Pen strokedPen = new Pen(stroke, strokeThickness)
            {
                DashStyle = new DashStyle(array, 2),
            };
            strokedPen.Freeze();
            drawingContext.DrawLine(strokedPen, prePoint, currentPoint);
            drawingContext.DrawEllipse(FreeShapeInfo.FreeStroke, _lastCreatedPen, prePoint, RadiuX, RadiuX);
            drawingContext.DrawEllipse(FreeShapeInfo.FreeStroke, _lastCreatedPen, currentPoint, RadiuX, RadiuX);
        }
        // Runs after drawing: the old preview is removed only when the collection has children and
        // remove is set.
        if (_visualChildren.Count > 0 & remove) RemoveLast();

        _visualChildren.Add(drawingVisual);
    }

    /// <summary>
    /// 直角标尺的小标尺
    /// </summary>
    /// <param name="prePoint">左端点</param>
    /// <param name="currentPoint">右端点</param>
    /// <param name="remove">是否需要移除上一个figure</param>
    /// <param name="bIntersect">是否相交</param>
    public void DrawSegment(Point prePoint, Point currentPoint, bool remove, bool bIntersect)
    {
        // Draws a segment with a 7-unit tick at each end, both on the same side, like a small
        // ruler.
        DrawingVisual drawingVisual = new DrawingVisual();
        using (DrawingContext drawingContext = drawingVisual.RenderOpen())
        {
            //线段右侧
            Vector firstVector = currentPoint - prePoint;
            // Example: prePoint (0,0), currentPoint (10,0) gives v = (10,0); rotated by -90 it
            // becomes (0,-10), normalised to (0,-1), so the first tick runs to (0,-7).
            Vector rightVector = GetRotateVector(firstVector, -90);
            rightVector.Normalize();
            drawingContext.DrawLine(_lastCreatedPen, prePoint + rightVector * 7,
                prePoint);
            drawingContext.DrawLine(_lastCreatedPen, prePoint, currentPoint);

            //线段左侧
            firstVector = -firstVector;
            // The vector is reversed, then turned +90, which lands on the same side as the first
            // tick: with the example above, (-10,0) becomes (0,-10), so the second tick runs from
            // (10,0) to (10,-7).
            rightVector = GetRotateVector(firstVector, 90);
            rightVector.Normalize();
            drawingContext.DrawLine(_lastCreatedPen, currentPoint, currentPoint + rightVector * 7);
            drawingContext.DrawEllipse(FreeShapeInfo.FreeStroke, _lastCreatedPen, prePoint, RadiuX, RadiuX);
            // When bIntersect is set, the end marker turns red.
            drawingContext.DrawEllipse(bIntersect ? Brushes.Red : FreeShapeInfo.FreeStroke, _lastCreatedPen, currentPoint, RadiuX, RadiuX);
        }
        if (_visualChildren.Count > 0 & remove) RemoveLast();

        _visualChildren.Add(drawingVisual);
    }

    /// <summary>
    /// 获取[向量]旋转指定角度后的向量
    /// </summary>
    /// <param name="v">向量</param>
    /// <param name="angle">旋转角度</param>
    /// <returns></returns>
    private Vector GetRotateVector(Vector v, double angle)
    {
        // Rotation matrix with the angle in degrees; multiplying the vector by it turns the
        // direction and keeps the length.
        Matrix matrix1 = Matrix.Identity;
        matrix1.Rotate(angle);
        return Vector.Multiply(v, matrix1);
    }

    /// <summary>
    /// 绘制辅助线，横线、竖线、辅助线叉。
    /// </summary>
    /// <param name="intersectPoints">相交点。</param>
    /// <param name="prePoint">前一个点。</param>
    /// <param name="currentPoint">当前点。</param>
    /// <param name="remove">是否需要移除前一个。</param>
    public void DrawGuides(List<Point> intersectPoints, Point prePoint, Point currentPoint, bool remove, Point? intersection)
    {
        // Draws the current guide segment with its end markers, red markers at each intersection,
        // and an optional dashed right-angle square.
        DrawingVisual drawingVisual = new DrawingVisual();

        using (DrawingContext drawingContext = drawingVisual.RenderOpen())
        {
            drawingContext.DrawLine(_lastCreatedPen, prePoint, currentPoint);
            drawingContext.DrawEllipse(FreeShapeInfo.FreeStroke, _lastCreatedPen, prePoint, RadiuX, RadiuX);
            drawingContext.DrawEllipse(FreeShapeInfo.FreeStroke, _lastCreatedPen, currentPoint, RadiuX, RadiuX);

            // Each supplied intersection point gets its own red marker.
            foreach (Point point in intersectPoints)
            {
                drawingContext.DrawEllipse(Brushes.Red, _lastCreatedPen, point, RadiuX, RadiuX);
            }

            // The right-angle mark is a dashed square of side 16 with one corner at the
            // intersection.
            if (null != intersection)
            {
                Pen pen1 = new Pen(Brushes.Red, lastCreatedPen)
                    { DashStyle = new DashStyle(new double[] { 2, 2 }, 2) };
                pen1.Freeze();
                Vector vector1 = prePoint - intersection.Value;
                Vector vector2 = currentPoint - intersection.Value;
                // The longer arm of the angle gives one side direction of the square.
                Vector lengthMax = vector1.Length > vector2.Length ? vector1 : vector2;
                lengthMax.Normalize();
                Point point1 = intersection.Value + lengthMax * 16;
                // The second side direction is the first one turned 90 degrees by the extension
                // method.
                Vector rotateVector = GeometryCalculatorExtensions.GetRotateVector(lengthMax, 90);
                Point point2 = intersection.Value + rotateVector * 16;
                // point3 is the corner opposite the intersection; the four lines below trace
                // intersection → point1 → point3 → point2 → intersection.
                Point point3 = point2 + lengthMax * 16;
                drawingContext.DrawLine(pen1, intersection.Value, point1);
                drawingContext.DrawLine(pen1, point1, point3);
                drawingContext.DrawLine(pen1, point3, point2);
                drawingContext.DrawLine(pen1, point2, intersection.Value);
            }
        }
        if (_visualChildren.Count > 0 & remove) RemoveLast();

        _visualChildren.Add(drawingVisual);
    }

    /// <summary>
    /// 绘制内切圆 / 外切圆。
    /// </summary>
    /// <param name="center">圆心</param>
    /// <param name="curPoint">最终圆的大小</param>
    /// <param name="remove">是否需要移除上一个图形。</param>
    /// <param name="bIntersect">设置是否需要标红。</param>
    public void DrawEllipse(Point center, Point curPoint, bool remove, bool bIntersect)
    {
        // Draws a centre marker, a circle through curPoint and a marker on curPoint. Example:
        // centre (0,0) and curPoint (3,4) give radius 5.
        DrawingVisual drawingVisual = new DrawingVisual();

        using (DrawingContext drawingContext = drawingVisual.RenderOpen())
        {
            // 画形状切的小工具
            drawingContext.DrawEllipse(FreeShapeInfo.FreeStroke, _lastCreatedPen, center, RadiuX, RadiuX);

            double radius = (curPoint - center).Length;
            // A Transparent fill, unlike a null fill, makes the circle's inside hit-testable in
            // WPF.
            drawingContext.DrawEllipse(Brushes.Transparent, _lastCreatedPen, center, radius, radius);
            drawingContext.DrawEllipse(bIntersect ? Brushes.Red : FreeShapeInfo.FreeStroke, _lastCreatedPen, curPoint, RadiuX, RadiuX);
        }
        if (_visualChildren.Count > 0 & remove) RemoveLast();

        _visualChildren.Add(drawingVisual);
    }

    /// <summary>
    /// 插入临时线形的填充。
    /// </summary>
    /// <param name="allPoints">所有锚点。</param>
    /// <param name="currentPoint">已存的最后一个锚点。</param>
    public void InsertPolygonFillVisual(List<Point> allPoints, Point currentPoint)
    {
        // Builds a closed, filled figure from the stored anchors plus currentPoint. It reads
        // allPoints[0], so the list must not be empty. Example: A, B with current C runs A → A → B
        // → C and closes back to A.
        StreamGeometry geometry = new StreamGeometry();
        using (StreamGeometryContext ctx = geometry.Open())
        {
            ctx.BeginFigure(allPoints[0], true, true);
            //放入多边形全部锚点 + 已存的最后一个锚点
            List<Point> newAllPoints = new List<Point>(allPoints);
            newAllPoints.Add(currentPoint);
            // PolyLineTo is called with isStroked false, so only the fill is visible and the
            // segment visuals supply the outline.
            ctx.PolyLineTo(newAllPoints, false, true);
        }

        // The default fill is cloned so setting its opacity to 0.5 does not change the shared
        // brush.
        SolidColorBrush fillBrush = ShapeDefaultInfo.DefaultFill.Clone();
        fillBrush.Opacity = 0.5;

        // The fill visual is reused only while it is still in the collection; after ClearValue,
        // RemovePolygon or a trim, a new one is inserted at index 0 so it stays under every
        // segment.
        if (!_visualChildren.Contains(polygonFillVisual))
        {
            polygonFillVisual = new DrawingVisual();
            _visualChildren.Insert(0, polygonFillVisual);
        }

        // RenderOpen replaces the visual's previous content, so each call redraws the whole fill.
        using (DrawingContext drawingContext = polygonFillVisual.RenderOpen())
        {
            //绘制描绘和填充到polygonFillVisual
            drawingContext.DrawGeometry(fillBrush, null, geometry);
        }
    }

    /// <summary>
    /// 移除线形的填充。
    /// </summary>
    public void RemovePolygon()
    {
        // The field keeps its reference after removal, and InsertPolygonFillVisual then creates a
        // fresh visual because Contains is false.
        if (_visualChildren.Contains(polygonFillVisual))
        {
            _visualChildren.Remove(polygonFillVisual);
        }
    }

    /// <summary>
    /// 绘制自由线(全视图)
    /// </summary>
    /// <param name="freeLinePoints">自由线点的集合</param>
    /// <param name="bezierInfos">贝塞尔相关信息</param>
    /// <param name="isClosed">是否闭合</param>
    public void DrawFreeLineAll(List<Point> freeLinePoints, BezierInfos bezierInfos, bool isClosed)
    {
        // Appends the whole free shape with the default fill and shared pen, without the opacity,
        // rotation or clearing that DrawFreeLineAllView applies.
        DrawingVisual drawingVisual = new DrawingVisual();

        using (DrawingContext drawingContext = drawingVisual.RenderOpen())
        {
            Geometry geometry = GeometryHelper.GetBezierGeometry(freeLinePoints, bezierInfos, isClosed, true);
            //绘制描绘和填充
            drawingContext.DrawGeometry(ShapeDefaultInfo.DefaultFill, _lastCreatedPen, geometry);
        }

        _visualChildren.Add(drawingVisual);
    }

    /// <summary>
    /// 获取或新的标志
    /// </summary>
    /// <param name="isNew"></param>
    public void SetGetNewViewInfo(bool isNew)
    {
        // Only stores the flag on the view info object.
        _adornerViewInfo.IsGetCorrectViewInfo = isNew;
    }

    /// <summary>
    /// 移除最后一个线段。
    /// </summary>
    public void RemoveLast()
    {
        // Does nothing on an empty collection, which lets the drawing methods call it without
        // counting children first.
        if (_visualChildren.Count >= 1)
        {
            _visualChildren.RemoveAt(_visualChildren.Count - 1);
        }
    }

    /// <summary>
    /// 移除全部线段。
    /// </summary>
    /// <param name="pointCount">线段总数</param>
    public void RemoveRange(int pointCount)
    {
        //须删除的索引实际应该是 pointCount - 1
        int index = pointCount - 1;
        //需删除的是超出 pointCount - 1 的线段
        int count = _visualChildren.Count - (pointCount - 1);
        // Keeps the first pointCount - 1 visuals and removes the rest. Example: 6 children and
        // pointCount 4 give index 3 and count 3, removing indices 3 to 5. A fill visual at index 0
        // counts among the visuals kept.
        if (_visualChildren.Count > pointCount - 1)
        {
            _visualChildren.RemoveRange(index, count);
        }
    }

    /// <summary>
    /// 添加为对象。
    /// </summary>
    /// <param name="visual">欲添加的对象。</param>
    public void AddVisual(Visual visual)
    {
        // Appended on top of every existing visual, with no removal.
        _visualChildren.Add(visual);
    }

    /// <summary>
    /// 当显示对象个数
    /// </summary>
    protected override int VisualChildrenCount
    {
        get
        {
            // WPF asks for this count to walk the adorner's visual children, so every visual in
            // the collection is rendered.
            return _visualChildren.Count;
        }
    }

    /// <summary>
    /// 对象访问器
    /// </summary>
    /// <param name="index">索引</param>
    /// <returns>可视对象</returns>
    /// <exception cref="ArgumentOutOfRangeException">索引超限</exception>
    protected override Visual GetVisualChild(int index)
    {
        // Indices outside 0 to Count - 1 throw instead of reaching the collection indexer.
        if (index < 0 || index >= _visualChildren.Count)
        {
            throw new ArgumentOutOfRangeException();
        }

        return _visualChildren[index];
    }
}
