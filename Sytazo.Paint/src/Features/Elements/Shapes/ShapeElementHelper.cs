/*
 * Static geometry helpers for shape elements: corners and centres of point sets, arrowheads,
 * sampled ellipses, line, segment and circle crossings, angle ordering, rotation and hit tests on
 * strokes. Apart from the two double-click checks, every method works only on its arguments; those
 * two share the last click, kept in static fields. Hit testing runs through GetPreIndex, which
 * builds a line or Bezier geometry for each segment of an element's key points and tests each one
 * against a widened pen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    public static class ShapeElementHelper
    {
        /// <summary>
        /// The last click seen by the IsDoubleClick overloads; both read and write _prePoint, so a
        /// call to one overload is compared with the last miss recorded by the other.
        /// </summary>
        private static Point _prePoint;
        private static int _timeSpan;
        private static string _preElement;
        private static DateTime _time;

        /// <summary>
        /// 形状左上角的坐标 = 所有顶点集中x坐标和y坐标的最小值
        /// </summary>
        /// <param name="points">形状的顶点集</param>
        /// <returns>顶点集中x和y的最小值</returns>
        public static Point InitLocationFromPoints([NotNull]List<Point> points)
        {
            if (points == null)
            {
                throw new ArgumentNullException("points");
            }

            // Starting at MaxValue means an empty list returns (MaxValue, MaxValue); points (3,5)
            // and (1,8) give (1,5), which need not be one of the points.
            double minX = Double.MaxValue, minY = Double.MaxValue;
            foreach (var point in points)
            {
                if (point.X < minX)
                {
                    minX = point.X;
                }
                if (point.Y < minY)
                {
                    minY = point.Y;
                }
            }
            return new Point(minX, minY);
        }

        /// <summary>
        /// 获取形状的Bounds和size中心点
        /// </summary>
        /// <param name="keyPoints">形状的关键点集</param>
        /// <param name="strokeThickness">形状的画笔的粗细</param>
        /// <param name="middle">size中心点</param>
        public static void GetBoundAndMiddle(IEnumerable<Point> keyPoints, double strokeThickness, out Point middle)
        {
            double minX = Double.MaxValue, minY = Double.MaxValue, maxX = Double.MinValue, maxY = Double.MinValue;
            foreach (var item in keyPoints)
            {
                if (maxX < item.X)
                {
                    maxX = item.X;
                }
                if (minX > item.X)
                {
                    minX = item.X;

                }
                if (maxY < item.Y)
                {
                    maxY = item.Y;
                }
                if (minY > item.Y)
                {
                    minY = item.Y;
                }
            }
            // Each side is at least the stroke thickness, so a flat or single-point shape still
            // gets a usable centre: points (0,0) and (10,0) with thickness 2 give width 10, height
            // 2 and middle (5,1).
            double width = maxX - minX > strokeThickness ? (maxX - minX) : strokeThickness,
                height = maxY - minY > strokeThickness ? (maxY - minY) : strokeThickness;
            var pTopLeft = new Point(minX, minY);
            middle = new Point((pTopLeft.X + width / 2), (pTopLeft.Y + height / 2));
        }

        /// <summary>
        /// 判断是否为双击命令
        /// </summary>
        /// <param name="point">当前位置坐标</param>
        /// <param name="timeSpan">当前时间戳</param>
        /// <param name="element">元素是否相同</param>
        /// <returns>是否为双击命令</returns>
        public static bool IsDoubleClick(Point point, int timeSpan, string element)
        {
            // A match needs timestamps less than 500 apart in either order, positions less than 30
            // apart on each axis, and the same non-null element; the very first call never
            // matches, because no element is stored yet.
            if ((Math.Abs(timeSpan - _timeSpan) < 500) && (Math.Abs(point.X - _prePoint.X) < 30)
                && (Math.Abs(point.Y - _prePoint.Y) < 30) && element?.Equals(_preElement) == true)
            {
                return true;
            }
            // Only a miss stores the click, so a match keeps the earlier reference and a third
            // quick click on the same spot also counts.
            _timeSpan = timeSpan;
            _prePoint = point;
            _preElement = element;
            return false;
        }

        /// <summary>
        ///  判断是否为双击命令
        /// </summary>
        /// <param name="point">当前位置坐标</param>
        /// <param name="timeSpan">当前时间戳</param>
        /// <returns>是否为双击命令</returns>
        public static bool IsDoubleClick(Point point, DateTime timeSpan)
        {
            //500毫秒内且不超过30点击在同一处;
            if (((timeSpan - _time).TotalMilliseconds < 500) && (Math.Abs(point.X - _prePoint.X) < 30) && (Math.Abs(point.Y - _prePoint.Y) < 30))
            {
                return true;
            }
            // Unlike the other overload, the time difference here is signed, so a timestamp
            // earlier than the stored one passes the time test; as there, only a miss becomes the
            // new reference.
            _time = timeSpan;
            _prePoint = point;
            return false;
        }

        /// <summary>
        /// 获取箭头两点坐标
        /// </summary>
        /// <param name="first">起始点</param>
        /// <param name="last">终止点</param>
        /// <param name="pt1">右侧箭头位置</param>
        /// <param name="pt2">左侧箭头位置</param>
        public static void GetArrowPoints(Point first, Point last, ref Point pt1, ref Point pt2, double thickness)
        {
            // The angle points from last back towards first, so both wing points sit behind the
            // tip at last: 5 × thickness back along the line and 2.5 × thickness to either side.
            // Example: first (0,0), last (10,0) and thickness 2 give pt1 (0,-5) and pt2 (0,5).
            double angle = Math.Atan2(first.Y - last.Y, first.X - last.X);
            double sin = Math.Sin(angle);
            double cos = Math.Cos(angle);
            double width = 10 * thickness / 2;
            double height = 5 * thickness / 2;
            pt1 = new Point(last.X + (width * cos - height * sin), last.Y + (width * sin + height * cos));
            pt2 = new Point(last.X + (width * cos + height * sin), last.Y - (height * cos - width * sin));
        }

        /// <summary>
        ///  获取椭圆点集
        /// </summary>
        /// <param name="center">中心点</param>
        /// <param name="a">长轴长度</param>
        /// <param name="b">短轴长度</param>
        /// <returns>椭圆坐标点集</returns>
        public static List<Point> GetEllipsePoints(Point center, double a, double b)
        {
            List<Point> result = new List<Point>();
            double x1 = -a;
            // Each half is sampled in steps of a/25, about 51 points per half. A zero a returns an
            // empty list, and a negative a also yields none, because neither loop condition holds.
            double range = a / 25;
            if (range == 0)
            {
                return result;
            }
            double pow1 = Math.Pow(a, 2);
            double pow2 = Math.Pow(b, 2);
            double x = x1;
            double y;
            // The first pass runs x from -a to a with positive y, and the second runs back from a
            // to -a with negative y, so the points trace the ellipse as one loop.
            while (x <= a)
            {
                y = 1 - Math.Pow(x, 2) / pow1;
                y *= pow2;
                result.Add(new Point(x, Math.Pow(y, 0.5)));

                x = x + range;
            }
            var x2 = a;
            while (x2 >= -a)
            {
                var y2 = 1 - Math.Pow(x2, 2) / pow1;
                y2 *= pow2;
                result.Add(new Point(x2, -Math.Pow(y2, 0.5)));
                x2 = x2 - range;
            }

            // Points are computed around the origin and only shifted to the centre at the end.
            result = result.Select(p => new Point(p.X + center.X, p.Y + center.Y)).ToList();

            return result;
        }


        /// <summary>
        /// 获取直线和线段的交点
        /// </summary>
        /// <param name="p1">直线端点1</param>
        /// <param name="p2">直线端点2</param>
        /// <param name="f1">线段端点1</param>
        /// <param name="f2">线段端点2</param>
        /// <returns></returns>
        public static Point? GetIntersectPoint(Point p1, Point p2, Point f1, Point f2)
        {
            // Each pair of points is solved as a line y = kx + b, and the crossing is kept only if
            // it passes the span checks of both pairs below.
            double x, y;
            // for line (p1, p2)
            bool in1 = false, in2 = false;
            var minLineX = p1.X > p2.X ? p2.X : p1.X;
            var maxLineX = p1.X > p2.X ? p1.X : p2.X;

            // for seg (f1, f2)
            var minSegX = f1.X > f2.X ? f2.X : f1.X;
            var maxSegX = f1.X > f2.X ? f1.X : f2.X;

            // A vertical (p1,p2) has no slope, so x is fixed at p1.X and y comes from the
            // segment's line; the first check then compares y with the Y range of p1 and p2.
            if (Math.Abs(p1.X - p2.X) < 0.0001)
            {
                var k2 = (f1.Y - f2.Y) / (f1.X - f2.X);
                var b2 = f1.Y - k2 * f1.X;
                x = p1.X;
                y = k2 * x + b2;
                in1 = IsContainNumber(y, p2.Y, p1.Y);
                in2 = IsContainNumber(x, minSegX, maxSegX);
            }
            else if (Math.Abs(f1.X - f2.X) < 0.0001)
            {
                // A vertical segment fixes x at f1.X; the crossing is checked against the X range
                // of p1 and p2 and against the Y range of f1 and f2.
                var k1 = (p1.Y - p2.Y) / (p1.X - p2.X);
                var b1 = p1.Y - k1 * p1.X;
                x = f1.X;
                y = k1 * x + b1;
                in1 = IsContainNumber(x, p2.X, p1.X);
                in2 = IsContainNumber(y, f1.Y, f2.Y);
            }
            else
            {
                var k1 = (p1.Y - p2.Y) / (p1.X - p2.X);
                var b1 = p1.Y - k1 * p1.X;
                var k2 = (f1.Y - f2.Y) / (f1.X - f2.X);
                var b2 = f1.Y - k2 * f1.X;
                // Slopes within 0.01 of each other count as parallel, so nearly parallel lines
                // report no crossing even when they would meet far away.
                if (Math.Abs(k1 - k2) < 0.01)
                {
                    return null;
                }

                // Solves k1·x + b1 = k2·x + b2. The line (0,0)-(4,4) and the segment (0,4)-(4,0)
                // give k1 1, b1 0, k2 -1 and b2 4, so x is 2 and y is 2.
                x = (b2 - b1) / (k1 - k2);
                y = k1 * x + b1;

                // In this case both checks use X only, each with IsContainNumber's 0.1 tolerance.
                in1 = IsContainNumber(x, minLineX, maxLineX);
                in2 = IsContainNumber(x, minSegX, maxSegX);
            }

            if (in1 && in2)
            {
                return new Point(x, y);
            }
            return null;

        }

        /// <summary>
        /// 获取通过延长线矫正后的端点坐标
        /// </summary>
        /// <param name="p1">旋转腰线的第一个点</param>
        /// <param name="p2">旋转腰线的第二个点</param>
        /// <param name="f1">被带动旋转的腰线的第一个点</param>
        /// <param name="f2">被带动旋转的腰线的第二个点</param>
        /// <returns></returns>
        public static Point GetPointOfCorrect(Point p1, Point p2, Point f1, Point f2)
        {
            // Solves the lines the same way as GetIntersectPoint, but with no parallel or span
            // checks, so it returns where the two infinite lines meet, even beyond either pair of
            // points.
            double x, y;

            if (Math.Abs(p1.X - p2.X) < 0.0001)
            {
                var k2 = (f1.Y - f2.Y) / (f1.X - f2.X);
                var b2 = f1.Y - k2 * f1.X;
                x = p1.X;
                y = k2 * x + b2;
            }
            else if (Math.Abs(f1.X - f2.X) < 0.0001)
            {
                var k1 = (p1.Y - p2.Y) / (p1.X - p2.X);
                var b1 = p1.Y - k1 * p1.X;
                x = f1.X;
                y = k1 * x + b1;
            }
            else
            {
                var k1 = (p1.Y - p2.Y) / (p1.X - p2.X);
                var b1 = p1.Y - k1 * p1.X;
                var k2 = (f1.Y - f2.Y) / (f1.X - f2.X);
                var b2 = f1.Y - k2 * f1.X;
                x = (b2 - b1) / (k1 - k2);
                y = k1 * x + b1;
            }

            return new Point(x, y);
        }



        /// <summary>
        /// True when temp lies between a and b, given in either order, with 0.1 of slack at each
        /// end: 5.05 counts as inside the range 1 to 5.
        /// </summary>
        public static bool IsContainNumber(double temp, double a, double b)
        {
            double x1, x2;
            if (a > b)
            {
                x1 = b;
                x2 = a;
            }
            else
            {
                x1 = a;
                x2 = b;
            }

            return (temp > x1 || Math.Abs(temp - x1) < 0.1) && (temp < x2 || Math.Abs(temp - x2) < 0.1);

        }

        /// <summary>
        /// 获取圆与直线的交点坐标
        /// </summary>
        /// <param name="center">圆心坐标</param>
        /// <param name="radiu">半径</param>
        /// <param name="f1">直线端点1</param>
        /// <param name="f2">直线端点2</param>
        /// <returns></returns>
        public static List<Point> GetEllipseIntersectPoint(Point center, double radiu, Point f1, Point f2)
        {
            // The centre is projected onto the line through f1 and f2, and the distance d from
            // that foot point to the centre decides the result: below the radius gives two
            // candidates at ±sqrt(r² − d²) along the line, within 0.1 of the radius gives one
            // touching point, and any other distance gives none.
            List<Point> result = new List<Point>();
            //直线上的顶点是f1
            Vector dir = f2 - f1;
            dir.Normalize();
            Point foot = f1 + Vector.Multiply(center - f1, dir) * dir;
            double x = foot.X;
            double y = foot.Y;
            //计算直线在线段的区域
            var minLineX = f1.X > f2.X ? f2.X : f1.X;
            var maxLineX = f1.X > f2.X ? f1.X : f2.X;
            var one = new Point(x, y);
            var length = (one - center).Length;
            if (length < radiu)
            {

                // Half the chord length: centre (0,0), radius 5 and the line from (-10,3) to
                // (10,3) give foot (0,3), d 3, m 4, and the candidates (-4,3) and (4,3).
                var m = Math.Pow(Math.Pow(radiu, 2) - Math.Pow(length, 2), 0.5);
                Vector td = f1 - f2;
                td.Normalize();
                Point p1 = one + m * td;
                // A candidate is kept only if its X lies in the X span of f1 and f2, with 0.01
                // tolerance; its Y is not checked.
                if ((p1.X > minLineX || Math.Abs(p1.X - minLineX) < 0.01) && (p1.X < maxLineX || Math.Abs(p1.X - maxLineX) < 0.01))
                {
                    result.Add(p1);
                }
                Point p2 = one - m * td;
                if ((p2.X > minLineX || Math.Abs(p2.X - minLineX) < 0.01) && p2.X < maxLineX || Math.Abs(p2.X - maxLineX) < 0.01)
                {
                    result.Add(p2);
                }
            }
            else if (Math.Abs(length - radiu) < 0.1)
            {
                // The touching point is placed on the circle along the centre-to-foot direction
                // and added without a span check.
                var vector = one - center;
                vector.Normalize();
                result.Add(vector * radiu + center);
            }
            return result;
        }


        public static List<Point> SortToAClockWise(List<Point> points, Point intersection)
        {
            // Every other point is keyed by its signed angle in degrees from the first point's
            // direction around the intersection, as Vector.AngleBetween gives it; the list needs
            // at least one point.
            Vector v1 = points[0] - intersection;
            List<KeyValuePair<double, Point>> keyValueList = new List<KeyValuePair<double, Point>>();
            for (int i = 1; i < points.Count; i++)
            {
                Vector v2 = points[i] - intersection;
                var angle = Vector.AngleBetween(v1, v2);
                keyValueList.Add(new KeyValuePair<double, Point>(angle, points[i]));
            }

            var newList = keyValueList.OrderBy(x => x.Key).ToList();
            var less0List = newList.Where(x => x.Key < 0).ToList();
            var moreEq0List = newList.Where(x => x.Key >= 0).ToList();
            // The first point leads, then the negative angles from the one nearest zero downward,
            // then the rest from the largest down: keys -30, 60 and -120 come out in the order
            // -30, -120, 60.
            List<Point> result = new List<Point>();
            result.Add(points[0]);
            //先逆时针，比较角度，角度越大的在前
            for (int i = less0List.Count - 1; i >= 0; i--)
            {
                result.Add(less0List[i].Value);
            }
            //顺时针，比较角度，角度越大的在前
            for (int i = moreEq0List.Count - 1; i >= 0; i--)
            {
                result.Add(moreEq0List[i].Value);
            }
            return result;
        }


        /// <summary>
        /// 将向量按照指定的度数旋转
        /// </summary>
        /// <param name="v"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        public static Vector GetRotateVector(Vector v, double angle)
        {
            // Matrix.Rotate takes degrees. Rotating (1,0) by 90 gives (0,1), which is a clockwise
            // turn on screen because WPF's y axis points down.
            Matrix matrix = Matrix.Identity;
            matrix.Rotate(angle);
            return Vector.Multiply(v, matrix);
        }

        /// <summary>
        /// 是否线条类型
        /// </summary>
        /// <param name="type">ShapeType</param>
        /// <returns>是否线条类型</returns>
        public static bool IsLine(ShapeType type)
        {
            return type == ShapeType.Line
                || type == ShapeType.LineArrowEnd
                || type == ShapeType.LineArrowStartEnd
                || type == ShapeType.DashLine;
        }

        public static TransformGroup GetTransformGroup(Transform t)
        {
            return new TransformGroup()
            {
                Children = { t },
            };
        }

        public static System.Windows.Input.Cursor GetCursorFromPath(string path)
        {
            // The path must be an absolute URI; when no resource stream comes back, the method
            // returns null instead of a cursor.
            var stream = System.Windows.Application.GetResourceStream(new Uri(path, UriKind.Absolute));
            if (null == stream)
            {
                return null;
            }

            return new System.Windows.Input.Cursor(stream.Stream);
        }

        public static bool CheckPointOnGeometry(Geometry geometry, Point p, double thickness)
        {
            // The hit band is 4 wider than the stroke: thickness 2 gives a 6-wide band, 3 on each
            // side of the outline.
            return CheckPointOnGeometry(geometry, p, new Pen(Brushes.White, 4 + thickness));
        }

        /// <summary>
        /// The point hits when it lies in the geometry widened by the given pen.
        /// </summary>
        private static bool CheckPointOnGeometry(Geometry geometry, Point p, Pen pen)
        {
            var area = geometry.GetWidenedPathGeometry(pen);
            return area.FillContains(p);
        }

        /// <summary>
        /// The segments are hit with the given pen's caps and joins, widened as
        /// <see cref="CheckPointOnGeometry(Geometry, Point, double)"/> widens them.
        /// </summary>
        public static int GetPreIndex(ShapeElement element, Point p, Pen pen)
        {
            // The caller's pen is changed in place: its thickness is overwritten, and it is given
            // a white brush if it had none.
            pen.Brush ??= Brushes.White;
            pen.Thickness = 4 + element.Shape.StrokeThickness;
            // Walks the key points as segments. An index listed in BezierInfo starts a curve that
            // uses 2 (quadratic) or 3 (cubic) following points; any other index starts a straight
            // line to the next point, and the last line wraps to point 0. The result is the start
            // index of the first segment hit, or -1.
            var geometries = element.KeyPoints;
            int i = 0;
            while (i < geometries.Count)
            {
                int preIndex = i;
                Geometry geo;
                if (element.BezierInfo.BezierIndexList.Contains(i))
                {
                    int temp = element.BezierInfo.BezierIndexList.IndexOf(i);
                    var type = element.BezierInfo.BezierTypes[temp];
                    geo = GetBezierGeometry(element, i, type);
                    // With six key points and a cubic at index 1, segments start at 0 (line), 1
                    // (curve through 2 and 3 to 4), 4 (line) and 5 (line back to 0).
                    i = (type == BezierType.Cubic) ? (i + 3) : (i + 2);
                }
                else
                {
                    //判断线段上的点
                    var end = (i + 1) > geometries.Count - 1 ? 0 : (i + 1);
                    geo = new LineGeometry(geometries[i], geometries[end]);
                    i++;
                }

                if (CheckPointOnGeometry(geo, p, pen))
                {
                    return preIndex;
                }
            }

            return -1;
        }

        /// <summary>
        /// 获取一条贝塞尔曲线
        /// </summary>
        /// <param name="e">元素</param>
        /// <param name="index">贝塞尔曲线的起始点索引</param>
        /// <param name="type">贝塞尔曲线的类型</param>
        private static Geometry GetBezierGeometry(ShapeElement e, int index, BezierType type)
        {
            StreamGeometry geo = new StreamGeometry();
            using (StreamGeometryContext context = geo.Open())
            {
                // An open, unfilled figure. The end point wraps to key point 0 when the curve
                // would reach past the last key point, so a curve can close the outline.
                context.BeginFigure(e.KeyPoints[index], false, false);
                if (type == BezierType.Quadratic)
                {
                    int temp = ((index + 2) > (e.KeyPoints.Count - 1)) ? 0 : (index + 2);
                    context.QuadraticBezierTo(e.KeyPoints[index + 1], e.KeyPoints[temp], true, true);
                }
                else if (type == BezierType.Cubic)
                {
                    int temp = ((index + 3) > (e.KeyPoints.Count - 1)) ? 0 : (index + 3);
                    context.BezierTo(e.KeyPoints[index + 1], e.KeyPoints[index + 2], e.KeyPoints[temp], true, true);
                }
            }
            return geo;
        }

        /// <summary>
        /// 将坐标根据中心点进行旋转
        /// </summary>
        /// <param name="point">需要旋转的点坐标</param>
        /// <param name="origin">旋转中心点</param>
        /// <param name="angle">旋转角度</param>
        /// <returns>旋转后的坐标</returns>
        public static Point Rotate(this Point point, Point origin, double angle)
        {
            // Angle in degrees, about origin: (2,0) rotated 90 about (1,0) gives (1,1).
            return GetRotateVector(point - origin, angle) + origin;
        }

        /// <summary>
        /// Clamps the value into [min, max]; the minimum wins when the range is empty.
        /// </summary>
        public static double GetValueBetweenMinAndMax(double value, double min, double max)
        {
            return Math.Max(min, Math.Min(max, value));
        }

        /// <summary>
        /// The union of all the geometries, so outline and hit tests take them as one area.
        /// </summary>
        public static Geometry GetCombinedGeometry(List<Geometry> geometries)
        {
            // Starting from Geometry.Empty, an empty or all-null list gives an empty geometry;
            // nulls are skipped rather than passed to Combine.
            Geometry combined = Geometry.Empty;
            foreach (var geometry in geometries.Where(g => g != null))
            {
                combined = Geometry.Combine(combined, geometry, GeometryCombineMode.Union, null);
            }

            return combined;
        }

        /// <summary>
        /// The point where the ray from the ellipse centre through the given point meets the
        /// ellipse of the given radii. The centre itself gives the centre back.
        /// </summary>
        public static Point GetLineAndEllipseInteractionPoint(Point point, Point center, Size radius)
        {
            // Scale is the ellipse equation evaluated at the point, and dividing by it moves the
            // point onto the ellipse. Point (4,0), centre (0,0) and radii (2,1) give scale 2 and
            // the point (2,0).
            var v = point - center;
            var scale = Math.Sqrt(v.X * v.X / (radius.Width * radius.Width) + v.Y * v.Y / (radius.Height * radius.Height));
            return scale > 0 ? center + v / scale : center;
        }

        /// <summary>
        /// 获取形状边框周围的裁剪区域
        /// </summary>
        /// <param name="shape">形状对象</param>
        /// <returns>裁剪区域</returns>
        public static Geometry GetClipGeometry(this ShapeBase shape)
        {
            // The bounds grow by half the stroke in width and height, then by a full stroke on
            // each side: bounds (0,0,10,10) with thickness 2 give the rect (-2,-2,15,15).
            var shapeRect = shape.GetRenderBounds();
            shapeRect.Width += shape.StrokeThickness / 2;
            shapeRect.Height += shape.StrokeThickness / 2;
            RectangleGeometry rectGeo = new RectangleGeometry(
                new Rect(
                    new Point(shapeRect.X - shape.StrokeThickness, shapeRect.Y - shape.StrokeThickness),
                    new Size(shapeRect.Width + 2 * shape.StrokeThickness, shapeRect.Height + 2 * shape.StrokeThickness)));
            PathGeometry clip = new PathGeometry();
            clip.AddGeometry(rectGeo);
            return clip;
        }
    }
}
