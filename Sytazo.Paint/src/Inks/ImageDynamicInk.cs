/*
 * Draws an image-stamp stroke live. The pen position is compared with the last stamp, and a new
 * copy of the image is placed only when the pen leaves the rectangle that stamp covers. The new
 * stamp is set roughly one image length further along the direction of movement. Each stamp centre
 * is adjusted so the image's top-left passes through a screen round trip, is stored in
 * _strokeKeyPoints and is drawn as its own DrawingVisual. AsStatic rebases those centres onto the
 * stroke's top-left corner and wraps them in an ImageStroke inside an ImageInk.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Mathematics.Geometries;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Linq;
using Sytazo.Paint.Settings;
using LineSegment = Sytazo.Windows.Mathematics.Geometries.LineSegment;

namespace Sytazo.Paint.Inks;

/// <summary>
/// 图片动态笔迹
/// </summary>
public class ImageDynamicInk : DynamicInk
{
    #region 字段

    /// <summary>
    /// Centres of every placed stamp, in adorned-element coordinates, in drawing order.
    /// </summary>
    private readonly StylusPointCollection _strokeKeyPoints;
    private readonly BitmapImage _inkImage;
    private readonly double _imageWidth;
    private readonly double _imageHeight;
    private readonly double _bitmapScale;
    /// <summary>
    /// Centre of the most recent stamp. CalculateDrawPoint measures the next step from this point.
    /// </summary>
    private StylusPoint _drawPoint;

    #endregion

    #region 构造方法

    /// <summary>
    /// 初始化图片动态笔迹类的新实例
    /// </summary>
    public ImageDynamicInk(UIElement adornedElement, InkBoardSettings state, double stateInkScale) : base(adornedElement,
        state)
    {
        // The displayed size is the pixel size × scale. For example, a 40×20 image at scale 0.5 is
        // drawn 20×10.
        IsHitTestVisible = false;
        _inkImage = state.InkImage;
        _bitmapScale = stateInkScale;
        _imageWidth = _inkImage.PixelWidth * _bitmapScale;
        _imageHeight = _inkImage.PixelHeight * _bitmapScale;

        _strokeKeyPoints = new StylusPointCollection();
    }

    #endregion

    /// <summary>
    /// 添加笔迹点
    /// </summary>
    /// <param name="point"></param>
    /// <param name="isLastPoint"></param>
    protected override void OnAppendPoint(StylusPoint point, bool isLastPoint)
    {
        // Every raw point is recorded, even when it places no stamp, because Points.Count decides
        // whether CalculateDrawPoint treats the point as the first one.
        Points.Add(point);
        var drawPoint = CalculateDrawPoint(point);
        if (!drawPoint.HasValue)
        {
            // Points that place no stamp return before base.OnAppendPoint, and this includes a
            // last point.
            return;
        }

        var p = drawPoint.Value.ToPoint();

        // The candidate centre is moved so the image's top-left goes through the screen round trip
        // before it is drawn and stored.
        var newDrawPoint = GetTopLeftPoint(p);
        var newStylusPoint = new StylusPoint(newDrawPoint.X, newDrawPoint.Y);
        DrawPoint(newStylusPoint);
        _strokeKeyPoints.Add(newStylusPoint);
        _drawPoint = newStylusPoint;

        base.OnAppendPoint(point, isLastPoint);
    }

    /// <summary>
    /// 将当前动态笔迹转为可保存的静态笔迹
    /// </summary>
    [Pure]
    public override Element AsStatic()
    {
        // Key points are shifted so they are relative to Location. For example, with a 20×10 image
        // and stamps at (50,50) and (80,50), the bounds expand by (10,5) to a top-left of (40,45),
        // and the points become (10,5) and (40,5).
        var topLeft = GetTopLeftPoint();
        var newStrokeKeyPoints =
            new StylusPointCollection(_strokeKeyPoints.Select(point =>
                new StylusPoint(point.X - topLeft.X, point.Y - topLeft.Y, point.PressureFactor)));
        var stroke = new ImageStroke(newStrokeKeyPoints, _inkImage, _bitmapScale);
        stroke.StrokePointDetailsList = StrokePointDetailsList;
        return new ImageInk(stroke)
        {
            Location = topLeft
        };
    }

    /// <summary>
    /// Takes the union of all stamp centres, grows it by half the image on every side to cover the
    /// drawn images, and returns that corner after the screen round trip.
    /// </summary>
    private Point GetTopLeftPoint()
    {
        Rect strokeBounds = Rect.Empty;
        _strokeKeyPoints.ForEach(x => strokeBounds.Union(x.ToPoint()));
        var bounds = strokeBounds.Expand(_imageWidth / 2, _imageHeight / 2, _imageWidth / 2, _imageHeight / 2);
        return SnapsToDevicePixel(bounds.TopLeft);
    }

    #region Private methods

    private void DrawPoint(StylusPoint point)
    {
        var drawingVisual = new DrawingVisual();
        using (var dc = drawingVisual.RenderOpen())
        {
            // The image is drawn centred on the point at its scaled size.
            var rect = new Rect(point.X - _imageWidth / 2, point.Y - _imageHeight / 2, _imageWidth, _imageHeight);
            dc.DrawImage(_inkImage, rect);
        }

        AddVisual(drawingVisual);
    }

    /// <summary>
    /// The first point of a stroke is stamped where it is. Later points are tested against a
    /// rectangle of image size centred on the last stamp. If the segment from that centre to the
    /// new point crosses no edge, the pen is still inside the rectangle and null is returned, so no
    /// stamp is placed.
    /// </summary>
    private StylusPoint? CalculateDrawPoint(StylusPoint point)
    {
        if (Points.Count < 2)
            return point;

        var updatingRect = GetSelfCentreRect(_drawPoint, _imageWidth, _imageHeight);
        var intersectPoint = LineSegmentInterscetsWithRect(
            new LineSegment(_drawPoint.ToPoint(), point.ToPoint()), updatingRect);
        if (!intersectPoint.HasValue)
        {
            return null;
        }

        // For a 20×20 image, last stamp at (0,0) and pen at (30,0), the segment hits the right
        // edge at (10,0) and the new stamp lands at (20,0), touching the previous one.
        return VectorPointTo(_drawPoint.ToPoint(), intersectPoint.Value, Math.Max(_imageWidth, _imageHeight));
    }

    private Point GetTopLeftPoint(Point point)
    {
        // 想要返回真实渲染时的坐标，图片左上角。
        // 如果点是按照像素四舍五入过的，那肯定是不准确的，需要将它转为精确控的点
        // 与屏幕坐标系做变换以避免误差
        Vector offset = new Vector(_imageWidth / 2, _imageHeight / 2);
        var topLeft = point - offset;
        return SnapsToDevicePixel(topLeft) + offset;
    }

    /// <summary>
    /// Converts the point to screen coordinates and back through AdornedElement. WPF requires the
    /// element to be connected to a presentation source for these calls.
    /// </summary>
    private Point SnapsToDevicePixel(Point point)
    {
        var screenPoint = AdornedElement.PointToScreen(point);
        return AdornedElement.PointFromScreen(screenPoint);
    }

    /// <summary>
    /// 将目标点根据出发点偏移指定长度
    /// </summary>
    private static StylusPoint VectorPointTo(Point a, Point b, double len)
    {
        // The vector runs from b back to a, so subtracting it moves away from a.
        var originVector = Point.Subtract(a, b);

        Point newPoint;

        // If the edge point is more than len/2 from a (near a corner), the step is capped at len
        // from a. For example, with a 20×20 image and the pen at (30,30), the corner (10,10) is
        // about 14.1 away, so the new centre is about (14.1,14.1). Otherwise a is mirrored through
        // b, placing the new centre twice the edge distance away.
        if ((originVector.Length * 2) > len)
        {
            // 图片比较小
            originVector.Normalize();
            originVector = Vector.Multiply(originVector, len);
            newPoint = Point.Subtract(a, originVector);
        }
        else
        {
            // 图片比较大
            newPoint = Point.Subtract(b, originVector);
        }

        return new StylusPoint(newPoint.X, newPoint.Y);
    }

    /// <summary>
    /// 获取以给定点为中心，给定长宽的矩形
    /// </summary>
    private static Rect GetSelfCentreRect(StylusPoint point, double width, double height)
    {
        return new Rect(point.X - width / 2, point.Y - height / 2, width, height);
    }

    /// <summary>
    /// 线段与矩形相求取交点
    /// </summary>
    private static Point? LineSegmentInterscetsWithRect(LineSegment s, Rect rect)
    {
        Point? intersectPoint = null;
        // A segment that reports itself invalid yields no intersection, so no stamp is placed.
        if (s.IsValid == false)
        {
            return intersectPoint;
        }

        List<LineSegment> edges = new List<LineSegment>();
        edges.Add(new LineSegment(rect.TopRight, rect.BottomRight));
        edges.Add(new LineSegment(rect.BottomRight, rect.BottomLeft));
        edges.Add(new LineSegment(rect.TopLeft, rect.TopRight));
        edges.Add(new LineSegment(rect.BottomLeft, rect.TopLeft));

        // Edges are tried in the order right, bottom, top, left, and the first one hit wins. At a
        // corner, two edges give the same point.
        foreach (var edge in edges)
        {
            var resPoint = LineSegment.Intersect(edge, s);
            if (resPoint != null)
            {
                intersectPoint = resPoint;
                break;
            }
        }

        return intersectPoint;
    }

    #endregion
}
