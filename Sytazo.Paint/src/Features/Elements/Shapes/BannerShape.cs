/*
 * Builds a banner from five WPF stream geometries: a center panel, two side wing pieces and two
 * fold pieces under the wings. All five share one list of 26 key points. Dragging either control
 * handle changes _scale[0] (wing-body width fraction) or _scaleY (height fraction), and then
 * control points, text placement and every geometry are rebuilt in that order. The key points are
 * computed for the right half and mirrored to the left. The adjust values round-trip through a
 * preset geometry record for saving.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Storage.Standard;
using Sytazo.Windows.Media;
using Geometry = System.Windows.Media.Geometry;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace Sytazo.Paint.Features.Elements.Shapes;

/// <summary>
/// 横幅形状
/// </summary>
internal class BannerShape : ShapeBase
{
    /// <summary>
    /// Brush for the two side wing pieces; OnRender swaps it for transparent when Fill has no
    /// color.
    /// </summary>
    private static SolidColorBrush DarkBrush => BrushCreator.GetOrCreate("#4B000000");

    /// <summary>
    /// Brush for the two fold pieces under the wings, likewise replaced by transparent when Fill
    /// has no color.
    /// </summary>
    private static SolidColorBrush DarkerBrush => BrushCreator.GetOrCreate("#64000000");

    /// <summary>
    /// Width fraction of each fold piece behind the center panel, e.g. 40 for a width of 150.
    /// Handle 0's upper drag limit is W·(1 − 2·4/15)/2 = 7W/30, i.e. 35 for W = 150.
    /// </summary>
    private const double UnvisualWidthPercent = 4d / 15d;

    /// <summary>
    /// Horizontal radius of every arc as a fraction of width, e.g. 5 for a width of 150;
    /// GetAllPoints also uses it to offset the arc end points.
    /// </summary>
    private const double ArcWidthPercent = 1d / 30d;
    /// <summary>
    /// Used here as a height fraction: handle 1 can move the fold height down to at most
    /// 0.4·Height.
    /// </summary>
    private const double LeftDarkAreaPercent = 2d / 5d;

    /// <summary>
    /// 绘制中的关键点
    /// </summary>
    private List<Point> _allPoints;

    /// <summary>
    /// Index 0 is the wing-body width as a fraction of Width, moved by handle 0 and saved in adjust
    /// 0. Index 1 is how far each wing tip's notch (point index 4) reaches inward, and only a
    /// loaded adjust 1 changes it.
    /// </summary>
    private readonly double[] _scale = [0.2, 0.1];

    /// <summary>
    /// Vertical arc radius as a fraction of the fold height; it is also the y offset of the curl
    /// points at index 1 and index 7 and their mirrors.
    /// </summary>
    private const double ArcHeightPercent = 0.25;

    /// <summary>
    /// Cached pieces that RedrawGeometry rebuilds together and that OnRender and GetShapePath read;
    /// only the center piece becomes BaseGeometry.
    /// </summary>
    private Geometry _centerGeometry;
    private Geometry _leftGeometry;
    private Geometry _rightGeometry;
    private Geometry _darkLeftGeometry;
    private Geometry _darkRightGeometry;

    /// <summary>
    /// 圆弧y方向上的缩放大小
    /// </summary>
    private double _scaleY = 0.2;

    /// <summary>
    /// Default key points span 150 by 88; GetAllPoints reads only Size and the scale fields, not
    /// these points.
    /// </summary>
    public BannerShape()
    {
        KeyPoints =
        [
            new(0, 0),
            new(150, 0),
            new(0, 88)
        ];
    }

    /// <summary>
    /// Text spans the width minus both wing-body strips and sits above a bottom margin equal to the
    /// fold height; with Width 150, Height 88 and the defaults that is 90 wide with a margin of
    /// 17.6.
    /// </summary>
    protected override TextEditorLocationInfoSetResult UpdateTextEditorLocationInfo(Size size)
    {
        return new()
        {
            Width = size.Width * (1 - _scale[0] * 2),
            Margin = new(0, 0, 0, _scaleY * size.Height)
        };
    }

    /// <summary>
    /// Handle 0 sits on the bottom edge at the inner edge of the left wing body, and handle 1 sits
    /// at the same X at the fold height, matching DrawPreviewGeometry reading X for 0 and Y for 1.
    /// </summary>
    protected override void ClearAndSetControlPoints()
    {
        ControlPoints.Clear();
        ControlPoints.Add(0, new(Size.Width * _scale[0], Size.Height));
        ControlPoints.Add(1, new(Size.Width * _scale[0], Size.Height * _scaleY));
    }

    public override void DrawPreviewGeometry(int index, Point point)
    {
        switch (index)
        {
            // Handle 0 turns the pointer's X into the wing-body width, passed to the helper with
            // bounds 0.1·W and 7W/30; for W = 150 those are 15 and 35, so _scale[0] stays between
            // 0.1 and about 0.233.
            case 0:
                var minLength = _scale[1] * Size.Width; //不能小于翼尖长度
                var maxLength = Size.Width * (1 - UnvisualWidthPercent * 2) / 2; //不能为负值
                var length = ShapeElementHelper.GetValueBetweenMinAndMax(point.X, minLength, maxLength);
                _scale[0] = length / Size.Width;
                break;

            // Handle 1 turns the pointer's Y into the fold height, passed to the helper with
            // bounds 0 and 0.4·Height and then stored as a fraction of Height.
            case 1:
                const int miner = 0;
                var maxer = LeftDarkAreaPercent * Size.Height;
                var value = ShapeElementHelper.GetValueBetweenMinAndMax(point.Y, miner, maxer);
                _scaleY = value / Size.Height;
                break;

            // Unknown handle indices leave all state and geometry untouched.
            default:
                return;
        }

        // These refresh in this order only after a scale has changed, because control points, text
        // placement and geometry all read the new fractions.
        ClearAndSetControlPoints();
        SetTextLocationInfo();
        RedrawGeometry();
    }

    public override void RedrawGeometry()
    {
        // Key points must be recomputed first because each Get*Geometry call below indexes into
        // _allPoints.
        _allPoints = GetAllPoints();
        _centerGeometry = GetCenterGeometry();
        _leftGeometry = GetLeftGeometry();
        _rightGeometry = GetRightGeometry();
        _darkLeftGeometry = GetDarkLeftGeometry();
        _darkRightGeometry = GetDarkRightGeometry();
        // Only the center panel is exposed as BaseGeometry; the wing and fold pieces are drawn
        // separately in OnRender and added to the path in GetShapePath.
        BaseGeometry = _centerGeometry;
        InvalidateVisual();
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        // The center is painted first so that the wing and fold overlays land on top of it with
        // the shared pen.
        RefreshPen(DefaultPen);
        drawingContext.DrawGeometry(Fill, DefaultPen, _centerGeometry);
        // When ColorHelper reports Fill as no color, the overlays become transparent and only
        // their outlines show; otherwise the wings get DarkBrush and the folds DarkerBrush.
        var highLight = ColorHelper.IsNoColor(Fill?.ToString()) ? Brushes.Transparent : DarkBrush;
        var highDarkLight = ColorHelper.IsNoColor(Fill?.ToString()) ? Brushes.Transparent : DarkerBrush;
        drawingContext.DrawGeometry(highLight, DefaultPen, _leftGeometry);
        drawingContext.DrawGeometry(highLight, DefaultPen, _rightGeometry);
        drawingContext.DrawGeometry(highDarkLight, DefaultPen, _darkLeftGeometry);
        drawingContext.DrawGeometry(highDarkLight, DefaultPen, _darkRightGeometry);
    }

    /// <summary>
    /// Concatenates the outlined path data of all five pieces, center first, formatted with the
    /// invariant culture so decimals always use a dot.
    /// </summary>
    public override string GetShapePath()
    {
        return string.Concat(
            new[]
            {
                _centerGeometry.GetOutlinedPathGeometry().ToString(CultureInfo.InvariantCulture),
                _leftGeometry.GetOutlinedPathGeometry().ToString(CultureInfo.InvariantCulture),
                _rightGeometry.GetOutlinedPathGeometry().ToString(CultureInfo.InvariantCulture),
                _darkLeftGeometry.GetOutlinedPathGeometry().ToString(CultureInfo.InvariantCulture),
                _darkRightGeometry.GetOutlinedPathGeometry().ToString(CultureInfo.InvariantCulture)
            }
        );
    }

    /// <summary>
    /// Adjust 0 carries _scale[0] and _scaleY, and adjust 1 carries _scale[1]; SetGeometrySaveInfo
    /// reads them back from the same slots.
    /// </summary>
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
                    ScaleX = _scale[0],
                    ScaleY = _scaleY
                },
                new()
                {
                    Id = "1",
                    ScaleX = _scale[1]
                }
            ]
        };
    }

    /// <summary>
    /// A null geometry or adjust list keeps the current fractions, and the count checks let a save
    /// with fewer adjusts restore only what it has.
    /// </summary>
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
            _scale[0] = adjusts[0].ScaleX;
            _scaleY = adjusts[0].ScaleY;
        }

        if (adjusts.Count > 1)
        {
            _scale[1] = adjusts[1].ScaleX;
        }
    }

    /// <summary>
    /// 计算弧形半径
    /// </summary>
    private Size EllipseSize => new(ArcWidthPercent * Size.Width, _scaleY * Size.Height * ArcHeightPercent);

    /// <summary>
    /// 求右边深色遮挡阴影区域
    /// 采用Y轴旋转所求geometry
    /// </summary>
    /// <returns>右边深色遮挡阴影区域</returns>
    private Geometry GetDarkRightGeometry()
    {
        // Closed figure through points 7 to 12, spanning x 80 to 120 for W = 150 and H = 88. Every
        // arc uses EllipseSize, W/30 by _scaleY·H/4, which is 5 by 4.4 at the defaults.
        var geo = new StreamGeometry();
        using (var context = geo.Open())
        {
            context.BeginFigure(_allPoints[7], true, true);
            context.ArcTo(_allPoints[8], EllipseSize, 0, false, SweepDirection.Clockwise, true, true);
            context.LineTo(_allPoints[9], true, true);
            context.ArcTo(_allPoints[10], EllipseSize, 0, false, SweepDirection.Counterclockwise, true, true);
            context.ArcTo(_allPoints[11], EllipseSize, 0, false, SweepDirection.Counterclockwise, true, true);
            context.LineTo(_allPoints[12], true, true);
        }

        return geo;
    }

    /// <summary>
    /// 求左边深色遮挡阴影区域
    /// 采用Y轴旋转所求geometry
    /// </summary>
    private Geometry GetDarkLeftGeometry()
    {
        // Points 13 to 18 are the reflections of 12 down to 7. Traversing them in reverse order
        // after reflecting keeps the same sweep directions as the right fold piece.
        var geo = new StreamGeometry();
        using (var context = geo.Open())
        {
            context.BeginFigure(_allPoints[13], true, true);
            context.LineTo(_allPoints[14], true, true);
            context.ArcTo(_allPoints[15], EllipseSize, 0, false, SweepDirection.Counterclockwise, true, true);
            context.ArcTo(_allPoints[16], EllipseSize, 0, false, SweepDirection.Counterclockwise, true, true);
            context.LineTo(_allPoints[17], true, true);
            context.ArcTo(_allPoints[18], EllipseSize, 0, false, SweepDirection.Clockwise, true, true);
        }

        return geo;
    }

    /// <summary>
    /// 右侧翼区域求取
    /// </summary>
    /// <returns>右侧翼区域</returns>
    private Geometry GetRightGeometry()
    {
        // Right wing: the notched outer edge through points 2 to 6, then the curl arcs to 7 and 8
        // and the fold edge to 10, closed back to 2. For W = 150 and H = 88 its outer part spans x
        // 120 to 150.
        var geo = new StreamGeometry();
        using (var context = geo.Open())
        {
            context.BeginFigure(_allPoints[2], true, true);
            // IsSmoothJoin decides the joins only on the straight outer edges; the arcs always
            // pass true.
            context.LineTo(_allPoints[3], true, IsSmoothJoin);
            context.LineTo(_allPoints[4], true, IsSmoothJoin);
            context.LineTo(_allPoints[5], true, IsSmoothJoin);
            context.LineTo(_allPoints[6], true, IsSmoothJoin);
            context.ArcTo(_allPoints[7], EllipseSize, 0, false, SweepDirection.Clockwise, true, true);
            context.ArcTo(_allPoints[8], EllipseSize, 0, false, SweepDirection.Clockwise, true, true);
            context.LineTo(_allPoints[9], true, true);
            context.ArcTo(_allPoints[10], EllipseSize, 0, false, SweepDirection.Counterclockwise, true, true);
        }

        return geo;
    }

    /// <summary>
    /// 左侧翼区域
    /// </summary>
    /// <returns>左侧翼区域</returns>
    private Geometry GetLeftGeometry()
    {
        // Left wing from points 15 to 23, the reflections of 10 down to 2, traversed in reverse so
        // the sweeps match the right wing.
        var geo = new StreamGeometry();
        using (var context = geo.Open())
        {
            context.BeginFigure(_allPoints[15], true, true);
            context.ArcTo(_allPoints[16], EllipseSize, 0, false, SweepDirection.Counterclockwise, true, true);
            context.LineTo(_allPoints[17], true, true);
            context.ArcTo(_allPoints[18], EllipseSize, 0, false, SweepDirection.Clockwise, true, true);
            context.ArcTo(_allPoints[19], EllipseSize, 0, false, SweepDirection.Clockwise, true, true);
            context.LineTo(_allPoints[20], true, IsSmoothJoin);
            context.LineTo(_allPoints[21], true, IsSmoothJoin);
            context.LineTo(_allPoints[22], true, IsSmoothJoin);
            context.LineTo(_allPoints[23], true, IsSmoothJoin);
        }

        return geo;
    }

    /// <summary>
    /// 正中间区域
    /// </summary>
    /// <returns>中间区域</returns>
    private Geometry GetCenterGeometry()
    {
        // Front panel outline: the top curl 0 to 1 and the right edge 2 to 6, then down via 7 and
        // 12, across to the mirrored 13 and 18, and up the left side 19 to 25, closed back to 0.
        var geo = new StreamGeometry();
        using (var context = geo.Open())
        {
            context.BeginFigure(_allPoints[0], true, true);
            context.ArcTo(_allPoints[1], EllipseSize, 0, false, SweepDirection.Clockwise, true, true);
            context.LineTo(_allPoints[2], true, true);
            context.LineTo(_allPoints[3], true, true);
            context.LineTo(_allPoints[4], true, true);
            context.LineTo(_allPoints[5], true, true);
            context.LineTo(_allPoints[6], true, true);
            context.ArcTo(_allPoints[7], EllipseSize, 0, false, SweepDirection.Clockwise, true, true);
            context.LineTo(_allPoints[12], true, true);
            context.LineTo(_allPoints[13], true, true);
            context.LineTo(_allPoints[18], true, true);
            context.ArcTo(_allPoints[19], EllipseSize, 0, false, SweepDirection.Clockwise, true, true);
            context.LineTo(_allPoints[20], true, true);
            context.LineTo(_allPoints[21], true, true);
            context.LineTo(_allPoints[22], true, true);
            context.LineTo(_allPoints[23], true, true);
            context.LineTo(_allPoints[24], true, true);
            context.ArcTo(_allPoints[25], EllipseSize, 0, false, SweepDirection.Clockwise, true, true);
        }

        return geo;
    }

    /// <summary>
    /// 返回横幅绘制中的所有关键点
    /// </summary>
    /// <returns>关键点</returns>
    private List<Point> GetAllPoints()
    {
        // 获得基准值用于计算
        var computedWidth = Size.Width * _scale[0];
        // With W = 150, H = 88 and the defaults, computedWidth is 30 and this is 17.6, giving
        // index 0 at (115, 0), index 4 at (135, 52.8) and index 12 at (80, 70.4). The trailing
        // labels count from 1, so 点1 is index 0.
        var computedHeight = Size.Height * _scaleY;

        // 求右半部分关键点
        var points = new List<Point>
        {
            new(Size.Width - (computedWidth + ArcWidthPercent * Size.Width), 0), //点1
            new(Size.Width - computedWidth, computedHeight * ArcHeightPercent), //点2
            new(Size.Width - computedWidth, computedHeight), //点3
            new(Size.Width, computedHeight), //点4
            new(
                Size.Width - Size.Width * _scale[1],
                (Size.Height - computedHeight) * 0.5 + computedHeight), //点5
            new(Size.Width, Size.Height), //点6
            new(
                Size.Width * (1 - _scale[0] - UnvisualWidthPercent) + ArcWidthPercent * Size.Width,
                Size.Height), //点7
            new(
                Size.Width * (1 - _scale[0] - UnvisualWidthPercent),
                Size.Height - computedHeight * ArcHeightPercent), //点8
            new(
                Size.Width * (1 - _scale[0] - UnvisualWidthPercent) + ArcWidthPercent * Size.Width,
                Size.Height - computedHeight * 0.5), //点9
            new(
                Size.Width * (1 - _scale[0]) - ArcWidthPercent * Size.Width,
                Size.Height - computedHeight * 0.5), //点10
            new(Size.Width * (1 - _scale[0]), Size.Height - computedHeight * 0.75), //点11
            new(
                Size.Width * (1 - _scale[0]) - ArcWidthPercent * Size.Width,
                Size.Height - computedHeight), //点12
            new(Size.Width * (1 - _scale[0] - UnvisualWidthPercent), Size.Height - computedHeight) //点13
        };
        // Reflects each right-half point across the vertical center line, mapping x to W − x and
        // keeping y.
        var pointsReverse = new List<Point>();
        foreach (var point in points)
        {
            pointsReverse.Add(new(Size.Width - point.X, point.Y));
        }

        // Reversing before appending makes index 13 + j the mirror of index 12 − j (13 mirrors 12,
        // 25 mirrors 0 at (35, 0)), which the left-side geometries rely on; the list holds 26
        // points.
        pointsReverse.Reverse();
        points.AddRange(pointsReverse);

        return points;
    }
}
