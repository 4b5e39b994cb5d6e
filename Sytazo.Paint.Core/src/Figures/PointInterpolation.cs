using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Algorithm;
using Sytazo.Paint.Core_.Extentsions_;

namespace Sytazo.Paint.Figures
{
    /// <summary>
    /// 点插值帮助类。提供了插值算法以方便通过输入的数据点获取满足某些规则的中间插入点。
    /// </summary>
    public static class PointInterpolation
    {
        /// <summary>
        /// 默认插值间隔
        /// </summary>
        private const int DefaultInterpolationInterval = 2;

        /// <summary>
        /// 获取两点（近似）直线上所有插值点。返回的点集合包含输入点。
        /// </summary>
        /// <param name="point1">起点</param>
        /// <param name="point2">终点</param>
        /// <param name="interval">插值间隔</param>
        /// <param name="includesInputPoints">如果为true，则返回的集合包含输入的原来值</param>
        /// <returns>获取两点（近似）直线上满足要求的插值点集合。</returns>
        public static IEnumerable<SlidePoint> GetInterpolatedPoints(SlidePoint point1, SlidePoint point2,
            double interval = DefaultInterpolationInterval, bool includesInputPoints = true)
        {
            // Points are spaced about interval apart along the line from point1 to point2 and
            // returned lazily, so nothing is computed until the caller enumerates.
            var vector = point2 - point1;

            var line = vector.Length;
            var total = (int) (line / interval);
            // Each step is one interval along the vector. For a length of 10 and an interval of 2,
            // total is 5, so each step is a fifth of the vector, 2 units long.
            var delta = vector * (interval / line);

            // When the length is an exact multiple of the interval, the last inner point would land
            // on point2. For a length of 2 and an interval of 2, line % interval is 0, so total drops
            // from 1 to 0.
            if (Math.Abs(line % interval) < 0.01 && total > 0)
                total--;

            if (includesInputPoints)
                yield return point1;

            for (var i = 1; i <= total; i++)
                yield return point1 + delta*i;

            // When point1 equals point2 the end point is not yielded, so a zero-length segment
            // gives one point, not two copies.
            if (includesInputPoints && !point1.Equals(point2))
                yield return point2;
        }

        /// <summary>
        /// 获取两点（近似）直线上所有插值点。返回的点集合包含输入点。
        /// </summary>
        /// <param name="inputPoints">输入点。</param>
        /// <param name="interval">插值间隔</param>
        /// <returns>获取两点（近似）直线上满足要求的插值点集合。</returns>
        public static IEnumerable<SlidePoint> GetInterpolatedPoints(IEnumerable<SlidePoint> inputPoints,
            double interval = DefaultInterpolationInterval)
        {
            // Consecutive input points are joined segment by segment. Each input point is yielded
            // once, and the inner points of each segment are generated without their ends.
            int count = 0;
            var prev = new SlidePoint();
            foreach (var p in inputPoints)
            {
                // The first point only seeds prev, because it has no segment before it.
                if (count++ == 0)
                {
                    prev = p;
                    yield return prev;
                    continue;
                }

                foreach (var m in GetInterpolatedPoints(prev, p, interval, false))
                    yield return m;

                yield return p;
                prev = p;
            }

            // Because this is an iterator, the empty-input exception surfaces only when the caller
            // finishes enumerating, not at the call.
            if (count == 0)
                throw new ArgumentException("inputPoints 不能为空。");
        }

        /// <summary>
        /// 获取矩形（近似）区域内所有插值点
        /// </summary>
        /// <param name="rect">矩形的边界</param>
        /// <param name="interval">插值间隔</param>
        /// <returns>矩形（近似）区域内满足要求的插值点。</returns>
        public static IEnumerable<SlidePoint> GetInterpolatedPoints(SlideRect rect, double interval = DefaultInterpolationInterval)
        {
            // A rectangle is handled as the parallelogram spanned by its top-left, top-right and
            // bottom-left corners.
            return GetInterpolatedPoints(rect.TopLeft, rect.TopRight, rect.BottomLeft, interval);
        }

        /// <summary>
        /// 获取平行四边形（近似）区域内所有插值点
        /// </summary>
        /// <param name="corners">平行四边形的四个角。</param>
        /// <param name="interval">插值间隔</param>
        /// <returns>平行四边形（近似）区域内满足要求的插值点。</returns>
        public static IEnumerable<SlidePoint> GetInterpolatedPoints(ElementCorners corners, double interval = DefaultInterpolationInterval)
        {
            return GetInterpolatedPoints(corners.TopLeft, corners.TopRight, corners.BottomLeft, interval);
        }

        /// <summary>
        /// 获取圆（近似）轮廓上所有插值点
        /// </summary>
        /// <param name="circleCenter">圆心</param>
        /// <param name="circleRaius">圆半径</param>
        /// <param name="interval">插值间隔</param>
        /// <returns>圆（近似）轮廓上满足要求的插值点。</returns>
        public static IEnumerable<SlidePoint> GetInterpolatedPoints(SlidePoint circleCenter, double circleRaius, double interval = DefaultInterpolationInterval)
        {
            // The interval is treated as an arc length, so interval divided by radius gives the
            // step angle in radians. With a radius of 10 and an interval of 2, the step is 0.2
            // rad, about 11.46°, which gives roughly 32 points.
            var degree = interval/circleRaius;

            var delta = Angle.FromRadianToDegree(degree);

            // The walk starts straight above the center, since negative Y is up in WPF
            // coordinates, and each step rotates by delta degrees.
            var dxAndDy = new Vector(0, -circleRaius);
            for (double i = 0; i < 360; i += delta)
            {
                yield return circleCenter + dxAndDy;
                dxAndDy = dxAndDy.Rotate(delta);
            }
        }

        /// <summary>
        /// 获取平行四边形（近似）区域内所有插值点
        /// </summary>
        /// <param name="topLeft">左上角。</param>
        /// <param name="topRight">右上角。</param>
        /// <param name="bottomLeft">左下角。</param>
        /// <param name="interval">插值间隔</param>
        /// <returns>平行四边形（近似）区域内满足要求的插值点。</returns>
        private static IEnumerable<SlidePoint> GetInterpolatedPoints(SlidePoint topLeft, SlidePoint topRight,
            SlidePoint bottomLeft, double interval = DefaultInterpolationInterval)
        {
            // Rows are placed along the left edge from topLeft to bottomLeft. Each row is then
            // filled along the top-edge direction, so the whole area is covered, with both ends of
            // every row included.
            var vertical = GetInterpolatedPoints(topLeft, bottomLeft, interval);
            var horizontalDelta = topRight - topLeft;
            foreach (var pv in vertical)
            {
                var horizontalStart = pv;
                var horizontalEnd = horizontalStart + horizontalDelta;

                var horizontal = GetInterpolatedPoints(horizontalStart, horizontalEnd, interval);
                foreach (var pp in horizontal)
                {
                    yield return pp;
                }
            }
        }

        /// <summary>
        /// 获取图形（近似）轮廓上所有插值点
        /// </summary>
        /// <param name="geometry">图形</param>
        /// <param name="interval">插值间隔</param>
        /// <returns>图形（近似）轮廓上满足要求的插值点。</returns>
        public static IEnumerable<SlidePoint> GetInterpolatedPoints(Geometry geometry, double interval = DefaultInterpolationInterval)
        {
            // Flattening turns curves into polylines, so each figure's start point and PolyLineSegment
            // points are collected and interpolated as one path per figure.
            return geometry.GetFlattenedPathGeometry().Figures.SelectMany(f => GetInterpolatedPoints(
                new[] { f.StartPoint }
                    .Concat(f.Segments.OfType<PolyLineSegment>().SelectMany(s => s.Points))
                    .Concat(f.IsClosed ? new[] { f.StartPoint } : Enumerable.Empty<Point>())
                    .Select(p => (SlidePoint) p), interval));
        }
    }
}
