/*
 * Adds two small ellipses to the main outline Geometries[0] taken from the ShapeFromStream base,
 * forming a trail from the single handle. The handle position is stored as fractions of Size and
 * saved as adjust 0. Every redraw first re-places the handle, then puts the small ellipse at the
 * handle and the larger one halfway toward a point computed on the shape's ellipse. The three
 * pieces are drawn, combined and exported together.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Storage.Standard;
using Geometry = System.Windows.Media.Geometry;
using Point = System.Windows.Point;

namespace Sytazo.Paint.Features.Elements.Shapes;

/// <summary>
/// 气球形状
/// </summary>
internal class BubbleShape : ShapeFromStream
{
    private Geometry _geometry1;
    private Geometry _geometry2;
    private double _scaleX = 0.1;
    /// <summary>
    /// Handle Y as a fraction of Height; because the starting value is above 1, the handle begins
    /// below the bottom edge.
    /// </summary>
    private double _scaleY = 1.330188679245283;
    /// <summary>
    /// Radii of the small ellipse as fractions of Width and Height; the next pair sizes the larger
    /// ellipse.
    /// </summary>
    private const double Ellipse1XPercent = 0.0472972972972973;
    private const double Ellipse1YPercent = 0.04245283018867924;
    private const double Ellipse2XPercent = 0.0777027027027027;
    private const double Ellipse2YPercent = 0.07075471698113207;

    public BubbleShape() : base(ShapeType.Bubble)
    {
    }

    /// <summary>
    /// Puts handle 0 at the stored fractions of Size, e.g. (15, 133) for a 150 by 100 shape with
    /// the defaults.
    /// </summary>
    protected override void ClearAndSetControlPoints()
    {
        ControlPoints.Clear();
        ControlPoints.Add(0, new(Size.Width * _scaleX, Size.Height * _scaleY));
    }

    public override void DrawPreviewGeometry(int index, Point point)
    {
        // The pointer position becomes the new fractions directly with no bounds, so the handle
        // may sit outside the shape.
        _scaleX = point.X / Size.Width;
        _scaleY = point.Y / Size.Height;
        ClearAndSetControlPoints();
        RedrawGeometry();
    }

    public override void RedrawGeometry()
    {
        // The base redraw runs first, then the handle is re-placed, because both ellipses are
        // positioned from ControlPoints[0].
        base.RedrawGeometry();
        ClearAndSetControlPoints();
        _geometry1 = new EllipseGeometry(
            ControlPoints[0],
            Ellipse1XPercent * Size.Width,
            Ellipse1YPercent * Size.Height
        );

        var point = GetBigEllipseCenterPoint();
        _geometry2 = new EllipseGeometry(
            point,
            Ellipse2XPercent * Size.Width,
            Ellipse2YPercent * Size.Height
        );

        // 设置为起点的Geometry.
        BaseGeometry = Geometries[0];
        // Size is reset to the bounds of the main outline only, so ellipses outside it do not
        // enlarge Size.
        Size = BaseGeometry.Bounds.Size;
        InvalidateVisual();
    }

    public override string GetShapePath()
    {
        // Outline path data of the main shape followed by both ellipses, in invariant culture.
        return
            $"{BaseGeometry.GetOutlinedPathGeometry().ToString(CultureInfo.InvariantCulture)}" +
            $"{_geometry1.GetOutlinedPathGeometry().ToString(CultureInfo.InvariantCulture)}" +
            _geometry2.GetOutlinedPathGeometry().ToString(CultureInfo.InvariantCulture);
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        RefreshPen(DefaultPen);
        // The main outline is drawn first, then both ellipses over it with the same fill and pen.
        drawingContext.DrawGeometry(Fill, DefaultPen, Geometries[0]);
        drawingContext.DrawGeometry(Fill, DefaultPen, _geometry1);
        drawingContext.DrawGeometry(Fill, DefaultPen, _geometry2);
    }

    public override Geometry GetBaseGeometry()
    {
        // Merges both ellipses and the main outline into one geometry through the helper, whereas
        // BaseGeometry holds only the main outline.
        return ShapeElementHelper.GetCombinedGeometry(new() { _geometry1, _geometry2, Geometries[0] });
    }

    public override void SetSymmetry()
    {
        base.SetSymmetry();
        // Mirrors the handle horizontally after the base mirror has run, e.g. 0.1 becomes 0.9.
        _scaleX = 1 - _scaleX;
        ClearAndSetControlPoints();
        RedrawGeometry();
    }

    public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
    {
        return new PresetGeometry
        {
            GeometryType = ShapeType.ToString(),
            Adjusts =
            [
                new()
                {
                    Id = "0",
                    ScaleX = _scaleX,
                    ScaleY = _scaleY
                }
            ]
        };
    }

    public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
    {
        var geometry = (PresetGeometry)saveInfo.Geometry;
        var adjusts = geometry?.Adjusts;
        if (adjusts == null)
        {
            return;
        }

        if (adjusts.Count > 0)
        {
            _scaleX = adjusts[0].ScaleX;
            _scaleY = adjusts[0].ScaleY;
        }
    }

    /// <summary>
    /// 获取形状大圆中心点坐标
    /// </summary>
    /// <returns>大圆中心坐标</returns>
    private Point GetBigEllipseCenterPoint()
    {
        // 1、求出中心点与所求点连线所经过的大圆上的点
        var shadowPoint = ShapeElementHelper.GetLineAndEllipseInteractionPoint(
            ControlPoints[0],
            new(Size.Width / 2, Size.Height / 2),
            new(Size.Width / 2, Size.Height / 2)
        );

        // 2、所求点和该点上的点的中点即为所求点
        var point = new Point((ControlPoints[0].X + shadowPoint.X) / 2, (ControlPoints[0].Y + shadowPoint.Y) / 2);
        // The helper gets the handle, the center (W/2, H/2) and that same half-size pair;
        // averaging gives, for a handle at (15, 133) and a helper point (x, y), the center ((15 +
        // x)/2, (133 + y)/2).
        return point;
    }
}
