/*
 * Draws a scroll from five figures built on one list of 19 points. A body outline is filled with
 * Fill, and a head roll and an end roll, each split into a light and a dark piece, are drawn over
 * it with translucent brushes. All sizes scale with e = enclosure·MinValue; the single handle sits
 * at (e, e), and dragging it sets enclosure. RedrawGeometry rebuilds the points first and then
 * every figure from them. IsMirror reflects the points about the width and swaps every sweep
 * direction.
 */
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

internal class ScrollShape : ShapeBase {
    /// <summary>
    /// Bounds for enclosure while dragging: e runs from 1/12 to 1/4 of MinValue.
    /// </summary>
    private const double MINV_ADJUST_MIN = 0.08333333333333333;
    private const double MINV_ADJUST_MAX = 0.25;
    private List<Point> pointList;
    /// <summary>
    /// Roll size as a fraction of MinValue. With MinValue 150 the default gives e = 24, so the arcs
    /// have radius 12 or 6.
    /// </summary>
    private double enclosure = 0.16;
    private Geometry headLineArcGeometry;
    private Geometry headShadowGeometry;
    private Geometry centreGeometry;
    private Geometry endlightGeometry;
    private Geometry endShadowGeometry;

    public ScrollShape() {
      KeyPoints = new PointCollection() {
        new Point(0, 0),
        new Point(150, 0),
        new Point(0, 150)
      };
    }

    protected override void ClearAndSetControlPoints() {
      ControlPoints.Clear();
      // The handle marks (e, e), measured from the right edge when mirrored.
      ControlPoints.Add(
        0,
        IsMirror ? new Point(Size.Width - enclosure * MinValue, enclosure * MinValue) : new Point(enclosure * MinValue, enclosure * MinValue));
    }

    public override void RedrawGeometry() {
      // The points must come first, because each Get…Geometry method reads pointList.
      pointList = GetAllPoints();
      headLineArcGeometry = GetHeadGeometry();
      headShadowGeometry = GetScrollHeadDarkGeometry();
      centreGeometry = GetScrollBodyGeometry();
      endlightGeometry = GetScrollEndGeometry();
      endShadowGeometry = GetScrollEndDarkGeometry();
      BaseGeometry = ShapeElementHelper.GetCombinedGeometry(new List<Geometry> {
        headLineArcGeometry, headShadowGeometry, centreGeometry, endlightGeometry, endShadowGeometry
      });
      InvalidateVisual();
    }

    /// <summary>
    /// Concatenates the outlined path text of the five figures in the same order OnRender draws
    /// them. InvariantCulture keeps a '.' decimal point whatever the user's culture. The figure
    /// fields are filled only by RedrawGeometry.
    /// </summary>
    public override string GetShapePath() {
      var pathString = centreGeometry.GetOutlinedPathGeometry().ToString(System.Globalization.CultureInfo.InvariantCulture)
             + headLineArcGeometry.GetOutlinedPathGeometry().ToString(System.Globalization.CultureInfo.InvariantCulture)
             + headShadowGeometry.GetOutlinedPathGeometry().ToString(System.Globalization.CultureInfo.InvariantCulture)
             + endlightGeometry.GetOutlinedPathGeometry().ToString(System.Globalization.CultureInfo.InvariantCulture)
             + endShadowGeometry.GetOutlinedPathGeometry().ToString(System.Globalization.CultureInfo.InvariantCulture);
      return pathString;
    }

    /// <summary>
    /// Points 0–9 trace the body outline, 10–12 belong to the head's dark curl, 13–15 to the end's
    /// light piece and 16–18 to the end's dark piece. Several repeat: 13 equals 1, 15 and 18 equal
    /// 2, and 17 equals 14. With e = 24 on a 150 square, point 0 is (24, 12), point 9 is (36, 0)
    /// and point 8 is (138, 0).
    /// </summary>
    private List<Point> GetAllPoints() {
      var pointList = new List<Point>() {
        new Point(enclosure * MinValue, enclosure * MinValue * 0.5),
        new Point(enclosure * MinValue, Size.Height - enclosure * MinValue),
        new Point(enclosure * MinValue * 0.5, Size.Height - enclosure * MinValue),
        new Point(enclosure * MinValue * 0.5, Size.Height),
        new Point(Size.Width - enclosure * MinValue * 1.5, Size.Height),
        new Point(Size.Width - enclosure * MinValue, Size.Height - enclosure * MinValue * 0.5),
        new Point(Size.Width - enclosure * MinValue, enclosure * MinValue),
        new Point(Size.Width - enclosure * MinValue * 0.5, enclosure * MinValue),
        new Point(Size.Width - enclosure * MinValue * 0.5, 0),
        new Point(enclosure * MinValue * 1.5, 0),

        new Point(enclosure * MinValue * 1.5, enclosure * MinValue),
        new Point(enclosure * MinValue * 1.5, enclosure * MinValue * 0.5),
        new Point(enclosure * MinValue * 2, enclosure * MinValue * 0.5),
        new Point(enclosure * MinValue, Size.Height - enclosure * MinValue),
        new Point(enclosure * MinValue, Size.Height - enclosure * MinValue * 0.5),
        new Point(enclosure * MinValue * 0.5, Size.Height - enclosure * MinValue),
        new Point(enclosure * MinValue * 0.5, Size.Height - enclosure * MinValue * 0.5),
        new Point(enclosure * MinValue, Size.Height - enclosure * MinValue * 0.5),
        new Point(enclosure * MinValue * 0.5, Size.Height - enclosure * MinValue),
      };
      return IsMirror ? GetSymmetryPoints(pointList) : pointList;
    }

    /// <summary>
    /// Reflects each X about the width in place and returns the same list.
    /// </summary>
    private List<Point> GetSymmetryPoints(List<Point> points) {
      for (int i = 0; i < points.Count; i++) {
        points[i] = new Point(Size.Width - points[i].X, points[i].Y);
      }
      return points;
    }
    public override void DrawPreviewGeometry(int index, Point point) {
      // Only the Y counts. Y 30 with MinValue 150 gives 0.2, while Y 5 gives 0.033, which is held
      // at the 1/12 minimum.
      double localValue = point.Y / MinValue;
      enclosure = ShapeElementHelper.GetValueBetweenMinAndMax(localValue, MINV_ADJUST_MIN, MINV_ADJUST_MAX);
      ClearAndSetControlPoints();
      RedrawGeometry();
    }

    private static SolidColorBrush LightBrush => BrushCreator.GetOrCreate("#19FFFFFF");
    private static SolidColorBrush DarkBrush => BrushCreator.GetOrCreate("#32000000");

    protected override void OnRender(DrawingContext drawingContext) {
      RefreshPen(DefaultPen);
      drawingContext.DrawGeometry(Fill, DefaultPen, centreGeometry);
      // A Fill that ColorHelper reports as no color makes both overlay brushes transparent, so the
      // head and end pieces show only their outlines.
      var shadowColor = ColorHelper.IsNoColor(Fill?.ToString()) ? Brushes.Transparent : DarkBrush;
      var lightColor = ColorHelper.IsNoColor(Fill?.ToString()) ? Brushes.Transparent : LightBrush;

      // These are drawn after the body in this order, so each piece paints over the ones before
      // it.
      drawingContext.DrawGeometry(lightColor, DefaultPen, headLineArcGeometry);
      drawingContext.DrawGeometry(shadowColor, DefaultPen, headShadowGeometry);
      drawingContext.DrawGeometry(lightColor, DefaultPen, endlightGeometry);
      drawingContext.DrawGeometry(shadowColor, DefaultPen, endShadowGeometry);
    }

    public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo() {
      var saveInfo = new PresetGeometry {
        GeometryType = this.ShapeType.ToString(),
        Adjusts = new List<AdjustSaveInfo>(1) {
          new AdjustSaveInfo {
            Id = "0",
            ScaleX = enclosure
          }
        }
      };
      return saveInfo;
    }

    /// <summary>
    /// Takes the first adjust's ScaleX as it is; the bounds apply only while dragging. The shape
    /// follows on the next RedrawGeometry.
    /// </summary>
    public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo) {
      var adjusts = (saveInfo.Geometry as PresetGeometry)?.Adjusts;
      if (adjusts == null) return;
      if (adjusts.Count > 0) {
        enclosure = adjusts[0].ScaleX;
      }
    }

    /// <summary>
    /// The handle is moved first, then the points and figures, since both read IsMirror.
    /// </summary>
    public override void SetSymmetry() {
      IsMirror = !IsMirror;
      ClearAndSetControlPoints();
      RedrawGeometry();
    }

    /// <summary>
    /// Dark end piece: a line from point 16 to point 17, a large arc of radius e/2 to point 18,
    /// then an arc of radius e/4 back to point 16.
    /// </summary>
    private Geometry GetScrollEndDarkGeometry() {
      var geometry = new StreamGeometry();

      using (var ctx = geometry.Open()) {
        ctx.BeginFigure(pointList[16], true, true);
        ctx.LineTo(pointList[17], true, IsSmoothJoin);
        ctx.ArcTo(pointList[18], new Size(enclosure * MinValue / 2, enclosure * MinValue / 2), 0, true, IsMirror ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true, IsSmoothJoin);
        ctx.ArcTo(pointList[16], new Size(enclosure * MinValue / 4, enclosure * MinValue / 4), 0, false, IsMirror ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true, IsSmoothJoin);
        return geometry;
      }
    }

    /// <summary>
    /// Light end piece: a line from point 13 to point 14, a large arc of radius e/2 to point 15,
    /// then a line back to point 13.
    /// </summary>
    private Geometry GetScrollEndGeometry() {
      var geometry = new StreamGeometry();

      using (var ctx = geometry.Open()) {
        ctx.BeginFigure(pointList[13], true, true);
        ctx.LineTo(pointList[14], true, true);
        ctx.ArcTo(pointList[15], new Size(enclosure * MinValue / 2, enclosure * MinValue / 2), 0, true, IsMirror ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true, true);
        ctx.LineTo(pointList[13], true, true);
        return geometry;
      }
    }
    /// <summary>
    /// All arcs have radius e/2. The arcs from 2 to 3 and from 7 to 8 span a chord of e, so they
    /// are half circles, while the arcs from 4 to 5 and from 9 to 0 span r·√2 and turn a quarter
    /// circle.
    /// </summary>
    private Geometry GetScrollBodyGeometry() {
      var geometry = new StreamGeometry();
      using (var ctx = geometry.Open()) {
        ctx.BeginFigure(pointList[0], true, true);
        ctx.LineTo(pointList[1], true, true);
        ctx.LineTo(pointList[2], true, true);
        ctx.ArcTo(pointList[3], new Size(enclosure * MinValue / 2, enclosure * MinValue / 2), 0, false, IsMirror ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true, true);
        ctx.LineTo(pointList[4], true, true);
        ctx.ArcTo(pointList[5], new Size(enclosure * MinValue / 2, enclosure * MinValue / 2), 0, false, IsMirror ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true, true);
        ctx.LineTo(pointList[6], true, true);
        ctx.LineTo(pointList[7], true, true);
        ctx.ArcTo(pointList[8], new Size(enclosure * MinValue / 2, enclosure * MinValue / 2), 0, true, IsMirror ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true, true);
        ctx.LineTo(pointList[9], true, true);
        ctx.ArcTo(pointList[0], new Size(enclosure * MinValue / 2, enclosure * MinValue / 2), 0, false, IsMirror ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true, true);

        return geometry;
      }
    }

    /// <summary>
    /// A line of length e/2 from point 11 to point 12, a quarter turn of radius e/2 to point 10,
    /// then a half circle of radius e/4 back to point 11.
    /// </summary>
    private Geometry GetScrollHeadDarkGeometry() {
      var geometry = new StreamGeometry();
      using (var ctx = geometry.Open()) {
        ctx.BeginFigure(pointList[11], true, true);
        ctx.LineTo(pointList[12], true, true);
        ctx.ArcTo(pointList[10], new Size(enclosure * MinValue / 2, enclosure * MinValue / 2), 0, false, IsMirror ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true, true);
        ctx.ArcTo(pointList[11], new Size(enclosure * MinValue / 4, enclosure * MinValue / 4), 0, false, IsMirror ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true, true);
        return geometry;
      }
    }

    /// <summary>
    /// A strip e tall across the top. It runs from point 9 to point 8, takes a half circle down to
    /// point 7, goes back along y = e to point 10, and takes a half circle up to point 9.
    /// </summary>
    private Geometry GetHeadGeometry() {
      var geometry = new StreamGeometry();

      using (var ctx = geometry.Open()) {
        ctx.BeginFigure(pointList[9], true, true);
        ctx.LineTo(pointList[8], true, true);
        ctx.ArcTo(pointList[7], new Size(enclosure * MinValue / 2, enclosure * MinValue / 2), 0, true, IsMirror ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true, true);
        ctx.LineTo(pointList[10], true, true);
        ctx.ArcTo(pointList[9], new Size(enclosure * MinValue / 2, enclosure * MinValue / 2), 0, true, IsMirror ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true, true);
        return geometry;
      }
    }
  }
}
