/*
 * Shows drawing previews over an adorned element. Each Draw method renders into a new
 * DrawingVisual and adds it to one VisualCollection, which WPF reads through VisualChildrenCount
 * and GetVisualChild, so the collection's order is the drawing order. Most methods first drop the
 * last visual when their remove, move or isClosed flag is set, so a preview that follows the
 * pointer replaces its previous frame instead of piling up. DrawLineview and DrawFreeLineAllView
 * clear the whole collection instead. A polygon fill lives in its own visual, held in _polygon,
 * kept at index 0 beneath the strokes and redrawn in place. Handle dots take their radius from
 * RadiuX, which follows the board's content scale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Sytazo.Paint.Shapes
{
    /// <summary>
    /// 绘制 Shape 图形装饰层。
    /// </summary>
    public class ShapeAdorner : Adorner
    {
        /// <summary> 获取或设置 X 半径。用于给绘制元素提供统一步长 </summary>
        private double RadiuX
        {
            // Divides a base radius by the board's content scale, so a dot keeps about the same
            // on-screen size at any zoom. The base is 7 for display adorners and 3 otherwise. At
            // scale 2 a non-display adorner gets 3 / 2 = 1.5. At scale 4 it would get 0.75, which
            // is raised to the 1.1 floor so dots never shrink to nothing.
            get
            {
                var scale = Board.GetContentScale(this);
                var radiu = _isDisplay ? 7 / scale : 3 / scale;
                return radiu < 1.1 ? 1.1 : radiu;
            }
        }

        /// <summary>
        /// 初始化 <see cref="ShapeAdorner"/> 类的新实例。
        /// </summary>
        /// <param name="element">装饰所用元素。</param>
        public ShapeAdorner(UIElement element, bool isDisplay = false)
            : base(element)
        {
            // Passing this as the parent makes every visual added to the collection a visual child
            // of the adorner.
            this._visualShape = new VisualCollection(this);
            this._viewInfo = new AdornerViewInfo();
            // Only RadiuX reads this flag, to choose the larger dot radius.
            this._isDisplay = isDisplay;

        }

        /// <summary>
        /// Empties the collection, including the fill visual. Because _polygon is then no longer
        /// contained, the next InsertPolygonFillVisual call creates and inserts a fresh one.
        /// </summary>
        public void ClearValue()
        {
            this._visualShape.Clear();
        }

        /// <summary>
        /// 绘制线条选图。
        /// </summary>
        /// <param name="shape">线状Shape。</param>
        /// <param name="firstPoint">起点。</param>
        /// <param name="secondPoint">终点。</param>
        public void DrawLineview(ShapeBase shape, Point firstPoint, Point secondPoint)
        {
            // Builds a single preview of a line shape, using the shape's own brush, thickness and
            // dash pattern, and adds an arrowhead at each end whose ArrowType is Arrow.
            var visual = new DrawingVisual();
            using (var dc = visual.RenderOpen())
            {
                var pen = new Pen(shape.Stroke, shape.StrokeThickness);
                pen.DashStyle = new DashStyle() { Dashes = shape.DashArray };
                // The opacity push applies to everything drawn after it, arrowheads included. It
                // is undone when the context is disposed.
                dc.PushOpacity(0.8);
                dc.DrawLine(pen, firstPoint, secondPoint);
                if (shape.EndArrow == ArrowType.Arrow)
                {
                    var p1 = default(Point);
                    var p2 = default(Point);
                    // GetArrowPoints fills p1 and p2 for a line running from firstPoint to
                    // secondPoint, so the V's tip lands on secondPoint.
                    ShapeElementHelper.GetArrowPoints(
                        firstPoint, secondPoint, ref p1, ref p2, shape.StrokeThickness);
                    dc.DrawGeometry(null, pen, CreateArrowGeometry(p1, p2, secondPoint));
                }
                if (shape.StartArrow == ArrowType.Arrow)
                {
                    var p1 = default(Point);
                    var p2 = default(Point);
                    // The argument order is swapped here, so this head points back at firstPoint.
                    ShapeElementHelper.GetArrowPoints(
                        secondPoint, firstPoint, ref p1, ref p2, shape.StrokeThickness);
                    dc.DrawGeometry(null, pen, CreateArrowGeometry(p1, p2, firstPoint));
                }
            }
            // Clearing first makes this line the adorner's only content, unlike the incremental
            // methods below.
            this._visualShape.Clear();
            this._visualShape.Add(visual);
        }

        /// <summary>
        /// Builds an open, unfilled path p1 → p → p2, which draws a V with its tip at p. Because
        /// the figure is neither filled nor closed, only the pen shows.
        /// </summary>
        private Geometry CreateArrowGeometry(Point p1, Point p2, Point p)
        {
            var geo = new StreamGeometry();
            using (var temp = geo.Open())
            {
                temp.BeginFigure(p1, false, false);
                temp.LineTo(p, true, false);
                temp.LineTo(p2, true, false);
            }
            return geo;
        }

        /// <summary>
        /// 绘制画笔所有点视图。
        /// </summary>
        public void DrawFreeLineAllView(
            Brush stroke, Brush fill, List<Point> freeLinePoints, BezierInfos bezierInfos,
            bool isClosed, double strokeThickness, double rotation,
            Point rotatedPoint)
        {
            // Draws the whole path described by the points and BezierInfos at half opacity,
            // rotated about rotatedPoint, and makes it the collection's only visual.
            var visual = new DrawingVisual();
            using (var dc = visual.RenderOpen())
            {
                var pen = new Pen(stroke, strokeThickness);
                pen.Freeze();
                // GeometryHelper builds the geometry from the unrotated points. The rotation is
                // applied to the visual afterwards, so the points stay in unrotated coordinates.
                var geo = GeometryHelper.GetBezierGeometry(freeLinePoints, bezierInfos, isClosed);
                dc.DrawGeometry(fill, pen, geo);
            }
            visual.Opacity = 0.5;
            visual.Transform = new RotateTransform(rotation, rotatedPoint.X, rotatedPoint.Y);
            this._visualShape.Clear();
            this._visualShape.Add(visual);

        }

        /// <summary>
        /// Draws the full path through DrawFreeLineAllView, which clears the collection, then
        /// appends a second visual with the edit handles of point index edit. A value in
        /// types.Item1 draws a connector to the previous point, and a value in types.Item2 draws
        /// one to the next. The edit index must lie in 0 to Count - 1.
        /// </summary>
        public void DrawAllViewOfBezier(
            Brush stroke, Brush fill, List<Point> freeLinePoints, BezierInfos bezierInfos,
            bool isClosed,
            double strokeThickness, Tuple<BezierType?, BezierType?> types,
            int edit, double rotation, Point rotatedPoint)
        {
            this.DrawFreeLineAllView(
                stroke, fill, freeLinePoints, bezierInfos, isClosed, strokeThickness, rotation, rotatedPoint);

            var visual = new DrawingVisual();
            using (var dc = visual.RenderOpen())
            {
                // Both dashed pens use the same 3-on, 3-off pattern, but the white one is offset
                // by 3. Drawn over each other, their dashes fill each other's gaps, so the
                // connector alternates between FreeStroke and faint white dashes.
                var pen = new Pen(FreeShapeInfo.FreeStroke, 1)
                {
                    DashStyle = new DashStyle(new List<double>() { 3, 3 }, 0)
                };

                var brush = new SolidColorBrush(Colors.White);
                brush.Opacity = 0.5;
                var pen1 = new Pen(brush, 1)
                {
                    DashStyle = new DashStyle(new List<double>() { 3, 3 }, 3)
                };

                var pen2 = new Pen(Brushes.Black, 1);

                if (types.Item1.HasValue)
                {
                    // The previous index wraps around: with 5 points and edit 0, i becomes 4.
                    var i = edit - 1 < 0 ? freeLinePoints.Count - 1 : edit - 1;
                    dc.DrawLine(pen1, freeLinePoints[edit], freeLinePoints[i]);
                    dc.DrawLine(pen, freeLinePoints[edit], freeLinePoints[i]);
                    dc.DrawEllipse(Brushes.White, pen2, freeLinePoints[i], 3.5, 3.5);
                }

                if (types.Item2.HasValue)
                {
                    // The next index wraps around as well: with 5 points and edit 4, i becomes 0.
                    var i = edit + 1 > freeLinePoints.Count - 1 ? 0 : edit + 1;
                    dc.DrawLine(pen1, freeLinePoints[edit], freeLinePoints[i]);
                    dc.DrawLine(pen, freeLinePoints[edit], freeLinePoints[i]);
                    dc.DrawEllipse(Brushes.White, pen2, freeLinePoints[i], 3.5, 3.5);
                }

                // The edited point's dot is drawn last so it sits on top of the connectors. Its
                // fixed 3.5 radius does not follow RadiuX.
                dc.DrawEllipse(Brushes.White, pen2, freeLinePoints[edit], 3.5, 3.5);
            }
            // Uses the same rotation as the path drawn above, so the handles line up with it.
            visual.Transform = new RotateTransform(rotation, rotatedPoint.X, rotatedPoint.Y);
            this._visualShape.Add(visual);
        }

        /// <summary>
        /// 绘制经过中间点的二次贝赛尔线。
        /// </summary>
        /// <param name="p1">起点。</param>
        /// <param name="p02">曲线经过的点。</param>
        /// <param name="p3">终点。</param>
        /// <param name="isRemoveLast">是否移除。</param>
        /// <param name="isClosed">是否闭合。</param>
        public void DrawBesizerFreeLine(
            Point p1, Point p02, Point p3,
            bool isRemoveLast, bool isClosed)
        {
            // Previews a quadratic curve from p1 to p3 that passes through p02.
            // GeometryHelper.GetBezierP1 derives the control point from p02 and the two ends, and
            // dots mark p02 and p3.
            var visual = new DrawingVisual();
            using (var dc = visual.RenderOpen())
            {
                // 绘制线
                var pen = new Pen(FreeShapeInfo.FreeStroke, 1);
                pen.Freeze();
                var geometry = new StreamGeometry();
                using (var context = geometry.Open())
                {
                    context.BeginFigure(p1, false, false);
                    var control = GeometryHelper.GetBezierP1(p02, p1, p3);
                    context.QuadraticBezierTo(control, p3, true, true);
                }
                dc.DrawGeometry(null, pen, geometry);
                dc.DrawEllipse(FreeShapeInfo.FreeStroke, null, p02, RadiuX, RadiuX);
                dc.DrawEllipse(FreeShapeInfo.FreeStroke, null, p3, RadiuX, RadiuX);
            }
            // isRemoveLast drops the previous frame, and isClosed drops one more visual. With 3
            // visuals and both flags set, two are removed and then one is added, leaving 2.
            // RemoveLast does nothing on an empty collection, so the second removal cannot fail.
            if (this._visualShape.Count > 0)
            {
                if (isRemoveLast)
                {
                    this.RemoveLast();
                    if (isClosed)
                    {
                        this.RemoveLast();
                    }
                }
                else if (isClosed)
                {
                    this.RemoveLast();
                }
            }
            this._visualShape.Add(visual);
        }

        /// <summary>
        /// 绘制线二次贝赛尔线。
        /// </summary>
        /// <param name="p0">起点。</param>
        /// <param name="p1">控制点。</param>
        /// <param name="p2">终点。</param>
        /// <param name="devicePoint">用于显示的控制点。</param>
        /// <param name="isRemoveLast">是否移除。</param>
        public void DrawQuadraticBesizerLine(
            Point p0, Point p1, Point p2, Point? devicePoint,
            bool isRemoveLast, bool isClosed)
        {
            // Unlike DrawBesizerFreeLine, p1 here is the real control point. When devicePoint is
            // given, a dashed handle line joins it to p1, and both ends get dots.
            var visual = new DrawingVisual();
            using (var dc = visual.RenderOpen())
            {
                // 绘制线
                var pen = new Pen(FreeShapeInfo.FreeStroke, 1);
                pen.Freeze();
                var control = new Pen(FreeShapeInfo.FreeStroke, 1)
                {
                    DashStyle = new DashStyle(new List<double>() { 2, 2 }, 2)
                };
                control.Freeze();
                var geometry = new StreamGeometry();
                using (var context = geometry.Open())
                {
                    context.BeginFigure(p0, false, false);
                    context.QuadraticBezierTo(p1, p2, true, true);
                }
                dc.DrawGeometry(null, pen, geometry);
                dc.DrawEllipse(FreeShapeInfo.FreeStroke, null, p2, RadiuX, RadiuX);
                if (devicePoint.HasValue)
                {
                    dc.DrawEllipse(FreeShapeInfo.FreeStroke, null, devicePoint.Value, RadiuX, RadiuX);
                    dc.DrawLine(control, devicePoint.Value, p1);
                    dc.DrawEllipse(FreeShapeInfo.FreeStroke, null, p1, RadiuX, RadiuX);
                }
            }
            // Removes at most one visual, even when both flags are set. The non-short-circuit |
            // gives the same result as || for these plain bools.
            if (this._visualShape.Count > 0 && (isRemoveLast | isClosed))
            {
                this.RemoveLast();
            }

            this._visualShape.Add(visual);
        }

        /// <summary>
        /// Previews a cubic curve from p0 to p3 with control points p1 and p2. Only the p2 handle
        /// is shown, as a dashed line from devicePoint with dots at both ends.
        /// </summary>
        public void DrawCubicBesizerLine(
            Point p0, Point p1, Point p2, Point p3, Point devicePoint,
            bool isRemoveLast, bool isClosed)
        {
            var visual = new DrawingVisual();
            using (var dc = visual.RenderOpen())
            {
                // 绘制线
                var pen = new Pen(FreeShapeInfo.FreeStroke, 1);
                pen.Freeze();
                var control = new Pen(FreeShapeInfo.FreeStroke, 1)
                {
                    DashStyle = new DashStyle(new List<double>() { 2, 2 }, 2)
                };
                control.Freeze();
                var geometry = new StreamGeometry();
                using (var context = geometry.Open())
                {
                    context.BeginFigure(p0, false, false);
                    context.BezierTo(p1, p2, p3, true, true);
                }
                dc.DrawGeometry(null, pen, geometry);
                dc.DrawEllipse(FreeShapeInfo.FreeStroke, null, p3, RadiuX, RadiuX);
                dc.DrawEllipse(FreeShapeInfo.FreeStroke, null, devicePoint, RadiuX, RadiuX);
                dc.DrawLine(control, devicePoint, p2);
                dc.DrawEllipse(FreeShapeInfo.FreeStroke, null, p2, RadiuX, RadiuX);
            }
            // Same removal rule as DrawBesizerFreeLine: one visual for either flag alone, two when
            // both are set.
            if (this._visualShape.Count > 0)
            {
                if (isRemoveLast)
                {
                    this.RemoveLast();
                    if (isClosed)
                    {
                        this.RemoveLast();
                    }
                }
                else if (isClosed)
                {
                    this.RemoveLast();
                }
            }
            this._visualShape.Add(visual);
        }

        /// <summary>
        /// 绘制线画笔线条。
        /// </summary>
        /// <param name="prePoint">起点。</param>
        /// <param name="currentPoint">终点。</param>
        /// <param name="move">是否移除。</param>
        public void DrawFreeLine(
            Point prePoint, Point currentPoint, bool move, bool isClosed)
        {
            // Previews one straight step of a pen stroke, with a dot at its new end. move or
            // isClosed replaces the previous step's visual, removing at most one.
            var visual = new DrawingVisual();
            using (var dc = visual.RenderOpen())
            {
                // 绘制线
                var pen = new Pen(FreeShapeInfo.FreeStroke, 1);
                pen.Freeze();
                dc.DrawLine(pen, prePoint, currentPoint);
                dc.DrawEllipse(FreeShapeInfo.FreeStroke, null, currentPoint, RadiuX, RadiuX);
            }
            if (this._visualShape.Count > 0 && (move | isClosed))
            {
                this.RemoveLast();
            }
            this._visualShape.Add(visual);
        }

        /// <summary>
        /// 绘制单线多边线。
        /// </summary>
        /// <param name="prePoint">开始点。</param>
        /// <param name="currentPoint">结束点。</param>
        /// <param name="allPoints">所有点。</param>
        /// <param name="remove">是否移除。</param>
        /// <param name="getCorrect">是否获取图层正确的视图信息。</param>
        public void DrawPolygon(Point prePoint, Point currentPoint, List<Point> allPoints, bool remove, bool isClosed, bool getCorrect)
        {
            // Removal runs before the fill update below. If it ran after, a collection holding
            // only the newly inserted fill would lose that fill.
            if (this._visualShape.Count > 0 && (remove | isClosed))
            {
                this.RemoveLast();
            }
            var visual = new DrawingVisual();
            using (var dc = visual.RenderOpen())
            {
                // 绘制线
                var pen = new Pen(FreeShapeInfo.FreeStroke, 2);
                pen.Freeze();
                dc.DrawLine(pen, prePoint, currentPoint);
                // 绘制上一个点位
                dc.DrawEllipse(
                    getCorrect ? Brushes.Red : FreeShapeInfo.FreeStroke,
                    new Pen(FreeShapeInfo.FreeStroke, 1), currentPoint, RadiuX, RadiuX);

                // 如果存在点大于等于2个，则需要绘制多边形区域。
                if (allPoints.Count >= 2)
                {
                    // This writes to the separate _polygon visual, not to the edge visual still
                    // being drawn here.
                    this.InsertPolygonFillVisual(allPoints, currentPoint);
                }
                else
                {
                    dc.DrawEllipse(FreeShapeInfo.FreeStroke, null, prePoint, RadiuX, RadiuX);
                }
            }
            this._visualShape.Add(visual);

        }

        /// <summary>
        /// 绘制两点线。
        /// </summary>
        /// <param name="prePoint">开始点。</param>
        /// <param name="currentPoint">结束点。</param>
        /// <param name="remove">是否移除。</param>
        /// <param name="strokeThickness">线条的粗细。</param>
        /// <param name="stroke">线条的颜色。</param>
        /// <param name="array">DashType。</param>
        public void DrawLine(Point prePoint, Point currentPoint, bool remove, double strokeThickness, Brush stroke, DoubleCollection array)
        {
            // Previews a two-point line in the caller's stroke, thickness and dash pattern, with
            // dots at both ends. The dash offset is always 2.
            var visual = new DrawingVisual();
            using (var dc = visual.RenderOpen())
            {
                // 绘制线
                var pen = new Pen(stroke, strokeThickness)
                {
                    DashStyle = new DashStyle(array, 2)
                };
                pen.Freeze();
                dc.DrawLine(pen, prePoint, currentPoint);
                // 绘制上一个点位
                dc.DrawEllipse(
                    FreeShapeInfo.FreeStroke,
                    new Pen(FreeShapeInfo.FreeStroke, 1), prePoint, RadiuX, RadiuX);

                // 绘制当前点位
                dc.DrawEllipse(
                    FreeShapeInfo.FreeStroke,
                    new Pen(FreeShapeInfo.FreeStroke, 1), currentPoint, RadiuX, RadiuX);

            }
            // 移除上一个
            if (this._visualShape.Count > 0 && remove)
            {
                this.RemoveLast();
            }

            this._visualShape.Add(visual);
        }

        /// <summary>
        /// 绘制线段。
        /// </summary>
        /// <param name="prePoint">开始点。</param>
        /// <param name="currentPoint">结束点。</param>
        /// <param name="remove">是否移除。</param>
        public void DrawSegment(Point prePoint, Point currentPoint, bool remove)
        {
            // Draws a segment with a tick of length 7 at each end. For pre (0,0) and current
            // (10,0), rotating (10,0) by -90 gives (0,-10), so the first tick runs to (0,-7). The
            // reversed vector (-10,0) rotated by +90 also gives (0,-10), so both ticks fall on the
            // same side of the segment.
            var visual = new DrawingVisual();
            using (var dc = visual.RenderOpen())
            {
                // 绘制线
                var pen = new Pen(FreeShapeInfo.FreeStroke, 2);
                pen.Freeze();
                // vector
                var pv = currentPoint - prePoint;
                // rotatevector
                var rv = this.GetRotateVector(pv, -90);
                rv.Normalize();

                dc.DrawLine(pen, prePoint + (rv * 7), prePoint);
                dc.DrawLine(pen, prePoint, currentPoint);
                pv = -pv;
                rv = this.GetRotateVector(pv, 90);
                rv.Normalize();
                dc.DrawLine(pen, currentPoint, currentPoint + (rv * 7));
                // 绘制上一个点位
                dc.DrawEllipse(FreeShapeInfo.FreeStroke, new Pen(FreeShapeInfo.FreeStroke, 1), prePoint, RadiuX, RadiuX);

                // 绘制当前点位
                dc.DrawEllipse(FreeShapeInfo.FreeStroke, new Pen(FreeShapeInfo.FreeStroke, 1), currentPoint, RadiuX, RadiuX);

            }
            // 移除上一个
            if (this._visualShape.Count > 0 && remove)
            {
                this.RemoveLast();
            }

            this._visualShape.Add(visual);
        }

        #region 几何

        /// <summary>
        /// 获取向量旋转得到的向量。
        /// </summary>
        /// <param name="v"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        private Vector GetRotateVector(Vector v, double angle)
        {
            // Rotates about the origin by angle degrees. Matrix is a struct, so rotating this copy
            // of Identity changes nothing shared.
            var result = Matrix.Identity;
            result.Rotate(angle);
            return Vector.Multiply(v, result);
        }

        /// <summary>
        /// 绘制参考线。
        /// </summary>
        /// <param name="intersectPoints">交点。</param>
        /// <param name="prePoint">开始点。</param>
        /// <param name="currentPoint">当前点。</param>
        /// <param name="remove">是否移除。</param>
        /// <param name="intersection">交点。</param>
        public void DrawGuides(
            List<Point> intersectPoints, Point prePoint, Point currentPoint, bool remove,
            Point? intersection)
        {
            // Previews a line with its end dots and red dots at each point in intersectPoints.
            // When intersection is given, it also draws a small dashed marker there.
            var visual = new DrawingVisual();
            using (var dc = visual.RenderOpen())
            {
                // 绘制线
                var pen = new Pen(FreeShapeInfo.FreeStroke, 2);
                pen.Freeze();
                dc.DrawLine(pen, prePoint, currentPoint);
                // 绘制上一个点位
                dc.DrawEllipse(
                    FreeShapeInfo.FreeStroke,
                    new Pen(FreeShapeInfo.FreeStroke, 1), prePoint, RadiuX, RadiuX);

                // 绘制当前点位
                dc.DrawEllipse(
                    FreeShapeInfo.FreeStroke,
                    new Pen(FreeShapeInfo.FreeStroke, 1), currentPoint, RadiuX, RadiuX);
                foreach (var item in intersectPoints)
                {
                    dc.DrawEllipse(
                     Brushes.Red,
                     new Pen(FreeShapeInfo.FreeStroke, 1), item, RadiuX, RadiuX);
                }
                // draw reference line.
                if (intersection.HasValue)
                {
                    var linePen = new Pen(Brushes.Red, 1)
                    {
                        DashStyle = new DashStyle(new List<double>() { 2, 2 }, 2)
                    };

                    var v1 = prePoint - intersection.Value;
                    var v2 = currentPoint - intersection.Value;
                    // The marker follows the longer of the two arms from the intersection. Its
                    // four lines run intersection → p1 → p2 → p3 → intersection, with p1 16 units
                    // along v, p3 16 units along the rotated vector v3, and p2 = p3 + 16·v.
                    var v = v1.Length > v2.Length ? v1 : v2;
                    v.Normalize();
                    var p1 = intersection.Value + (v * 16);

                    var v3 = ShapeElementHelper.GetRotateVector(v, 90);
                    var p3 = intersection.Value + (v3 * 16);
                    var p2 = p3 + (v * 16);

                    dc.DrawLine(linePen, intersection.Value, p1);
                    dc.DrawLine(linePen, p1, p2);
                    dc.DrawLine(linePen, p2, p3);
                    dc.DrawLine(linePen, p3, intersection.Value);



                }
            }
            // 移除上一个
            if (this._visualShape.Count > 0 && remove)
            {
                this.RemoveLast();
            }

            this._visualShape.Add(visual);
        }

        /// <summary>
        /// 绘制椭圆。
        /// </summary>
        /// <param name="center">中心点。</param>
        /// <param name="curPoint">当前点。</param>
        /// <param name="remove">是否移除。</param>
        public void DrawEllipse(Point center, Point curPoint, bool remove)
        {
            // Draws a circle, not a general ellipse, centred on center and passing through
            // curPoint, with dots at both.
            var visual = new DrawingVisual();
            using (var dc = visual.RenderOpen())
            {
                // 绘制线
                var pen = new Pen(FreeShapeInfo.FreeStroke, 2);
                pen.Freeze();
                dc.DrawEllipse(FreeShapeInfo.FreeStroke, pen, center, RadiuX, RadiuX);
                // For center (0,0) and curPoint (3,4) the radius is 5, and it is used for both
                // axes.
                var radiusX = (curPoint - center).Length;
                var radiusY = radiusX;
                // A Transparent fill rather than null makes the circle's interior take part in WPF
                // hit testing.
                dc.DrawEllipse(Brushes.Transparent, pen, center, radiusX, radiusY);
                dc.DrawEllipse(
                      FreeShapeInfo.FreeStroke,
                      new Pen(FreeShapeInfo.FreeStroke, 1), curPoint, RadiuX, RadiuX);
            }
            // 移除上一个
            if (this._visualShape.Count > 0 && remove)
            {
                this.RemoveLast();
            }

            this._visualShape.Add(visual);
        }
        #endregion
        /// <summary>
        /// 绘制多边形。
        /// </summary>
        /// <param name="allPoints">所有点列表。</param>
        /// <param name="currentPoint">当前点。</param>
        public void InsertPolygonFillVisual(List<Point> allPoints, Point currentPoint)
        {
            // Fills the polygon formed by allPoints plus the current point, as a closed, unstroked
            // figure. ToList copies the list, so the caller's points are not changed. Requires at
            // least one point, because allPoints[0] starts the figure.
            var gef = new StreamGeometry();
            using (var gfc = gef.Open())
            {
                gfc.BeginFigure(allPoints[0], true, true);
                var pointList = allPoints.ToList();
                pointList.Add(currentPoint);
                gfc.PolyLineTo(pointList, false, true);
            }
            // DefaultFill is cloned, so setting Opacity changes this copy only, not the shared
            // default brush.
            var fill = ShapeDefaultInfo.DefaultFill.Clone();
            fill.Opacity = 0.5;

            // A new visual is created and inserted at index 0 when _polygon is not in the
            // collection: on first use, or after ClearValue, RemovePolygon or RemoveRange took it
            // out. Index 0 keeps the fill under every edge. Otherwise RenderOpen replaces the old
            // visual's content in place.
            if (!this._visualShape.Contains(this._polygon))
            {
                this._polygon = new DrawingVisual();
                this._visualShape.Insert(0, this._polygon);
            }
            using (var dc = this._polygon.RenderOpen())
            {
                dc.DrawGeometry(fill, null, gef);
            }
        }

        /// <summary>
        /// The field still refers to the removed visual, so the next InsertPolygonFillVisual finds
        /// it missing and inserts a new one.
        /// </summary>
        public void RemovePolygon()
        {
            if (this._visualShape.Contains(this._polygon))
            {
                this._visualShape.Remove(this._polygon);
            }
        }

        /// <summary>
        /// Unlike DrawFreeLineAllView, this adds the finished path on top of the existing visuals
        /// without clearing them. It uses the default fill and FreeStroke at full opacity.
        /// </summary>
        public void DrawFreeLineAll(List<Point> freeLinePoints, BezierInfos bezierInfos, bool isClosed)
        {
            var visual = new DrawingVisual();
            using (var dc = visual.RenderOpen())
            {
                var pen = new Pen(FreeShapeInfo.FreeStroke, 1);
                pen.Freeze();
                var geo = GeometryHelper.GetBezierGeometry(freeLinePoints, bezierInfos, isClosed);
                dc.DrawGeometry(ShapeDefaultInfo.DefaultFill, pen, geo);
            }
            _visualShape.Add(visual);
        }

        /// <summary>
        /// Only sets the flag on _viewInfo.
        /// </summary>
        public void SetGetNewViewInfo(bool isNew)
        {
            this._viewInfo.IsGetCorrectViewInfo = isNew;
        }

        /// <summary>
        /// Takes off the topmost visual and does nothing when empty. If the fill visual is the only
        /// one left, it is the one removed.
        /// </summary>
        public void RemoveLast()
        {
            if (this._visualShape.Count >= 1)
            {
                this._visualShape.RemoveAt(this._visualShape.Count - 1);
            }
        }

        /// <summary>
        /// Keeps the first pointCount - 1 visuals and removes the rest. With 5 visuals and
        /// pointCount 3, index 2 and count 3 leave 2 visuals. Positions include the fill visual at
        /// index 0 when it is present. If the collection is already that short, nothing is removed.
        /// </summary>
        public void RemoveRange(int pointCount)
        {
            var index = pointCount - 1;
            var count = this._visualShape.Count - (pointCount - 1);
            if (this._visualShape.Count > pointCount - 1)
            {
                this._visualShape.RemoveRange(index, count);
            }
        }

        /// <summary>
        /// Adds a visual built by the caller on top of the current ones.
        /// </summary>
        public void AddVisual(Visual visual)
        {
            this._visualShape.Add(visual);
        }
        /// <summary>
        /// WPF asks for this count, then calls GetVisualChild for each index to render and hit-test
        /// the children. Index 0 is drawn first, so it is the bottom layer.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                return this._visualShape.Count;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            // Indexes outside 0 to Count - 1 throw ArgumentOutOfRangeException.
            if (index < 0 || index >= this._visualShape.Count)
            {
                throw new ArgumentOutOfRangeException();
            }
            return this._visualShape[index];
        }

        #region 字段
        /// <summary> 视图的集合 </summary>
        private readonly VisualCollection _visualShape;

        /// <summary> 获取或设置视图信息 </summary>
        private readonly AdornerViewInfo _viewInfo;

        /// <summary> 是否用于显示 </summary>
        private readonly bool _isDisplay;

        /// <summary> 获取或设置多边形 </summary>
        private DrawingVisual _polygon;
        #endregion
    }
}
