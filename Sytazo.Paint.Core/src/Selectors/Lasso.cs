using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Algorithm;
using Sytazo.Algorithm.MathLibrary;
using Point = System.Windows.Point;

namespace Sytazo.Paint.Selectors
{
    /// <summary>
    /// 套索
    /// </summary>
    internal class Lasso
    {
        /// <summary>
        /// Half-width of the band built around a linear lasso, which gives a band 20 units wide.
        /// </summary>
        private const double LinearRectSemiSize = 10;
        /// <summary>
        /// A lasso counts as linear when no point lies further from the first-to-last line than 13%
        /// of that line's length.
        /// </summary>
        private const double LinearThreshold = 0.13;
        /// <summary>
        /// Points are kept about 7 units apart (7 squared is 49).
        /// </summary>
        public const double MinDistanceSquared = 49;
        private Rect _boundingBox = Rect.Empty;
        private int _count = 0;
        private readonly List<Point> _lassoPoints = new List<Point>();
        private Point _lastLassoPoint;

        /// <summary>
        /// 套索包围矩阵
        /// </summary>
        public Rect Bounds
        {
            get
            {
                return _boundingBox;
            }
        }

        /// <summary>
        /// 添加点到套索
        /// </summary>
        /// <param name="item"></param>
        public void AddPoint(Point item)
        {
            // The first point is always kept and seeds the bounding box.
            if (this._count == 0)
            {
                this._lassoPoints.Add(item);
                this._boundingBox.Union(item);
                this._lastLassoPoint = item;
                this._count++;
            }
            else
            {
                Vector distance = item - this._lastLassoPoint;
                double distanceSquared = distance.LengthSquared;
                // A point at exactly the minimum distance is kept as is, and points closer than
                // that are dropped.
                if (DoubleUtil.AreClose(MinDistanceSquared, distanceSquared))
                {
                    this._lassoPoints.Add(item);
                    this._boundingBox.Union(item);
                    this._lastLassoPoint = item;
                    this._count++;
                }
                else if (MinDistanceSquared < distanceSquared)
                {
                    // interpolate to ensure a consistent distance between points.
                    double step = Math.Sqrt(MinDistanceSquared / distanceSquared);
                    Point origin = this._lastLassoPoint;

                    for (double next = step; next < 1.0; next += step)
                    {
                        Point interpolatedPoint = origin + (distance * next);
                        this._lassoPoints.Add(interpolatedPoint);
                        this._boundingBox.Union(interpolatedPoint);
                        this._lastLassoPoint = interpolatedPoint;
                        this._count++;
                    }
                }
            }
        }

        /// <summary>
        /// 是否存在点在套索内
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        public bool AnyPointsInLasso(IEnumerable<Point> points)
        {
            return points.Any(Contains);
        }

        /// <summary>
        /// 重置
        /// </summary>
        public void Reset()
        {
            // _lastLassoPoint is not cleared; with _count at 0 it is overwritten by the next first
            // point.
            this._boundingBox = Rect.Empty;
            this._count = 0;
            this._lassoPoints.Clear();
        }

        /// <summary>
        /// 转为矩形套索
        /// </summary>
        /// <returns></returns>
        public Lasso ConvertToRectanglesLasso()
        {
            // If the first and last points coincide, diff.Length is 0 and the division gives NaN
            // corners.
            Vector diff = _lassoPoints.First() - _lassoPoints.Last();
            // The perpendicular offset of length 10 puts the band's corners at ±10 units on each
            // side of the first-to-last line.
            Vector diffToWidth = diff.Rotate(90) / diff.Length * LinearRectSemiSize;
            Point leftTop = _lassoPoints.First() + diffToWidth;
            Point rightBottom = _lassoPoints.First() - diffToWidth;
            Point rightTop = _lassoPoints.Last() - diffToWidth;
            Point leftBottom = _lassoPoints.Last() + diffToWidth;
            Lasso r = new Lasso();
            // The corners are added in order around the rectangle. AddPoint interpolates between
            // them, so the band is a polygon with points about 7 units apart.
            r.AddPoint(leftTop);
            r.AddPoint(rightBottom);
            r.AddPoint(rightTop);
            r.AddPoint(leftBottom);
            return r;
        }

        /// <summary>
        /// 是否线性选择
        /// </summary>
        /// <returns></returns>
        public bool IsLinearLasso()
        {
            // A closed loop whose ends coincide gives length 0; the ratio then becomes NaN or
            // infinity, and such a loop does not count as linear.
            double length = (_lassoPoints.First() - _lassoPoints.Last()).Length;
            Line line = new Line(_lassoPoints.First(), _lassoPoints.Last());
            return _lassoPoints.All(point => !(DistanceCompute.PointToLine(line, point)/length > LinearThreshold));
        }

        public bool Contains(Point point)
        {
            // First, determine whether the point is within the bounding rect of lasso.
            if (!_boundingBox.Contains(point))
            {
                // If the point is not in this bounding box.
                // Then this method is not likely to find any hit.
                return false;
            }

            // Jordan Formula is invalid when there is only one point in the lasso.
            if (_lassoPoints.Count <= 1)
            {
                return false;
            }

            bool rslt = false;
            int count = this._lassoPoints.Count;
            // Starts from the Y side of the last vertex that is not level with the point, so that
            // crossings are counted from a known side.
            while (--count >= 0)
            {
                Point vtx1 = this._lassoPoints[count];
                if (!DoubleUtil.AreClose(vtx1.Y, point.Y))
                {
                    if (point.Y < vtx1.Y)
                    {
                        rslt = true;
                    }
                    break;
                }
            }

            bool inside = false;
            bool pointOnVertex = false;

            Point vtx0 = this._lassoPoints[this._lassoPoints.Count - 1];

            for (int index = 0; index < _lassoPoints.Count; ++index)
            {
                Point vtx1 = this._lassoPoints[index];

                if (!DoubleUtil.AreClose(vtx1.Y, point.Y))
                {
                    if (rslt != (point.Y < vtx1.Y))
                    {
                        rslt = !rslt;

                        // These are the necessary tests:
                        // 1. Check for points to the right of the edge.
                        // 2. Check for points at the same X coordinate as a horizontal edge--
                        //    in that case, the insideness doesn't have to change.
                        if (DoubleUtil.GreaterThanOrClose(point.X, Math.Max(vtx0.X, vtx1.X)))
                        {
                            inside = !inside;
                            // A crossing found on the closing edge from the last vertex to the
                            // first, exactly at the point's X, is marked so the point is not
                            // reported inside.
                            if (index == 0 && DoubleUtil.AreClose(point.X, Math.Max(vtx0.X, vtx1.X)))
                            {
                                pointOnVertex = true;
                            }
                        }
                        else if (DoubleUtil.GreaterThanOrClose(point.X, Math.Min(vtx0.X, vtx1.X)))
                        {
                            Vector diffVtx = vtx1 - vtx0;
                            // if we get here, the points is to the left of the current edge --
                            // not obviously inside or outside.  We have to compute the X intercept
                            // to see whether the point is really inside.
                            double xIntercept = vtx0.X + (diffVtx.X / diffVtx.Y) * (point.Y - vtx0.Y);
                            if (DoubleUtil.GreaterThanOrClose(point.X, xIntercept))
                            {
                                inside = !inside;
                                if (index == 0 && DoubleUtil.AreClose(point.X, xIntercept))
                                {
                                    pointOnVertex = true;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The point is at the height of a vertex.
                    if (DoubleUtil.AreClose(vtx1.X, point.X))
                    {
                        inside = true;
                        break;
                    }
                    else
                    {
                        // if the X coordinate matches, the point is on the boundry,
                        // and we should call it inside.  If not, check for the point
                        // is to the left of one vertex but not on a horizontal edge
                        // to determine insideness.
                        if (index != 0 && DoubleUtil.AreClose(vtx0.Y, point.Y)
                            && DoubleUtil.GreaterThanOrClose(point.X, Math.Min(vtx0.X, vtx1.X))
                            && DoubleUtil.LessThanOrClose(point.X, Math.Max(vtx0.X, vtx1.X)))
                        {
                            inside = true;
                            break;
                        }
                    }
                }
                vtx0 = vtx1;
            }

            // Return points excluded in Jordan Formula.
            if (!inside)
            {
                return false;
            }

            // A point flagged on the closing vertex is reported outside even when the crossing
            // count says inside.
            if (pointOnVertex)
            {
                return false;
            }
            return true;
        }
    }
}
