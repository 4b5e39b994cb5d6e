/*
 * Converts between path markup and point lists for shapes made of lines and quadratic or cubic
 * Bézier curves. GetKeyPointsFromData upper-cases M/L/Z/Q/C markup and splits it into one flat
 * point list plus a BezierInfos recording where each figure starts, which point each curve starts
 * from and its type. GetBezierGeometry walks that same list and BezierInfos to rebuild a
 * StreamGeometry. GetPoints reads points from a flattened geometry or falls back to parsing its
 * string form, and the remaining methods evaluate or invert Bézier formulas.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Shapes;

namespace Sytazo.Paint
{
    /// <summary>
    /// 提供几何图形处理相关帮助类。
    /// </summary>
    public static class GeometryHelper
    {
        /// <summary>
        /// 根据坐标点集、贝塞尔曲线信息获取一条Geometry类型的贝塞尔或二次贝塞尔曲线
        /// </summary>
        public static Geometry GetBezierGeometry(List<Point> freeLinePoints, BezierInfos bezierInfos, bool isClosed)
        {
            var strGeo = new StreamGeometry();
            using (var cxt = strGeo.Open())
            {
                cxt.BeginFigure(freeLinePoints[0], isClosed, isClosed);
                for (int i = 0; i < freeLinePoints.Count - 1; i++)
                {
                    // Each pass draws toward point i + 1; if i + 1 begins a figure in StartIndex,
                    // a new figure starts there instead of being joined to point i by a line.
                    if (bezierInfos.StartIndex.Contains(i + 1))
                    {
                        cxt.BeginFigure(freeLinePoints[i + 1], isClosed, isClosed);
                    }
                    else if (bezierInfos.BezierIndexList.Contains(i))
                    {
                        // BezierIndexList and BezierTypes are parallel lists, so the position of i
                        // in the first gives its curve type in the second.
                        int index = bezierInfos.BezierIndexList.IndexOf(i);
                        if (bezierInfos.BezierTypes[index] == BezierType.Quadratic)
                        {
                            // Point i + 1 is the control and i + 2 the end, wrapping to point 0
                            // past the list, e.g. five points with i = 3 end at point 0; the i++
                            // below plus the loop step resumes at the end point.
                            int secondIndex = i + 2 >= freeLinePoints.Count ? 0 : i + 2;
                            cxt.QuadraticBezierTo(freeLinePoints[i + 1], freeLinePoints[secondIndex], true, true);
                            i++;
                        }
                        else
                        {
                            // Controls are i + 1 and i + 2, and the end is i + 3 or point 0 past
                            // the list; i += 2 plus the loop step resumes at that end point.
                            int three = i + 3 >= freeLinePoints.Count ? 0 : i + 3;
                            cxt.BezierTo(freeLinePoints[i + 1], freeLinePoints[i + 2], freeLinePoints[three], true, true);
                            i += 2;
                        }
                    }
                    else
                    {
                        cxt.LineTo(freeLinePoints[i + 1], true, true);
                    }
                }
            }
            return strGeo;
        }

        /// <summary>
        /// 计算2次贝塞尔曲线控制点
        /// </summary>
        public static Point GetBezierP1(Point p02, Point p0, Point p2)
        {
            const double t = 0.5;

            // Solves the quadratic formula at t = 0.5 for the control point, so the curve passes
            // through p02; both divisors evaluate to 0.5. Example: p0 (0,0), p2 (4,0), p02 (2,2)
            // give p3 (0,0), p4 (1,0) and control (2,4).
            var p3 = new Point((1 - t) * (1 - t) * p0.X, (1 - t) * (1 - t) * p0.Y);
            var p4 = new Point(t * t * p2.X, t * t * p2.Y);

            var p01 = new Point((p02.X - p3.X - p4.X) / (2 * t * (1 - t)), (p02.Y - p3.Y - p4.Y) / (2 * t * 1 - t));

            return p01;
        }

        /// <summary>
        /// 从路径数据字符串伤获取路径关键坐标点集，以解析贝塞尔曲线
        /// </summary>
        public static List<Point> GetKeyPointsFromData(string data, out BezierInfos bezierInfos)
        {
            bezierInfos = new BezierInfos();
            var points = new List<Point>();

            data = data.ToUpper(CultureInfo.InvariantCulture);

            // Each M starts a figure whose first point index goes into StartIndex; L and Z only
            // separate segments and add no points.
            foreach (var figure in data.Split(new[] { 'M' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var segments = figure.Split(new[] { 'L', 'Z' }, StringSplitOptions.RemoveEmptyEntries);

                bezierInfos.StartIndex.Add(points.Count);

                foreach (var item in segments)
                {
                    // parts[0] holds plain points before any Q or C, each later part the points
                    // after one curve letter; bezierTypes lists those letters in order, so
                    // bezierTypes[i - 1] is the letter that opened parts[i].
                    var parts = item.Split(new[] { 'Q', 'C' }, StringSplitOptions.RemoveEmptyEntries);

                    char[] arr = item.ToUpper(CultureInfo.InvariantCulture).ToCharArray();

                    var bezierTypes = new List<BezierType>();
                    foreach (var tem in arr)
                    {
                        if (tem == 'Q')
                        {
                            bezierTypes.Add(BezierType.Quadratic);
                        }
                        else if (tem == 'C')
                        {
                            bezierTypes.Add(BezierType.Cubic);
                        }
                    }

                    for (int i = 0; i < parts.Length; i++)
                    {
                        if (i == 0)
                        {
                            var pointTexts = parts[i].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToArray();
                            points.AddRange(pointTexts.Select(Point.Parse));
                        }
                        else
                        {
                            var controlPoints = new List<Point>();

                            foreach (var str in parts[i].Split(new[] { ' ' }))
                            {
                                var coords = str.Split(new[] { ',' });
                                for (int j = 0; j < coords.Length; j += 2)
                                {
                                    controlPoints.Add(new Point(double.Parse(coords[j]), double.Parse(coords[j + 1])));
                                }
                            }

                            // A quadratic curve takes two points (control and end), a cubic three,
                            // so one Q followed by four points yields two curves.
                            int count = bezierTypes[i - 1] == BezierType.Quadratic ? 2 : 3;

                            for (int k = 0; k < controlPoints.Count; k += count)
                            {
                                // A curve starts from the point added last, the index
                                // GetBezierGeometry checks as i. Example: "M0,0 Q1,1 2,0" gives
                                // points (0,0), (1,1), (2,0), StartIndex [0] and BezierIndexList
                                // [0].
                                bezierInfos.BezierIndexList.Add(points.Count - 1);
                                bezierInfos.BezierTypes.Add(bezierTypes[i - 1]);
                                for (int m = k; m < k + count; m++)
                                {
                                    points.Add(controlPoints[m]);
                                }
                            }
                        }
                    }
                }
            }
            return points;
        }

        /// <summary>
        /// 计算2次贝塞尔曲线的中点
        /// </summary>
        public static Point GetQuarticPoint(Point p0, Point p1, Point p2)
        {
            const double t = 0.5;
            // Same as GetQuadraticBezierPoint with t = 0.5; GetBezierP1 inverts it, e.g. p0 (0,0),
            // p1 (2,4), p2 (4,0) give (2,2).
            double x = (p0.X * Math.Pow((1 - t), 2)) + (2 * t * (1 - t) * p1.X) + (Math.Pow(t, 2) * p2.X);
            double y = (p0.Y * Math.Pow((1 - t), 2)) + (2 * t * (1 - t) * p1.Y) + (Math.Pow(t, 2) * p2.Y);
            return new Point(x, y);
        }

        /// <summary>
        /// 计算2次贝塞尔曲线上的点
        /// </summary>
        public static Point GetQuadraticBezierPoint(Point p0, Point p1, Point p2, double t)
        {
            // The weights sum to 1, so t = 0 returns p0 and t = 1 returns p2.
            double u1 = Math.Pow((1 - t), 2);
            double u2 = 2 * t * (1 - t);
            double u3 = t * t;
            double x = u1 * p0.X + u2 * p1.X + u3 * p2.X;
            double y = u1 * p0.Y + u2 * p1.Y + u3 * p2.Y;
            return new Point(x, y);
        }

        /// <summary>
        /// 计算3次贝塞尔曲线上的点
        /// </summary>
        public static Point GetCubicBezierPoint(Point p0, Point p1, Point p2, Point p3, double t)
        {
            double u1 = Math.Pow((1 - t), 3);
            double u2 = 3 * Math.Pow((1 - t), 2) * t;
            double u3 = 3 * (1 - t) * t * t;
            double u4 = t * t * t;
            double x = u1 * p0.X + u2 * p1.X + u3 * p2.X + u4 * p3.X;
            double y = u1 * p0.Y + u2 * p1.Y + u3 * p2.Y + u4 * p3.Y;
            return new Point(x, y);
        }

        /// <summary>
        /// 计算2次贝塞尔曲线控制点
        /// </summary>
        public static Point GetBezierP1(Point p02, Point p0, Point p2, ref Point p01, ref Point p11)
        {
            const double t = 0.5;

            var p3 = new Point((1 - t) * (1 - t) * p0.X, (1 - t) * (1 - t) * p0.Y);
            var p4 = new Point(t * t * p2.X, t * t * p2.Y);

            var p1 = new Point((p02.X - p3.X - p4.X) / (2 * t * (1 - t)), (p02.Y - p3.Y - p4.Y) / (2 * t * 1 - t));

            // p01 and p11 are the midpoints of p0–p1 and p1–p2, the first de Casteljau step at t =
            // 0.5, and their midpoint is p02; with the example above they are (1,2) and (3,2).
            p01 = new Point((1 - t) * p0.X + t * p1.X, (1 - t) * p0.Y + t * p1.Y);
            p11 = new Point((1 - t) * p1.X + t * p2.X, (1 - t) * p1.Y + t * p2.Y);

            return p1;
        }

        /// <summary>
        /// 获取几何图形的关键坐标点集，无法从线段中获取时从路径数据字符串中解析。
        /// </summary>
        public static IEnumerable<Point> GetPoints(Geometry geometry)
        {
            var figures = geometry.GetFlattenedPathGeometry().Figures.SelectMany(x => x.Segments).ToArray();
            // Points are grouped by segment type, polyline points first, then line end points,
            // then quadratic control and end pairs, rather than in path order.
            var list = figures.OfType<PolyLineSegment>().SelectMany(x => x.Points).Concat(figures.OfType<LineSegment>().Select(x => x.Point)).Concat(
                figures.OfType<QuadraticBezierSegment>().SelectMany(x => new[] { x.Point1, x.Point2 })
                ).ToList();
            // When no such segments exist, the geometry's string form is parsed as markup and its
            // BezierInfos is discarded.
            if (!list.Any())
            {
                BezierInfos bezierInfos;
                list = GetKeyPointsFromData(geometry.ToString(), out bezierInfos);
            }

            return list;
        }
    }
}
