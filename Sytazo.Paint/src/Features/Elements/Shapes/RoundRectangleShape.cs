/*
 * Builds a rounded rectangle whose corner radius is resizeRate·MinValue. When IsBubble is set, it
 * unions that rectangle with a speech-bubble triangle whose tip sits at (triangleXRate·Width,
 * triangleYRate·Height). GetRoundPoints turns the four KeyPoints into the ends of each straight
 * edge and corner arc, while the triangle is built from Size. Handle 0 sets the corner radius and
 * handle 1 moves the tip. Both rates are saved as two adjusts, and mirroring only flips the tip.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Storage.Standard;
using Sytazo.Paint.Framework;
using Geometry = System.Windows.Media.Geometry;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace Sytazo.Paint.Features.Elements.Shapes {

internal class RoundRectangleShape : ShapeBase {
    /// <summary>
    /// Every set, true or false, replaces KeyPoints with a 200 by 100 rectangle.
    /// </summary>
    public bool IsBubble {
      get => isBubble;
      set {
        isBubble = value;
        KeyPoints = new PointCollection() {
          new Point(0, 0),
          new Point(200, 0),
          new Point(200, 100),
          new Point(0, 100),
        };
      }
    }

    private bool isBubble;
    private double resizeRate = 1.0 / 6;
    private bool textEditorLocationAsExpected = true;
    /// <summary>
    /// Tip position as fractions of Width and Height; the default Y of 1.2 puts the tip below the
    /// shape.
    /// </summary>
    private double triangleXRate = 1.0 / 3;
    private double triangleYRate = 1.2;

    public RoundRectangleShape() {
      Size = new Size(150, 150);
      KeyPoints = new PointCollection() {
        new Point(0, 0),
        new Point(150, 0),
        new Point(150, 150),
        new Point(0, 150)
      };
    }

    protected override TextEditorLocationInfoSetResult UpdateTextEditorLocationInfo(Size size) {
      // At width 280 the 6/7 share is 240, leaving a 40 margin, so 260 is returned; width 100
      // keeps about 85.7. Only Width is set in the result.
      double GetSizeWidth() {
        // The text area is 6/7 of the shape width, but once the 1/7 margin reaches 20 it becomes the
        // width minus a 20 margin.
        double sizeWidth = 0.8571428571428571 * size.Width;
        if (size.Width - sizeWidth < 20) {
          return sizeWidth;
        }
        else {
          return size.Width - 20;
        }
      }
      return new TextEditorLocationInfoSetResult() {
        Width = GetSizeWidth(),
      };
    }

    public override void RedrawGeometry() {
      // With MinValue 150 and the default 1/6, the corners have radius 25.
      double cornerwidth = MinValue * resizeRate;
      var roundPoints = GetRoundPoints(cornerwidth);
      var transformedGeometry = new StreamGeometry();
      var ctx = transformedGeometry.Open();
      ctx.BeginFigure(roundPoints[0], true, true);
      // Each odd index ends a straight edge and the next index ends a corner arc; the last arc has
      // no i + 1 and closes on point 0. For a 150 square with radius 25 the path runs (25,0),
      // (125,0), arc to (150,25), (150,125), arc to (125,150), (25,150), arc to (0,125), (0,25),
      // then an arc back to (25,0).
      for (int i = 1; i < roundPoints.Count; i = i + 2) {
        ctx.LineTo(roundPoints[i], true, true);
        var endPoint = (i + 1 < roundPoints.Count) ? roundPoints[i + 1] : roundPoints[0];
        ctx.ArcTo(endPoint, new Size(cornerwidth, cornerwidth), 90, false, SweepDirection.Clockwise, true, IsSmoothJoin);
      }
      ctx.Close();
      if (IsBubble) {
        Geometry trianglePath = CreateTriangle();

        var bubblePath = Geometry.Combine(transformedGeometry, trianglePath, GeometryCombineMode.Union, null);

        BaseGeometry = bubblePath;
      }
      else {
        BaseGeometry = transformedGeometry;
      }
    }

    /// <summary>
    /// The tip is the bubble point, and the base is a segment through the shape's centre,
    /// perpendicular to the line from the centre to the tip.
    /// </summary>
    Geometry CreateTriangle() {
      Point bubblePoint = new Point(Size.Width * triangleXRate, Size.Height * triangleYRate);

      GetTrianglePoints(bubblePoint, out Point trianglePoint1, out Point trianglePoint2);

      var trianglePath = new StreamGeometry();
      using (var ctx = trianglePath.Open()) {
        ctx.BeginFigure(bubblePoint, true, true);
        ctx.LineTo(trianglePoint1, true, IsSmoothJoin);
        ctx.LineTo(trianglePoint2, true, IsSmoothJoin);
        return trianglePath;
      }
    }

    void GetTrianglePoints(Point bubblePoint, out Point trianglePoint1, out Point trianglePoint2) {
      Point centrePoint = new Point(Size.Width / 2.0, Size.Height / 2.0);
      Vector vector = bubblePoint - centrePoint;

      // The length is zero when the tip sits exactly at the centre, so a downward direction is
      // used then.
      double lengthOfVector = Math.Pow(vector.X * vector.X + vector.Y * vector.Y, 0.5);
      if (lengthOfVector == 0) {
        vector = new Vector(0, 1);
        lengthOfVector = 1;
      }
      // Both vectors are the unit direction turned by 90 degrees, one each way.
      Vector unitVectorOfVerticalDirection = new Vector(vector.Y / lengthOfVector, -vector.X / lengthOfVector);
      Vector reversedUnitVectorOfVerticalDirection = new Vector(-vector.Y / lengthOfVector, vector.X / lengthOfVector);

      // The base half-length is 3/8 of the shorter side. For a 150 by 150 shape with the tip at
      // (50, 180), the direction is (−25, 105) / 107.9 and the base ends fall at about (129.7,
      // 88.0) and (20.3, 62.0).
      var halfDiagonalLength = Math.Min(Size.Width, Size.Height) * 3.0 / 8.0;
      trianglePoint1 = centrePoint + unitVectorOfVerticalDirection * halfDiagonalLength;
      trianglePoint2 = centrePoint + reversedUnitVectorOfVerticalDirection * halfDiagonalLength;
    }

    /// <summary>
    /// Makes eight points from four key points. The first key point adds one point, each later one
    /// adds one on its horizontal and one on its vertical edge, and (0, radius) closes the loop.
    /// Each point moves inward by the radius, with the direction chosen only by whether the
    /// coordinate is at or below zero. That fits key points that start at (0, 0) in the order set
    /// by the constructor and IsBubble.
    /// </summary>
    private List<Point> GetRoundPoints(double cornerwidth) {
      List<Point> roundpoints = new List<Point>();

      for (int i = 0; i < KeyPoints.Count; i++) {
        Point point = KeyPoints[i];
        double chx;
        if (point.X <= 0) {
          chx = point.X + cornerwidth;
        }
        else {
          chx = point.X - cornerwidth;
        }
        roundpoints.Add(new Point(chx, point.Y));

        if (i != 0) {
          double chy;
          if (point.Y <= 0) {
            chy = point.Y + cornerwidth;
          }
          else {
            chy = point.Y - cornerwidth;
          }
          roundpoints.Add(new Point(point.X, chy));
        }
      }
      roundpoints.Add(new Point(0, cornerwidth));

      // Index 3 is the first point on the bottom edge and index 4 the last on the right edge.
      // Swapping them lets RedrawGeometry finish the right edge before the bottom edge.
      ExChangePoint(roundpoints, 3, 4);
      return roundpoints;
    }

    private void ExChangePoint(List<Point> points, int index1, int index2) {
      Point pointTemp = points[index1];
      points[index1] = points[index2];
      points[index2] = pointTemp;
    }

    protected override void ClearAndSetControlPoints() {
      ControlPoints.Clear();
      // Handle 0 sits on the top edge at resizeRate times the shorter side.
      double changelength = Size.Width < Size.Height ? Size.Width : Size.Height;
      ControlPoints.Add(0, new Point(resizeRate * changelength, 0));
      if (IsBubble) {
        ControlPoints.Add(1, new Point(Size.Width * triangleXRate, Size.Height * triangleYRate));
      }
    }

    public override void DrawPreviewGeometry(int index, Point point) {
      if (index == 0) {
        DrawRoundRectangle(index, point);
      }
      else {
        DrawRoundBubble(index, point);
      }
      RedrawGeometry();
      InvalidateVisual();
    }

    void DrawRoundRectangle(int index, Point point) {
      // Corner rate from the X, held in [0, 0.5]: X 30 with MinValue 150 gives 0.2.
      resizeRate = point.X / MinValue;
      if (resizeRate > 0.5) {
        resizeRate = 0.5;
      }
      else if (resizeRate < 0) {
        resizeRate = 0;
      }

      ControlPoints[index] = new Point(resizeRate * MinValue, 0);
    }

    void DrawRoundBubble(int index, Point point) {
      textEditorLocationAsExpected = true;
      // The tip rates come straight from the point with no bounds, so the tip can lie outside the
      // shape.
      triangleXRate = point.X / Size.Width;
      triangleYRate = point.Y / Size.Height;
      ControlPoints[index] = point;
      Vector vector;
      Point leftPoint = new Point(0.25 * Size.Width, 0.5 * Size.Height);
      Point rigthPoint = new Point(0.75 * Size.Width, 0.5 * Size.Height);

      Vector leftVector = leftPoint - point;
      Vector rightVector = rigthPoint - point;
      vector = new Vector(1, 0);

      double leftAngle = Math.Abs(Vector.AngleBetween(leftVector, vector));
      double rightAngle = Math.Abs(Vector.AngleBetween(rightVector, vector));
      if (leftAngle < 20 || leftAngle > 160 || rightAngle < 20 || rightAngle > 160) {
        textEditorLocationAsExpected = false;
      }
    }

    public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo() {
      var saveInfo = new PresetGeometry {
        GeometryType = this.ShapeType.ToString(),
        Adjusts = new List<AdjustSaveInfo>() {
                    new AdjustSaveInfo () {
                        Id = "0",
                        ScaleX = resizeRate,
                    },
                    new AdjustSaveInfo () {
                        Id = "1",
                        ScaleX = triangleXRate,
                        ScaleY = triangleYRate
                    }
                }
      };
      return saveInfo;
    }

    /// <summary>
    /// Reads adjusts by position, not by Id: the first gives the corner rate and the second the
    /// tip. A shorter list keeps the current values.
    /// </summary>
    public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo) {
      var adjusts = (saveInfo.Geometry as PresetGeometry)?.Adjusts;
      if (adjusts == null) return;
      if (adjusts.Count > 0) {
        resizeRate = adjusts[0].ScaleX;
      }
      if (adjusts.Count > 1) {
        triangleXRate = adjusts[1].ScaleX;
        triangleYRate = adjusts[1].ScaleY;
      }
    }

    /// <summary>
    /// Only bubbles change. The tip reflects across the vertical centre line, so 1/3 becomes 2/3,
    /// and IsMirror is left as it is.
    /// </summary>
    public override void SetSymmetry() {
      if (!IsBubble) return;
      triangleXRate = 1 - triangleXRate;
      ClearAndSetControlPoints();
      RedrawGeometry();
      InvalidateVisual();
    }
  }
}
