/*
 * Edits the point list of a shape whose segments can be straight lines or quadratic or cubic
 * Bézier curves. KeyPoints holds the points in order. BezierInfo.BezierIndexList, with matching
 * entries in BezierTypes, lists the indices that start a curve segment: a quadratic at k uses k,
 * k+1 and k+2, and a cubic uses k to k+3. An end index past the last point wraps to 0 for a closed
 * shape. Adding a point snaps it to the nearest sampled spot on the segment, splits that segment
 * there, shifts the stored indices behind the insertion, records any new curve segment and
 * redraws.
 */
using Sytazo.Diagnostics.Annotations;
using Sytazo.Documents;
using Sytazo.Paint.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    /// <summary>
    /// 线条顶点
    /// </summary>
    public static class BezierHelper
    {
        /// <summary>
        /// 当前线条顶点的类型
        /// </summary>
        public static Tuple<BezierType?, BezierType?> GetPreAndEditType(ShapeElement currentElement, int editIndex)
        {
            BezierType? editType = null;
            if (currentElement.BezierInfo.BezierIndexList.Contains(editIndex))
            {
                var index = currentElement.BezierInfo.BezierIndexList.IndexOf(editIndex);
                // BezierTypes runs parallel to BezierIndexList, so the position of editIndex in
                // one gives its type in the other; editType stays null when editIndex starts no
                // curve.
                editType = currentElement.BezierInfo.BezierTypes[index];
            }

            return Tuple.Create(GetPreBezierType(currentElement, editIndex), editType);
        }

        /// <summary>
        /// 获得上一个节点的beziertype
        /// </summary>
        private static BezierType? GetPreBezierType(ShapeElement currentElement, int editIndex)
        {
            // A point ends a quadratic that starts two indices earlier or a cubic that starts
            // three earlier; these are the two candidate starts.
            var preIndex = editIndex - 2;
            var pre2Index = editIndex - 3;
            if (editIndex == 0)
            {
                // On a FreeLine, point 0 has no segment before it.
                if (currentElement.ShapeType == ShapeType.FreeLine)
                {
                    return null;
                }

                // Otherwise point 0 closes the shape, so the last segment wraps onto it. Example:
                // with 7 key points this checks a quadratic at 5 (5, 6, 0) and a cubic at 4 (4, 5,
                // 6, 0).
                preIndex = currentElement.KeyPoints.Count - 2;
                pre2Index = currentElement.KeyPoints.Count - 3;
            }

            if (currentElement.BezierInfo.BezierIndexList.Contains(preIndex))
            {
                var type = currentElement.BezierInfo.BezierIndexList.IndexOf(preIndex);
                // The quadratic check runs first, so it wins when both would match.
                if (currentElement.BezierInfo.BezierTypes[type] == BezierType.Quadratic)
                {
                    return BezierType.Quadratic;
                }
            }

            if (currentElement.BezierInfo.BezierIndexList.Contains(pre2Index))
            {
                var type = currentElement.BezierInfo.BezierIndexList.IndexOf(pre2Index);
                if (currentElement.BezierInfo.BezierTypes[type] == BezierType.Cubic)
                {
                    return BezierType.Cubic;
                }
            }

            return null;
        }

        /// <summary>
        /// 根据 加点模式 计算添加点的正确位置
        /// </summary>
        /// <param name="index">添加点的位置index （为了插入之后 画出的效果更好 改坐标为离插入点最近的贝塞尔曲线上的点）</param>
        public static void AddPointToGeometry(ShapeElement e, int index, Point p)
        {
            // index is the start of the segment being split; an index missing from BezierIndexList
            // means a straight segment.
            var type = BezierType.None;
            var i = e.BezierInfo.BezierIndexList.IndexOf(index);
            if (i != -1)
            {
                type = e.BezierInfo.BezierTypes[i];
            }

            if (type == BezierType.None)
            {
                InsertPointToLine(e, index, p);
            }
            else if (type == BezierType.Quadratic)
            {
                InsertPointToQuadratic(e, index, p);
            }
            else
            {
                InsertPointToCubic(e, index, p);
            }

            // Geometry and selection box are redrawn only after KeyPoints and BezierInfo are both
            // updated.
            e.Shape.RedrawGeometry();
            e.RefreshSelectionBox();
        }

        /// <summary>
        /// 插入点到 直线 线条
        /// </summary>
        private static void InsertPointToLine(ShapeElement e, int index, Point p)
        {
            // Curve indices from index + 1 on move up by one, because the new point goes in at
            // index + 1 and every later point shifts.
            RefreshBezierIndexInfo(e.BezierInfo, index + 1, 1);
            // The last point's segment leads back to point 0.
            var nextIndex = index + 1 > e.KeyPoints.Count - 1 ? 0 : index + 1;
            var vector = e.KeyPoints[nextIndex] - e.KeyPoints[index];
            // The segment is sampled at 121 evenly spaced points (i from 0 to 120) and the new
            // point snaps to the one nearest p. Example: segment (0,0) to (120,0) with p = (30.4,
            // 10) snaps to (30, 0).
            double n = 120;
            double step = vector.Length / n;
            vector.Normalize();
            Point? correctPoint = null;
            double distance = 0;
            for (int i = 0; i <= n; i++)
            {
                var v = vector * step * i;
                var pn = e.KeyPoints[index] + v;
                var temp = pn - p;
                // The strict comparison keeps the earlier sample when two are equally near.
                if (!correctPoint.HasValue || distance > temp.Length)
                {
                    correctPoint = pn;
                    distance = temp.Length;
                }
            }

            e.KeyPoints.Insert(index + 1, correctPoint.Value);
        }

        /// <summary>
        /// 插入点到 二阶曲线 线条
        /// </summary>
        private static void InsertPointToQuadratic(ShapeElement e, int index, Point p)
        {
            // 线条上点的位置
            var i = index + 2 > e.KeyPoints.Count - 1 ? 0 : index + 2;
            // The local i is the quadratic's end point, which wraps to 0 when this segment closes
            // the shape.
            var result = GetCorrectQuadraticInfo(
                p,
                e.KeyPoints[index],
                e.KeyPoints[index + 1],
                e.KeyPoints[i]);
            var n = result.Item2;
            var pt = result.Item1;

            // One de Casteljau split at t = n: p1 lies between start and control, p2 between
            // control and end, and pt on the curve, giving quadratics (start, p1, pt) and (pt, p2,
            // end) that trace the original curve.
            var p1 = new Point(
                        (1 - n) * e.KeyPoints[index].X + n * e.KeyPoints[index + 1].X,
                        (1 - n) * e.KeyPoints[index].Y + n * e.KeyPoints[index + 1].Y);

            var p2 = new Point(
                        (1 - n) * e.KeyPoints[index + 1].X + n * e.KeyPoints[i].X,
                        (1 - n) * e.KeyPoints[index + 1].Y + n * e.KeyPoints[i].Y);

            // The old control point is replaced by p1 and two points are inserted, so the list
            // grows by 2.
            e.KeyPoints[index + 1] = p1;
            e.KeyPoints.Insert(index + 2, pt);
            e.KeyPoints.Insert(index + 3, p2);

            // The segment at index keeps its entry; only entries from index + 2 on shift by 2,
            // then a quadratic starting at pt (index + 2) is added in sorted position.
            RefreshBezierIndexInfo(e.BezierInfo, index + 2, 2);
            InsertBezierInfo(e.BezierInfo, new Dictionary<int, BezierType>() { { index + 2, BezierType.Quadratic } });
            InsertBezierControlIndex(e.BezierInfo, index + 2);
        }

        /// <summary>
        /// compute real input point
        /// </summary>
        private static Tuple<Point, double> GetCorrectQuadraticInfo(Point value, Point p0, Point p1, Point p2)
        {
            // Samples t = i / 120 for i from 0 to 120 and returns the sampled curve point nearest
            // value together with its t, so t is found only to that grid.
            double n = 120;
            Point? correctPoint = null;
            double distance = 0;
            double correctT = 0;
            for (int i = 0; i <= n; i++)
            {
                double t = i / n;
                double x = p0.X * Math.Pow(1 - t, 2) + p1.X * 2 * t * (1 - t) + t * t * p2.X;
                double y = p0.Y * Math.Pow(1 - t, 2) + p1.Y * 2 * t * (1 - t) + t * t * p2.Y;
                var pt = new Point(x, y);
                var pTemp = pt - value;
                if (!correctPoint.HasValue || distance > pTemp.Length)
                {
                    correctPoint = pt;
                    correctT = t;
                    distance = pTemp.Length;
                }
            }

            return new Tuple<Point, double>(correctPoint.Value, correctT);
        }

        /// <summary>
        /// 插入点到 三阶曲线 线条
        /// </summary>
        private static void InsertPointToCubic(ShapeElement e, int index, Point p)
        {
            // 线条上点的位置
            var i = index + 3 > e.KeyPoints.Count - 1 ? 0 : index + 3;
            var result = GetCorrectCubicInfo(
                p,
                e.KeyPoints[index],
                e.KeyPoints[index + 1],
                e.KeyPoints[index + 2],
                e.KeyPoints[i]);
            // The local i is the cubic's end point, which wraps to 0 when this segment closes the
            // shape.
            var n = result.Item2;
            var pt = result.Item1;

            var p1 = new Point(
                        e.KeyPoints[index].X * (1 - n) + e.KeyPoints[index + 1].X * n,
                        e.KeyPoints[index].Y * (1 - n) + e.KeyPoints[index + 1].Y * n);

            var p2 = new Point(
                        e.KeyPoints[index + 2].X * (1 - n) + e.KeyPoints[i].X * n,
                        e.KeyPoints[index + 2].Y * (1 - n) + e.KeyPoints[i].Y * n);

            // p1 and p2 are first-level interpolations on the outer legs and p3 and p4
            // second-level ones, so the cubic splits into (start, p1, p3, pt) and (pt, p4, p2,
            // end).
            var p3 = new Point(
                        e.KeyPoints[index].X * Math.Pow(1 - n, 2) + e.KeyPoints[index + 1].X * 2 * (1 - n) * n
                        + e.KeyPoints[index + 2].X * n * n,
                        e.KeyPoints[index].Y * Math.Pow(1 - n, 2) + e.KeyPoints[index + 1].Y * 2 * (1 - n) * n
                        + e.KeyPoints[index + 2].Y * n * n);

            var p4 = new Point(
                        e.KeyPoints[index + 1].X * Math.Pow(1 - n, 2) + e.KeyPoints[index + 2].X * 2 * (1 - n) * n
                        + e.KeyPoints[i].X * n * n,
                        e.KeyPoints[index + 1].Y * Math.Pow(1 - n, 2) + e.KeyPoints[index + 2].Y * 2 * (1 - n) * n
                        + e.KeyPoints[i].Y * n * n);

            // Both old control points are replaced and three points are inserted, so the list
            // grows by 3.
            e.KeyPoints[index + 1] = p1;
            e.KeyPoints[index + 2] = p3;
            e.KeyPoints.Insert(index + 3, pt);
            e.KeyPoints.Insert(index + 4, p4);
            e.KeyPoints.Insert(index + 5, p2);

            // Entries from index + 3 on shift by 3, then the new cubic starting at pt is recorded.
            RefreshBezierIndexInfo(e.BezierInfo, index + 3, 3);
            InsertBezierInfo(e.BezierInfo, new Dictionary<int, BezierType>() { { index + 3, BezierType.Cubic } });
            InsertBezierControlIndex(e.BezierInfo, index + 3);
        }

        /// <summary>
        /// 轮询获得 （曲线上比较点击点） 正确的点
        /// </summary>
        private static Tuple<Point, double> GetCorrectCubicInfo(Point value, Point p0, Point p1, Point p2, Point p3)
        {
            double n = 120;
            Point? correctPoint = null;
            double correctT = 0;
            double distance = 0;
            for (int i = 0; i <= n; i++)
            {
                double t = i / n;
                // Same 121-sample nearest-point search as the quadratic case, using the cubic
                // Bézier polynomial.
                double x = p0.X * Math.Pow(1 - t, 3) + p1.X * 3 * Math.Pow(1 - t, 2) * t + p2.X * 3 * (1 - t) * Math.Pow(t, 2) + p3.X * Math.Pow(t, 3);
                double y = p0.Y * Math.Pow(1 - t, 3) + p1.Y * 3 * Math.Pow(1 - t, 2) * t + p2.Y * 3 * (1 - t) * Math.Pow(t, 2) + p3.Y * Math.Pow(t, 3);
                var pt = new Point(x, y);
                var pTemp = pt - value;
                if (!correctPoint.HasValue || distance > pTemp.Length)
                {
                    correctPoint = pt;
                    correctT = t;
                    distance = pTemp.Length;
                }
            }

            return new Tuple<Point, double>(correctPoint.Value, correctT);
        }

        /// <summary>
        /// 添加新的BezierInfo
        /// </summary>
        public static void InsertBezierInfo(BezierInfos bezierInfo, Dictionary<int, BezierType> indexs)
        {
            // Merges the new entries in key order into BezierIndexList, expected ascending,
            // keeping BezierTypes aligned position by position. Example: indices [0, 5] with new
            // key 3 become [0, 3, 5].
            var intList = indexs.Keys.ToList();
            var bezierList = indexs.Values.ToList();
            for (int i = 0; i < bezierInfo.BezierIndexList.Count; i++)
            {
                if (intList.Count < 1)
                {
                    return;
                }

                if (bezierInfo.BezierIndexList[i] > intList[0])
                {
                    bezierInfo.BezierIndexList.Insert(i, intList[0]);
                    bezierInfo.BezierTypes.Insert(i, bezierList[0]);
                    // Steps past the entry that moved up one place so it is not compared again.
                    i++;
                    intList.RemoveAt(0);
                    bezierList.RemoveAt(0);
                }
            }

            // Keys larger than every existing index, or all keys when BezierIndexList was empty,
            // are appended at the end.
            bezierInfo.BezierIndexList.AddRange(intList);
            bezierInfo.BezierTypes.AddRange(bezierList);
        }

        /// <summary>
        /// 添加ControlIndex
        /// </summary>
        public static void InsertBezierControlIndex(BezierInfos bezierInfo, int i)
        {
            // Inserts i before the first larger entry, so an ascending ControlIndex stays
            // ascending; an equal entry stays in front of i.
            for (int index = 0; index < bezierInfo.ControlIndex.Count; index++)
            {
                if (bezierInfo.ControlIndex[index] > i)
                {
                    bezierInfo.ControlIndex.Insert(index, i);
                    return;
                }
            }

            bezierInfo.ControlIndex.Add(i);
        }

        /// <summary>
        /// 拖动插入后 将后面的节点都修改
        /// </summary>
        public static void RefreshBezierIndexInfo(BezierInfos bezierInfo, int editIndex, int insertedCount)
        {
            // Example: BezierIndexList [2, 7], editIndex 4, insertedCount 2 gives [2, 9]; entries
            // below editIndex keep their value.
            for (int index = 0; index < bezierInfo.BezierIndexList.Count; index++)
            {
                if (bezierInfo.BezierIndexList[index] >= editIndex)
                {
                    bezierInfo.BezierIndexList[index] += insertedCount;
                }
            }

            for (int index = 0; index < bezierInfo.ControlIndex.Count; index++)
            {
                // A control index of 0 is never shifted, even when editIndex is 0.
                if (bezierInfo.ControlIndex[index] >= editIndex && bezierInfo.ControlIndex[index] > 0)
                {
                    bezierInfo.ControlIndex[index] += insertedCount;
                }
            }
        }
    }
}
