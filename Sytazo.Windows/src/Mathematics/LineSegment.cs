/*
 * Immutable 2D line segment between two WPF points, tied to the Line type from Sytazo.Mathematics
 * for its geometry. Endpoints within a 1E-5 tolerance make the segment invalid; the Line property
 * and the static AngleBetween, Intersect and AreParrallel methods throw for invalid segments.
 * Intersect first meets the two infinite lines and then keeps the point only if both segments
 * contain it. Equality ignores endpoint order and compares exactly, and the hash is built to
 * match.
 */
using System;
using System.Windows;

using Sytazo.Mathematics;

namespace Sytazo.Windows.Mathematics.Geometries
{
    /// <summary>
    /// 线段。
    /// </summary>
    public struct LineSegment
    {
        /// <summary>
        /// 初始化 <see cref="LineSegment"/> 结构的新实例。
        /// </summary>
        public LineSegment(Point point1, Point point2)
            : this()
        {
            Point1 = point1;
            Point2 = point2;
        }

        /// <summary>
        /// 此与线段对应的线性方程。
        /// </summary>
        public Line Line
        {
            get
            {
                // A near-zero-length segment has no direction, so Line refuses to build one.
                if ( !IsValid )
                {
                    throw new InvalidOperationException("此线段不是有意义的线段。");
                }

                return new Line(Point1, Point2);
            }
        }

        /// <summary>
        /// 获取线段是否有效。
        /// </summary>
        public bool IsValid
        {
            // The 1E-5 tolerance is the same one LineExpression uses for its degenerate case.
            get { return !Nearly.Equals(Point1, Point2, 1E-5); }
        }

        /// <summary>
        /// 获取线段的首个端点。
        /// </summary>
        public Point Point1
        {
            get;
        }

        /// <summary>
        /// 获取线段的第二个端点。
        /// </summary>
        public Point Point2
        {
            get;
        }

        public Rect Bounds
        {
            // Rect built from two points spans them in any order, so (5,1) and (2,4) give X 2, Y
            // 1, Width 3, Height 3.
            get { return new Rect(Point1, Point2); }
        }

        /// <summary>
        /// 获取是否点到线段的距离小于等于误差值。
        /// </summary>
        /// <param name="point"> 指定点。 </param>
        public bool Contains(Point point)
        {
            // The padded box check limits the on-line test to the stretch between the endpoints:
            // for (0,0)-(10,0), the point (11,0) is on the line but X 11 exceeds 10 + 1E-5, so it
            // is rejected.
            double error = 1E-5;
            return this.Line.Contains(point) && (point.X <= Math.Max(this.Point1.X, this.Point2.X) + error) && (point.X >= Math.Min(this.Point1.X, this.Point2.X) - error) && (point.Y <= Math.Max(this.Point1.Y, this.Point2.Y) + error) && (point.Y >= Math.Min(this.Point1.Y, this.Point2.Y) - error);
        }

        #region public static double AngleBetween(LineSegment lineSegment1, LineSegment lineSegment2)

        /// <summary>
        /// 获取两条线段在二位空间线性组合中的夹角。
        /// </summary>
        public static double AngleBetween(LineSegment lineSegment1, LineSegment lineSegment2)
        {
            // Validating here yields ArgumentException with the parameter name, rather than the
            // InvalidOperationException that reading Line would raise.
            if ( !lineSegment1.IsValid )
                throw new ArgumentException("lineSegment1不是有意义的线段。", "lineSegment1");
            if ( !lineSegment2.IsValid )
                throw new ArgumentException("lineSegment2不是有意义的线段。", "lineSegment2");

            return Sytazo.Mathematics.Line.AngleBetween(lineSegment1.Line, lineSegment2.Line);
        }

        #endregion public static double AngleBetween(LineSegment lineSegment1, LineSegment lineSegment2)

        /// <summary>
        /// 获取两线段的交点。如果不存在交点则为null
        /// </summary>
        /// <exception cref="ArgumentException"> <paramref name="lineSegment1" /> 或 <paramref name="lineSegment2" /> 不是有意义的 <see cref="LineSegment" />相关对象。</exception>
        public static Point? Intersect(LineSegment lineSegment1, LineSegment lineSegment2)
        {
            if ( !lineSegment1.IsValid )
                throw new ArgumentException("lineSegment1不是有意义的线段。", "lineSegment1");
            if ( !lineSegment2.IsValid )
                throw new ArgumentException("lineSegment2不是有意义的线段。", "lineSegment2");

            // A null line intersection returns null; for (0,0)-(2,2) and (0,2)-(2,0) the lines
            // meet at (1,1), which lies on both segments and is returned.
            var intersection = Sytazo.Mathematics.Line.Intersect(lineSegment1.Line, lineSegment2.Line);
            if ( intersection.HasValue && lineSegment1.Contains(intersection.Value) && lineSegment2.Contains(intersection.Value) )
            {
                return intersection;
            }
            else
            {
                return null;
            }
        }

        public static bool AreParrallel(LineSegment lineSegment1, LineSegment lineSegment2)
        {
            if ( !lineSegment1.IsValid )
                throw new ArgumentException("lineSegment1不是有意义的线段。", "lineSegment1");
            if ( !lineSegment2.IsValid )
                throw new ArgumentException("lineSegment2不是有意义的线段。", "lineSegment2");
            // Uses the same validation as AngleBetween before reading Line.
            return Sytazo.Mathematics.Line.AreParallel(lineSegment1.Line, lineSegment2.Line);
        }

        /// <summary>
        /// 当前线段所在直线的线性表达式。
        /// </summary>
        /// <remarks>如果当前线段无效，则返回全0元素的数组。</remarks>
        /// <seealso cref="LineSegment.IsValid"/>
        public double[] LineExpression()
        {
            #region 处理特殊情况

            // Coefficients a, b, c describe a*x + b*y + c = 0; coinciding endpoints return three
            // zeros.
            if ( Nearly.Equals(Point1.X, Point2.X, 1E-5) && Nearly.Equals(Point1.Y, Point2.Y, 1E-5) )
            {
                return new double[3];
            }
            else if ( Nearly.Equals(Point1.X, Point2.X, 1E-5) && !Nearly.Equals(Point1.Y, Point2.Y, 1E-5) )
            {
                // Vertical segment: x - Point1.X = 0.
                return new double[] { 1, 0, -Point1.X };
            }
            else if ( !Nearly.Equals(Point1.X, Point2.X, 1E-5) && Nearly.Equals(Point1.Y, Point2.Y, 1E-5) )
            {
                return new double[] { 0, 1, -Point1.Y };
            }

            #endregion 处理特殊情况

            // General case from the two-point form: (0,0)-(2,2) gives a 2, b -2, c 0, that is 2x -
            // 2y = 0, left unnormalized.
            double a = Point2.Y - Point1.Y;
            double b = Point1.X - Point2.X;
            double c = (Point1.X * (Point1.Y - Point2.Y) + Point1.Y * (Point2.X - Point1.X));
            return new[] 
            {
                a, 
                b, 
                c
            };
        }

        #region public bool Equals(LineSegment segment)

        public bool Equals(LineSegment segment)
        {
            // Exact point comparison, not the 1E-5 tolerance, and reversed endpoints count as
            // equal.
            return segment.Point1 == Point1 && segment.Point2 == Point2 ||
                    segment.Point1 == Point2 && segment.Point2 == Point1;
        }

        #endregion public bool Equals(LineSegment segment)

        #region public override bool Equals(object obj)

        public override bool Equals(object obj)
        {
            return obj is LineSegment && Equals((LineSegment)obj);
        }

        #endregion public override bool Equals(object obj)

        #region public override int GetHashCode()

        public override int GetHashCode()
        {
            // XOR is order-independent, so swapped endpoints hash the same, as Equals requires.
            return Point1.GetHashCode() ^ Point2.GetHashCode();
        }

        #endregion public override int GetHashCode()
    }
}
