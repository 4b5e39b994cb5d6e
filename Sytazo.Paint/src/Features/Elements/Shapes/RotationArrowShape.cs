/*
 * Draws a curved arrow: a band along an ellipse centred at (Width, d), where d is
 * outerEllipseDiamter, that ends in an arrowhead whose tip touches the right edge.
 * RefreshOwnPoints derives d from Size and the two rates and fills pointList.
 * ClearAndSetControlPoints and RedrawGeometry both read pointList, so RefreshOwnPoints runs first.
 * Handle 3 sets the band thickness and handle 6 the arrowhead position, and IsMirror reflects
 * every X about the width.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Storage.Standard;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Media;
using Geometry = System.Windows.Media.Geometry;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace Sytazo.Paint.Features.Elements.Shapes {

internal class RotationArrowShape : ShapeBase {
    /// <summary>
    /// Points 0 and 9 sit at this fraction of the width. The other constant times MinValue is the
    /// arrowhead's full height, y6 − y4, whatever the band thickness, and half of it is the gap
    /// left below the tip.
    /// </summary>
    private const double INNER_CIRCUL_DIAMETER_INNER = 0.8;
    private const double INNER_CIRCULR_DIAMETER_MINOR = 0.49166666666666664;
    private StreamGeometry arrowEllipseGeometry;
    private StreamGeometry arrowHeadGeometry;
    private List<Point> pointList;
    private double outerEllipseDiamter;
    private double outerCenLineLength;
    private double innerEllipseLength;
    private static SolidColorBrush DarkBrush => BrushCreator.GetOrCreate("#32000000");
    /// <summary>
    /// Share of the width from the right edge to the arrowhead base: 0.25 puts points 3, 4, 6 and 7
    /// at x = 0.75·W. heightChangedRate is the band thickness in MinValue units.
    /// </summary>
    private double widthChangedRate = 0.25;
    private double heightChangedRate = 0.16666666666666666;

    public RotationArrowShape() {
      KeyPoints = new PointCollection() {
        new Point(0, 0),
        new Point(120, 0),
        new Point(0, 120)
      };
    }

    public override void RedrawGeometry() {
      double width = Size.Width;
      arrowEllipseGeometry = new StreamGeometry();
      // These are radii, not a diameter: every arc in both figures uses half-axes Width and d.
      Size innerMinorDiamterPoint = new Size(width, outerEllipseDiamter);
      using (var geometryContext = arrowEllipseGeometry.Open()) {
        geometryContext.BeginFigure(pointList[0], true, true);
        geometryContext.ArcTo(pointList[1], innerMinorDiamterPoint, 0, false, IsMirror ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true, IsSmoothJoin);
        geometryContext.ArcTo(pointList[2], innerMinorDiamterPoint, 0, false, IsMirror ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true, IsSmoothJoin);
        // The inner edge runs back toward point 9, so it sweeps the other way. Reflecting X
        // reverses the turning direction, which is why every sweep also swaps with IsMirror.
        geometryContext.ArcTo(pointList[9], innerMinorDiamterPoint, 0, false, IsMirror ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true, IsSmoothJoin);
      }
      arrowHeadGeometry = new StreamGeometry();
      using (var geometryContext = arrowHeadGeometry.Open()) {
        geometryContext.BeginFigure(pointList[1], true, true);
        geometryContext.ArcTo(pointList[3], innerMinorDiamterPoint, 0, false, IsMirror ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true, IsSmoothJoin);
        geometryContext.LineTo(pointList[4], true, IsSmoothJoin);
        geometryContext.LineTo(pointList[5], true, IsSmoothJoin);
        geometryContext.LineTo(pointList[6], true, IsSmoothJoin);
        geometryContext.LineTo(pointList[7], true, IsSmoothJoin);
        geometryContext.ArcTo(pointList[8], innerMinorDiamterPoint, 0, false, IsMirror ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true, true);
      }
      BaseGeometry = Geometry.Combine(arrowEllipseGeometry, arrowHeadGeometry, GeometryCombineMode.Xor, null);
      InvalidateVisual();
    }

    protected override void ClearAndSetControlPoints() {
      ControlPoints.Clear();
      ControlPoints.Add(3, pointList[3]);
      ControlPoints.Add(6, pointList[6]);
    }

    protected override void RefreshOwnPoints(double offsetx, double offsety) {
      // Height splits into 2·d plus half the band and half the constant. With Height 120, MinValue
      // 120 and the default rate, d = (120 − 29.5 − 10) / 2 = 40.25.
      outerEllipseDiamter = (Size.Height - INNER_CIRCULR_DIAMETER_MINOR * MinValue / 2 - heightChangedRate * MinValue / 2) / 2;
      outerCenLineLength = Size.Width > outerEllipseDiamter ? Size.Width : outerEllipseDiamter;
      innerEllipseLength = Size.Width > outerEllipseDiamter ? outerEllipseDiamter : Size.Width;
      pointList = GetAllPoints();
    }

    public override void DrawPreviewGeometry(int index, Point point) {
      if (index == 3) {
        double y1 = pointList[4].Y;
        double y2 = (pointList[4].Y + pointList[6].Y) / 2 - 0.5;
        double heightValue = ShapeElementHelper.GetValueBetweenMinAndMax(point.Y, y1, y2);
        // Y is held between point 4 and 0.5 above the midpoint of points 4 and 6, so the rate runs
        // from the constant 0.4917 down to 1 / MinValue and never reaches zero.
        heightChangedRate = (pointList[6].Y + pointList[4].Y - 2 * heightValue) / MinValue;
      }
      if (index == 6) {
        double x1 = IsMirror ? 0 : Size.Width / 3;
        double x2 = IsMirror ? Size.Width * 2 / 3 : Size.Width;
        double widthValue = ShapeElementHelper.GetValueBetweenMinAndMax(point.X, x1, x2);
        // Unmirrored, X is held in [W/3, W], and x = 90 on width 120 gives 0.25. Mirrored, X is
        // held in [0, 2W/3] and the rate is x/W, which gives the same 0 to 2/3 range.
        widthChangedRate = IsMirror ? widthValue / Size.Width : 1 - widthValue / Size.Width;
      }
      RefreshOwnPoints(0, 0);
      ClearAndSetControlPoints();
      RedrawGeometry();
    }

    public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo() {
      var preset = new PresetGeometry {
        GeometryType = this.ShapeType.ToString(),
        Adjusts = new List<AdjustSaveInfo>(1) {
          new AdjustSaveInfo {
            Id = "1",
            ScaleX = widthChangedRate,
            ScaleY = heightChangedRate
          }
        }
      };
      return preset;
    }

    /// <summary>
    /// Takes the first adjust whatever its Id and only stores the rates; the points and geometry
    /// follow them on the next refresh and redraw.
    /// </summary>
    public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo) {
      var adjusts = (saveInfo.Geometry as PresetGeometry)?.Adjusts;
      if (adjusts == null) return;
      if (adjusts.Count > 0)
      {
        widthChangedRate = adjusts[0].ScaleX;
        heightChangedRate = adjusts[0].ScaleY;
      }
    }

    /// <summary>
    /// The band is painted again with the translucent DarkBrush so it reads darker than the
    /// arrowhead. A Fill that ColorHelper reports as no color makes this layer transparent.
    /// </summary>
    protected override void OnRender(DrawingContext drawingContext) {
      RefreshPen(DefaultPen);
      drawingContext.DrawGeometry(Fill, DefaultPen, arrowEllipseGeometry);
      drawingContext.DrawGeometry(Fill, DefaultPen, arrowHeadGeometry);
      var shadowColor = ColorHelper.IsNoColor(Fill?.ToString()) ? Brushes.Transparent : DarkBrush;
      drawingContext.DrawGeometry(shadowColor, DefaultPen, arrowEllipseGeometry);
    }

    public override void SetSymmetry() {
      IsMirror = !IsMirror;
      RefreshOwnPoints(0, 0);
      ClearAndSetControlPoints();
      RedrawGeometry();
    }

    /// <summary>
    /// Points 0 and 9 start the outer and inner band edges, and 1 and 8 end them on the left edge.
    /// Point 2 lies half a band below point 1, at the X from GetInteractionPointX. Points 3 and 7
    /// are the band corners at the arrowhead base, 4 and 6 its wings and 5 the tip. Point 0 takes
    /// 2d − y, which moves the lower-half curve to the upper half.
    /// </summary>
    private List<Point> GetAllPoints() {
      double pointX = GetInteractionPointX();
      double pointY3; double pointY9;
      var pointList = new List<Point> {
        new Point(Size.Width * INNER_CIRCUL_DIAMETER_INNER, GetYByX(Size.Width * INNER_CIRCUL_DIAMETER_INNER) - (GetYByX(Size.Width * INNER_CIRCUL_DIAMETER_INNER) - outerEllipseDiamter) * 2),
        new Point(0, outerEllipseDiamter),
        new Point(pointX, outerEllipseDiamter + heightChangedRate * MinValue / 2),
        new Point(Size.Width - Size.Width * widthChangedRate,  pointY3 = GetYByX(Size.Width - Size.Width * widthChangedRate)),
        new Point(Size.Width - Size.Width * widthChangedRate, pointY3 - (INNER_CIRCULR_DIAMETER_MINOR - heightChangedRate) * MinValue / 2),
        new Point(Size.Width, Size.Height - INNER_CIRCULR_DIAMETER_MINOR * MinValue / 2),
        new Point(Size.Width - Size.Width * widthChangedRate, pointY9 = GetYByX(Size.Width - Size.Width * widthChangedRate) + heightChangedRate * MinValue +  (INNER_CIRCULR_DIAMETER_MINOR - heightChangedRate) * MinValue / 2),
        new Point(Size.Width - Size.Width * widthChangedRate, pointY9 - (INNER_CIRCULR_DIAMETER_MINOR - heightChangedRate) * MinValue / 2),
        new Point(0, outerEllipseDiamter + heightChangedRate * MinValue),
        new Point(Size.Width * 0.8, GetYByX(Size.Width * INNER_CIRCUL_DIAMETER_INNER) - (GetYByX(Size.Width * INNER_CIRCUL_DIAMETER_INNER) - outerEllipseDiamter) * 2 + heightChangedRate * MinValue)
      };
      if (IsMirror) {
        for (int i = 0; i < pointList.Count; i++) {
          pointList[i] = new Point(Size.Width - pointList[i].X, pointList[i].Y);
        }
      }
      return pointList;
    }

    /// <summary>
    /// Both branches reduce to W·(1 − √(1 − k²)) with k = heightChangedRate·MinValue / 2 / min(W,
    /// d), since sin(a + π/2) = cos a. W 120 and d 40.25 give k ≈ 0.248 and X ≈ 3.8. Math.Asin
    /// returns NaN once |k| exceeds 1.
    /// </summary>
    private double GetInteractionPointX() {
      double bigEllipseAngle;
      if (Size.Width > outerEllipseDiamter)
        bigEllipseAngle = Math.Asin(-heightChangedRate * MinValue / 2 / innerEllipseLength);
      else
        bigEllipseAngle = Math.Asin(-heightChangedRate * MinValue / 2 / innerEllipseLength) + Math.PI / 2;
      if (Size.Width <= outerEllipseDiamter) {
        return -Math.Sin(bigEllipseAngle) * innerEllipseLength + innerEllipseLength;
      }
      return -Math.Cos(bigEllipseAngle) * outerCenLineLength + outerCenLineLength;
    }

    /// <summary>
    /// Lower half of the curve: both branches give d + d·√(1 − ((x − W) / max(W, d))²). For x = 90,
    /// W 120 and d 40.25 that is about 79.2.
    /// </summary>
    private double GetYByX(double x) {
      double circleAngle;
      if (Size.Width > outerEllipseDiamter)
        circleAngle = Math.Acos((x - Size.Width) / outerCenLineLength);
      else
        circleAngle = Math.Acos((x - Size.Width) / outerCenLineLength) + Math.PI / 2;
      if (Size.Width > outerEllipseDiamter) {
        return Math.Sin(circleAngle) * innerEllipseLength + innerEllipseLength;
      }
      return -Math.Cos(circleAngle) * outerCenLineLength + outerCenLineLength;
    }
  }
}
