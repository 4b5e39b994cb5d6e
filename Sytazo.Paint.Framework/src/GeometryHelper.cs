/*
 * Parses path markup text into flat point lists plus side tables, and turns those lists back into
 * WPF geometry. The parsers split the text at M, then at line and close letters, then at curve
 * letters. Plain points are appended as they come; each curve records the index of its start point
 * and its kind, and each arc records its parameters. The builders walk a point list with a
 * StreamGeometryContext and check those tables at each index to choose a new figure, a Bezier, an
 * arc or a straight line, so a point list and its tables must come from the same parse. The
 * remaining methods evaluate quadratic and cubic Bezier points and convert between a quadratic
 * curve's midpoint and its control point.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 几何帮助类
    /// </summary>
    public static class GeometryHelper
    {
        /// <summary>
        /// 获取贝塞尔曲线的几何形状
        /// </summary>
        /// <param name="freeLinePoints">点集合</param>
        /// <param name="bezierInfos">用于描述贝塞尔的信息</param>
        /// <param name="isClosed">是否闭合</param>
        /// <param name="isSmoothJoin">线段的是否平滑连接</param>
        /// <returns>路径</returns>
        public static Geometry GetBezierGeometry(List<Point> freeLinePoints, BezierInfos bezierInfos, bool isClosed, bool isSmoothJoin = true)
        {
            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext ctx = geometry.Open())
            {
                // The figure opens at the first point, so an empty list throws
                // ArgumentOutOfRangeException here. isClosed is passed as both the fill flag and
                // the close flag of every figure.
                ctx.BeginFigure(freeLinePoints[0], isClosed, isClosed);

                // i is the current point, and each step draws from point i to a later point, so
                // the loop stops one short of the end. TryDrawBezierLine may move i past control
                // points.
                for (int i = 0; i < freeLinePoints.Count - 1; i++)
                {
                    // StartIndex holds where each M section begins. Testing i + 1 means the gap
                    // between two sections is never drawn. The first entry, 0, never matches,
                    // because the figure is already open at point 0.
                    if (bezierInfos.StartIndex.Contains(i + 1))
                    {
                        // 如果下一个点是下一段线的开始点，进行 BeginFigure 操作
                        ctx.BeginFigure(freeLinePoints[i + 1], isClosed, isClosed);
                    }
                    else
                    {
                        // When a curve starts at i, it is drawn and i moves onto its last control
                        // point, so the loop's i++ lands on the curve's end.
                        var result = TryDrawBezierLine(freeLinePoints, bezierInfos, isClosed, isSmoothJoin, ctx, ref i);
                        if (result)
                            continue;
                        // An index that starts neither a section nor a curve joins the next point
                        // with a stroked line.
                        ctx.LineTo(freeLinePoints[i + 1], true, true);
                    }
                }

                // Returning inside the using still disposes the context, and that disposal is what
                // commits the figures into the StreamGeometry.
                return geometry;
            }
        }

        /// <summary>
        /// Returns true after drawing the one curve whose start point is at index, moving index
        /// past its control points. Returns false, drawing nothing, when no curve starts there.
        /// Example: with a quadratic at index 1 in points A, B, C, D, the curve runs from B through
        /// control C to D and index becomes 2, so the caller continues at 3.
        /// </summary>
        private static bool TryDrawBezierLine(List<Point> points, BezierInfos bezierInfos, bool isClosed, bool isSmoothJoin, StreamGeometryContext ctx, ref int index)
        {
            // IndexOf finds the first matching entry, so BezierIndexList and BezierTypes must stay
            // in step position by position.
            if (bezierInfos.BezierIndexList.Contains(index))
            {
                // 如果是曲线开始点
                int pathIndex = bezierInfos.BezierIndexList.IndexOf(index);
                switch (bezierInfos.BezierTypes[pathIndex])
                {
                    case BezierType.Quadratic:
                        // When the end index would pass the end of the list, the curve ends at
                        // point 0 instead and closes back to the figure start. For 3 points and a
                        // quadratic at index 1, nextIndex is 0.
                        int nextIndex = (index + 2 >= points.Count) ? 0 : (index + 2);
                        ctx.QuadraticBezierTo(points[index + 1], points[nextIndex], true, true);
                        // Skips only the control point; the loop's increment then lands on the end
                        // point.
                        index += 1;
                        break;
                    case BezierType.Cubic:
                        // Cubics use the same wrap rule: the end falls back to point 0 when index
                        // + 3 is past the end, but both control points must exist.
                        int endIndex = (index + 3 >= points.Count) ? 0 : (index + 3);
                        ctx.BezierTo(points[index + 1], points[index + 2], points[endIndex], true, true);
                        // Skips both control points.
                        index += 2;
                        break;
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// 用于通过分离思想绘制出同一pathGeometry类的多条路径
        /// </summary>
        /// <param name="freeLinePoints"></param>
        /// <param name="bezierInfoses"></param>
        /// <param name="pointCounts"></param>
        /// <param name="isClosed"></param>
        public static List<Geometry> GetBezierGeometries(List<Point> freeLinePoints, List<BezierInfos> bezierInfoses, List<int> pointCounts, bool isClosed)
        {
            var geometries = new List<Geometry>(bezierInfoses.Count);
            var globalStartIndex = 0;

            // Each BezierInfos describes one consecutive slice of freeLinePoints. The slice's
            // length is the matching pointCounts entry and its indexes are local to the slice,
            // which is how GetKeyPointsFromDataRespectively builds them. Example: counts 4 and 3
            // take points 0 to 3, then 4 to 6.
            for (var i = 0; i < bezierInfoses.Count; i++)
            {
                // GetRange throws ArgumentException when the counts run past the list.
                // isSmoothJoin is left at its default.
                geometries.Add(GetBezierGeometry(freeLinePoints.GetRange(globalStartIndex, pointCounts[i]), bezierInfoses[i], isClosed));
                globalStartIndex += pointCounts[i];
            }
            return geometries;
        }

        /// <summary>
        /// 根据贝塞尔曲线的中点坐标获取控制点
        /// </summary>
        /// <param name="p02"></param>
        /// <param name="p0"></param>
        /// <param name="p2"></param>
        public static Point GetBezierP1(Point p02, Point p0, Point p2)
        {
            // Solves the quadratic Bezier formula at t = 0.5, B = 0.25·p0 + 0.5·p1 + 0.25·p2, for
            // p1. At t = 0.5 both divisors evaluate to 0.5. Example: p0 (0,0), p2 (4,0) and
            // midpoint (2,2) give p1 (2,4).
            double t = 0.5;
            Point t4 = new Point((1 - t) * (1 - t) * p0.X, (1 - t) * (1 - t) * p0.Y);
            Point t5 = new Point(t * t * p2.X, t * t * p2.Y);

            var x = (p02.X - t4.X - t5.X) / (2 * t * (1 - t));
            var y = (p02.Y - t4.Y - t5.Y) / (2 * t * 1 - t);

            return new Point(x, y);
        }

        /// <summary>
        /// 根据pathGeometry数据源获取点坐标集合
        /// </summary>
        /// <param name="data"></param>
        /// <param name="bezierInfos"></param>
        public static List<Point> GetKeyPointsFromData(string data, out BezierInfos bezierInfos)
        {
            // Every M section goes into one points list and one shared BezierInfos. StartIndex
            // marks where each section begins, so GetBezierGeometry can open a new figure there.
            bezierInfos = new BezierInfos();
            List<Point> points = new List<Point>();

            // Uppercasing makes lowercase relative commands parse as their absolute letters; the
            // coordinates are kept as written.
            data = data.ToUpper(CultureInfo.InvariantCulture);
            // RemoveEmptyEntries drops the empty piece before a leading M.
            string[] ms = data.Split(new[] { 'M' }, System.StringSplitOptions.RemoveEmptyEntries);

            foreach (string mData in ms)
            {
                GetPointsAndBezierInfos(bezierInfos, mData, points);
            }

            return points;
        }

        /// <summary>
        /// 从数据中解析出点、用于绘制贝塞尔曲线所需信息
        /// </summary>
        /// <param name="bezierInfos"></param>
        /// <param name="mData"></param>
        /// <param name="points"></param>
        private static void GetPointsAndBezierInfos(BezierInfos bezierInfos, string mData, List<Point> points)
        {
            // Each chunk between L and Z letters either lists plain points or starts with plain
            // points followed by curve groups.
            string[] ls = mData.Split(new[] { 'L', 'Z' }, System.StringSplitOptions.RemoveEmptyEntries); 
            // Recorded before any point of this section is added, so it is the index of the
            // section's first point.
            bezierInfos.StartIndex.Add(points.Count);
            foreach (string lData in ls)
            {
                // Each piece after the first holds the coordinates of one curve command. The
                // letters are collected in order below, so bezierTypes[j - 1] names the command
                // that produced piece j.
                string[] qc_ds = lData.Split(new[] { 'Q', 'C' }, System.StringSplitOptions.RemoveEmptyEntries);
                char[] qcDs = lData.ToUpper(CultureInfo.InvariantCulture).ToCharArray();
                List<BezierType> bezierTypes = new List<BezierType>();

                foreach (char ch in qcDs)
                {
                    switch (ch)
                    {
                        case 'Q':
                            bezierTypes.Add(BezierType.Quadratic);
                            break;
                        case 'C':
                            bezierTypes.Add(BezierType.Cubic);
                            break;
                    }
                }

                // Example: "0,0 L10,10 Q20,20 30,30" splits into the chunks "0,0 " and "10,10
                // Q20,20 30,30". In the second chunk, piece 0 gives (10,10) at point index 1.
                // Piece 1 gives two points for one quadratic whose start index is recorded as 1.
                for (int j = 0; j < qc_ds.Length; j++)
                {
                    if (j == 0)
                    {
                        string[] tpStrings = qc_ds[j].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        // Piece 0 is space-separated x,y tokens, each parsed with Point.Parse; a
                        // token that is not a pair makes it throw.
                        points.AddRange(tpStrings.Select(Point.Parse));
                    }
                    else
                    {
                        // 解析曲线点集
                        List<Point> tP = new List<Point>();
                        // Tokens are split at spaces, then at commas, so "1,2 3,4" and "1,2,3,4"
                        // both give two points. An odd count of numbers in a token throws
                        // IndexOutOfRangeException.
                        foreach (string point in qc_ds[j].Split(' '))
                        {
                            if (!string.IsNullOrWhiteSpace(point))
                            {
                                string[] bezierPointPair = point.Split(',');
                                for (int k = 0; k < bezierPointPair.Length; k += 2)
                                {
                                    // Invariant culture keeps '.' as the decimal separator
                                    // whatever the machine's locale.
                                    var p = new Point(double.Parse(bezierPointPair[k], CultureInfo.InvariantCulture),
                                        double.Parse(bezierPointPair[k + 1], CultureInfo.InvariantCulture));
                                    tP.Add(p);
                                }
                            }

                        }

                        // 二阶曲线一次取两个点、三阶曲线一次取三个点
                        var length = (bezierTypes[j - 1] == BezierType.Quadratic) ? 2 : 3;
                        // Points are taken in groups of the command's size, so one Q followed by
                        // four points yields two curves. A partial group at the end throws
                        // ArgumentOutOfRangeException.
                        for (int k = 0; k < tP.Count; k += length)
                        {
                            // The curve's start is whichever point is currently last: the previous
                            // curve's end or the chunk's plain point. TryDrawBezierLine draws the
                            // curve from that index.
                            bezierInfos.BezierIndexList.Add(points.Count - 1);
                            bezierInfos.BezierTypes.Add(bezierTypes[j - 1]);

                            for (int index = k; index < k + length; index++)
                            {
                                points.Add(tP[index]);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 根据pathGeometry数据源获取每一个M为标识区分的点坐标集合
        /// </summary>
        /// <param name="data"></param>
        /// <param name="bezierInfos"></param>
        public static Dictionary<int, List<Point>> GetKeyPointsFromDataRespectively(string data, out List<BezierInfos> bezierInfos)
        {
            // Unlike GetKeyPointsFromData, each M section gets its own list, keyed 0, 1 and so on
            // in order, and its own BezierInfos. Indexes therefore start at 0 in every section,
            // and each StartIndex is just [0].
            bezierInfos = new List<BezierInfos>();
            Dictionary<int, List<Point>> result = new Dictionary<int, List<Point>>();

            data = data.ToUpper(CultureInfo.InvariantCulture);

            // F0 and F1 are fill-rule prefixes in path markup. They are removed anywhere in the
            // text so they are not parsed as a section of points.
            data = data.Replace("F1", "").Replace("F0", "");

            string[] ms = data.Split(new[] { 'M' }, System.StringSplitOptions.RemoveEmptyEntries);

            // Every list and info object exists before parsing starts; the next loop fills
            // result[i] and bezierInfos[i] as a pair.
            for (var i = 0; i < ms.Length; i++)
            {
                result.Add(i, new List<Point>());
                bezierInfos.Add(new BezierInfos());
            }

            for (var i = 0; i < ms.Length; i++)
            {
                GetPointsAndBezierInfos(bezierInfos[i], ms[i], result[i]);
            }


            return result;
        }

        /// <summary>
        /// 根据pathGeometry数据源获取每一个M为标识区分的点坐标集合
        /// </summary>
        /// <param name="data"></param>
        /// <param name="infos"></param>
        public static Dictionary<int, List<Point>> GetKeyPointsFromDataRespectively(string data, out List<PathResolveInfos> infos)
        {
            // Splits like the BezierInfos overload but also records arcs, using the letter sets in
            // PathFigureSyntax. The text is not uppercased here, so only the letters those sets
            // contain are recognised.
            infos = new List<PathResolveInfos>();
            Dictionary<int, List<Point>> result = new Dictionary<int, List<Point>>();

            data = data.Replace("F0", "").Replace("F1", "");

            var ms = data.Split(new[] { 'M' }, StringSplitOptions.RemoveEmptyEntries);
            // Each section's list and PathResolveInfos are created and filled in the same pass,
            // keyed by the section's position.
            for (int i = 0; i < ms.Length; i++)
            {
                result.Add(i, new List<Point>());
                infos.Add(new PathResolveInfos());
                GetPointsAndResolveInfos(infos[i], ms[i], result[i]);
            }
            return result;
        }

        /// <summary>
        /// Slices points by pointCounts the same way GetBezierGeometries does, and builds each
        /// slice with its PathResolveInfos so that arcs are drawn too.
        /// </summary>
        public static List<Geometry> GetGeometries(List<Point> points, List<PathResolveInfos> infos, List<int> pointCounts, bool isClosed, bool isSmoothJoin)
        {
            var geometries = new List<Geometry>(infos.Count);
            var globalStartIndex = 0;

            for (var i = 0; i < infos.Count; i++)
            {
                geometries.Add(GetGeometry(points.GetRange(globalStartIndex, pointCounts[i]), infos[i], isClosed, isSmoothJoin));
                globalStartIndex += pointCounts[i];
            }
            return geometries;
        }

        /// <summary>
        /// Walks one slice and draws each step as a Bezier, an arc or a line, checked in that
        /// order. The whole slice is drawn as a single figure opened at its first point.
        /// </summary>
        private static Geometry GetGeometry(List<Point> points, PathResolveInfos info, bool isClosed, bool isSmoothJoin)
        {
            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext ctx = geometry.Open())
            {
                ctx.BeginFigure(points[0], isClosed, isClosed);
                for (int i = 0; i < points.Count - 1; i++)
                {
                    var isBezierLine = TryDrawBezierLine(points, info.BezierInfos, isClosed, isSmoothJoin, ctx, ref i);
                    if (isBezierLine)
                        continue;

                    // An arc entry at i means points[i + 1] is that arc's end point, so after
                    // ArcTo the loop's increment moves onto it.
                    if (info.ArcInfos.StartIndexes.Contains(i))
                    {
                        // 是弧的开始点
                        int index = info.ArcInfos.StartIndexes.IndexOf(i);
                        ArcInfo arcInfo = info.ArcInfos.Infos[index];
                        // isSmoothJoin reaches only arcs; lines and Beziers are always drawn with
                        // smooth joins.
                        ctx.ArcTo(
                            arcInfo.EndPoint,
                            arcInfo.RadiusSize,
                            arcInfo.Rotation,
                            arcInfo.IsLargeArc,
                            arcInfo.SweepDirection,
                            true,
                            isSmoothJoin);
                    }
                    else
                    {
                        // 画直线
                        ctx.LineTo(points[i + 1], true, true);
                    }
                }

                return geometry;
            }
        }

        /// <summary>
        /// Parses one M section into points and appends Bezier and arc records to infos. It mirrors
        /// GetPointsAndBezierInfos with arcs as a third curve kind, and adds no StartIndex entry.
        /// </summary>
        private static void GetPointsAndResolveInfos(PathResolveInfos infos, string mData, List<Point> points)
        {
            // 逗号可能被空格代替，应该根据字母去分割
            var msDatas = mData.Split(PathFigureSyntax.LineChars.Concat(PathFigureSyntax.CloseChars).ToArray(), System.StringSplitOptions.RemoveEmptyEntries);
            foreach (var msData in msDatas) 
            {
                // Each piece after the first holds one curve command's coordinates and is matched
                // by position to curveTypes, which is built from the letters below.
                var curveTypeChars = msData.Split(PathFigureSyntax.QuadraticBezierChars.Concat(PathFigureSyntax.CubicBezierChars).Concat(PathFigureSyntax.ArcChars).ToArray(), System.StringSplitOptions.RemoveEmptyEntries);
                List<CurveType> curveTypes = new List<CurveType>();

                foreach (var ch in msData)
                {
                    if (PathFigureSyntax.QuadraticBezierChars.Contains(ch))
                    {
                        curveTypes.Add(CurveType.Quadratic);
                    }
                    else if (PathFigureSyntax.CubicBezierChars.Contains(ch))
                    {
                        curveTypes.Add(CurveType.Cubic);
                    }
                    else if (PathFigureSyntax.ArcChars.Contains(ch))
                    {
                        curveTypes.Add(CurveType.Arc);
                    }
                }

                for (int i = 0; i < curveTypeChars.Length; i++)
                {
                    if (i == 0)
                    {
                        string[] tpStrings = curveTypeChars[i].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        // Plain points before the first curve letter, parsed as x,y tokens.
                        points.AddRange(tpStrings.Select(Point.Parse));
                    }
                    else
                    {
                        // 处理贝塞尔曲线
                        if (Enum.TryParse<BezierType>(curveTypes[i - 1].ToString(), out var bezierType))
                        {
                            // 解析曲线点集
                            List<Point> tP = new List<Point>();
                            // Reached when the curve kind's name parses as a BezierType. Tokens
                            // are split at spaces and then at commas into points, as in
                            // GetPointsAndBezierInfos.
                            foreach (string point in curveTypeChars[i].Split(' '))
                            {
                                if (!string.IsNullOrWhiteSpace(point))
                                {
                                    string[] bezierPointPair = point.Split(',');
                                    for (int k = 0; k < bezierPointPair.Length; k += 2)
                                    {
                                        tP.Add(new Point(double.Parse(bezierPointPair[k], CultureInfo.InvariantCulture),
                                            double.Parse(bezierPointPair[k + 1], CultureInfo.InvariantCulture)));
                                    }
                                }
                            }

                            // 二阶曲线一次取两个点、三阶曲线一次取三个点
                            var length = (bezierType == BezierType.Quadratic) ? 2 : 3;
                            // Groups of two or three points make one curve each; a partial group
                            // at the end throws ArgumentOutOfRangeException.
                            for (int k = 0; k < tP.Count; k += length)
                            {
                                // The last point so far is the curve's start, and that index is
                                // what GetGeometry looks up.
                                infos.BezierInfos.BezierIndexList.Add(points.Count - 1);
                                infos.BezierInfos.BezierTypes.Add(bezierType);

                                for (int index = k; index < k + length; index++)
                                {
                                    points.Add(tP[index]);
                                }
                            }
                        }
                        // 处理圆弧曲线
                        else if (curveTypes[i - 1] == CurveType.Arc && !TryAnalyzeArcInfo(curveTypeChars[i], infos, points))
                        {
                            // 解析失败
                            throw new ArgumentException("解析到的Arc参数不正确!");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tries the space-separated form first and the all-comma form only when the token count
        /// does not fit; if neither fits, the caller throws ArgumentException. A parse error inside
        /// a form whose count fits throws instead of falling back.
        /// </summary>
        private static bool TryAnalyzeArcInfo(string data, PathResolveInfos infos, List<Point> points)
        {
            return TryAnalyzeArcInfoByWhiteSpace(data, infos, points) || TryAnalyzeArcInfoByComma(data, infos, points);
        }

        private static bool TryAnalyzeArcInfoByWhiteSpace(string data, PathResolveInfos infos, List<Point> points)
        {
            // Space form: each arc is five tokens, the size "rx,ry", the rotation, the large-arc
            // flag, the sweep flag and the end "x,y", as in "10,10 0 1 1 50,50". Several arcs may
            // follow in multiples of five. An empty piece gives zero tokens, which passes and adds
            // nothing.
            var arcInfos = data.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // 这里去除了后面的空格，所以应该基于被除数为 5 获取余数
            arcInfos = arcInfos.Where(d => !string.IsNullOrWhiteSpace(d)).ToArray();
            if (arcInfos.Length % 5 != 0)
            {
                return false;
            }
            for (var j = 0; j < arcInfos.Length; j += 5)
            {
                // The start is the last point so far, so an arc needs a preceding point or Last
                // throws InvalidOperationException. A flag of 1 sets large-arc or clockwise sweep;
                // any other integer gives the opposite.
                ArcInfo info = new ArcInfo()
                {
                    StartPoint = points.Last(),
                    RadiusSize = Size.Parse(arcInfos[j]),
                    Rotation = System.Convert.ToDouble(arcInfos[j + 1], CultureInfo.InvariantCulture),
                    IsLargeArc = System.Convert.ToInt16(arcInfos[j + 2]) == 1,
                    SweepDirection = System.Convert.ToInt16(arcInfos[j + 3]) == 1 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise,
                    EndPoint = Point.Parse(arcInfos[j + 4])
                };
                // 添加起点索引
                infos.ArcInfos.StartIndexes.Add(points.Count - 1);
                // The end point is appended after its start index is recorded, so GetGeometry
                // finds the arc at i and its end at i + 1.
                points.Add(info.EndPoint);
                infos.ArcInfos.Infos.Add(info);
            }

            return true;
        }

        private static bool TryAnalyzeArcInfoByComma(string data, PathResolveInfos infos, List<Point> points)
        {
            // Comma form: seven numbers per arc, rx, ry, rotation, large-arc, sweep, x and y, as
            // in "10,10,0,1,1,50,50".
            var arcInfos = data.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            // 这里去除了后面的空格，所以应该基于被除数为 7 获取余数
            arcInfos = arcInfos.Where(d => !string.IsNullOrWhiteSpace(d)).ToArray();
            if (arcInfos.Length % 7 != 0)
            {
                return false;
            }
            for (var j = 0; j < arcInfos.Length; j += 7)
            {
                ArcInfo info = new ArcInfo()
                {
                    StartPoint = points.Last(),
                    RadiusSize = new Size(Convert.ToDouble(arcInfos[j], CultureInfo.InvariantCulture), Convert.ToDouble(arcInfos[j + 1], CultureInfo.InvariantCulture)),
                    Rotation = System.Convert.ToDouble(arcInfos[j + 2], CultureInfo.InvariantCulture),
                    IsLargeArc = System.Convert.ToInt16(arcInfos[j + 3]) == 1,
                    SweepDirection = System.Convert.ToInt16(arcInfos[j + 4]) == 1 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise,
                    EndPoint = new Point(Convert.ToDouble(arcInfos[j + 5], CultureInfo.InvariantCulture), Convert.ToDouble(arcInfos[j + 6], CultureInfo.InvariantCulture))
                };
                // 添加起点索引
                infos.ArcInfos.StartIndexes.Add(points.Count - 1);
                // Same order as the space form: start index first, then end point, then the
                // record.
                points.Add(info.EndPoint);
                infos.ArcInfos.Infos.Add(info);
            }

            return true;
        }

        /// <summary>
        /// 获取二次贝塞尔曲线的中点
        /// </summary>
        /// <param name="p0"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        public static Point GetQuarticPoint(Point p0, Point p1, Point p2)
        {
            // Evaluates the quadratic Bezier at t = 0.5, giving 0.25·p0 + 0.5·p1 + 0.25·p2. This
            // undoes GetBezierP1: p0 (0,0), p1 (2,4), p2 (4,0) give (2,2).
            var t = 0.5;

            var x = p0.X * Math.Pow(1 - t, 2) + 2 * t * (1 - t) * p1.X + Math.Pow(t, 2) * p2.X;
            var y = p0.Y * Math.Pow(1 - t, 2) + 2 * t * (1 - t) * p1.Y + Math.Pow(t, 2) * p2.Y;

            return new Point(x, y);
        }

        /// <summary>
        /// 二次贝塞尔曲线计算点坐标
        /// </summary>
        /// <param name="p0"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        public static Point GetQuadraticBezierPoint(Point p0, Point p1, Point p2, double t)
        {
            // Degree-two Bernstein weights sum to 1, so t = 0 returns p0 and t = 1 returns p2. t =
            // 0.5 gives the weights 0.25, 0.5 and 0.25.
            double t1 = Math.Pow(1 - t, 2);
            double t2 = 2 * t * (1 - t);
            double t3 = t * t;

            var x = t1 * p0.X + t2 * p1.X + t3 * p2.X;
            var y = t1 * p0.Y + t2 * p1.Y + t3 * p2.Y;

            return new Point(x, y);
        }

        /// <summary>
        /// 三次贝塞尔曲线计算点坐标
        /// </summary>
        /// <param name="p0"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        public static Point GetCubicBezierPoint(Point p0, Point p1, Point p2, Point p3, double t)
        {
            // Degree-three weights sum to 1, so t = 0 returns p0 and t = 1 returns p3; t = 0.5
            // weights the points 0.125, 0.375, 0.375 and 0.125. t is not clamped, so values
            // outside 0 to 1 extrapolate past the curve.
            double t1 = Math.Pow(1 - t, 3);
            double t2 = 3 * Math.Pow(1 - t, 2) * t;
            double t3 = 3 * (1 - t) * t * t;
            double t4 = t * t * t;

            var x = t1 * p0.X + t2 * p1.X + t3 * p2.X + t4 * p3.X;
            var y = t1 * p0.Y + t2 * p1.Y + t3 * p2.Y + t4 * p3.Y;

            return new Point(x, y);
        }

        /// <summary>
        /// 根据贝塞尔曲线的中点坐标获取控制点
        /// </summary>
        /// <param name="p02"></param>
        /// <param name="p0"></param>
        /// <param name="p2"></param>
        /// <param name="p01"></param>
        /// <param name="p11"></param>
        public static Point GetBezierP1(Point p02, Point p0, Point p2, ref Point p01, ref Point p11)
        {
            // Finds p1 the same way as the other overload, then splits the control polygon at t =
            // 0.5. p01 and p11 are the midpoints of p0–p1 and p1–p2, and p02 lies midway between
            // them. Example: p0 (0,0), p2 (4,0), p02 (2,2) give p1 (2,4), p01 (1,2), p11 (3,2).
            double t = 0.5;
            Point t1 = new Point((1 - t) * (1 - t) * p0.X, (1 - t) * (1 - t) * p0.Y);
            Point t2 = new Point(t * t * p2.X, t * t * p2.Y);

            var x = (p02.X - t1.X - t2.X) / (2 * t * (1 - t));
            var y = (p02.Y - t1.Y - t2.Y) / (2 * t * 1 - t);

            Point p1 = new Point(x, y);

            p01 = new Point((1 - t) * p0.X + t * p1.X, (1 - t) * p0.Y + t * p1.Y);
            p11 = new Point((1 - t) * p1.X + t * p2.X, (1 - t) * p1.Y + t * p2.Y);

            return p1;
        }

        /// <summary>
        /// 从几何对象中获取所有点
        /// </summary>
        /// <param name="geometry"></param>
        /// <returns></returns>
        public static IEnumerable<Point> GetPoints(Geometry geometry)
        {
            // Flattening replaces curves with line approximations. The figures' start points are
            // not collected.
            var seg = geometry.GetFlattenedPathGeometry().Figures
                .SelectMany(x => x.Segments)
                .ToArray();

            var lineSegments = seg.OfType<LineSegment>()
                .Select(x => x.Point);

            var polySegments = seg.OfType<PolyLineSegment>()
                .SelectMany(x => x.Points);

            var beziers = seg.OfType<QuadraticBezierSegment>()
                .SelectMany(x => new[] { x.Point1, x.Point2 });

            // Points are grouped by segment kind, polylines first, then lines, then quadratic
            // Beziers, not in path order.
            var data = polySegments.Concat(lineSegments).Concat(beziers).ToList();

            // When the flattened geometry yields no segment points, the geometry's
            // invariant-culture text is parsed instead, and that parse's Bezier information is
            // discarded.
            if (!data.Any())
            {
                // 解析数据源获取路径
                data = GetKeyPointsFromData(geometry.ToString(CultureInfo.InvariantCulture), out _);
            }

            return data;
        }
    }
}
