/*
 * Represents an axis-aligned guide segment stored as two ordered points, PointMin and PointMax,
 * whose shared coordinate is Position. The constructor rounds and checks the two points. Union
 * widens the segment in place without moving it. Merge is the non-throwing entry point: it tests
 * direction and distance, then calls Union. CompareTo orders lines by Position alone, so
 * horizontal and vertical lines interleave when sorted together.
 */
using System;
using System.Diagnostics;
using System.Windows;

using Sytazo.Mathematics;

namespace Sytazo.Paint
{
    /// <summary>
    /// 表示对齐线的类。
    /// </summary>
    [AlignmentPresenter(typeof(AlignmentLinePresenter))]
    [DebuggerDisplay("AlignmentLine: Min={PointMin,nq}, Max={PointMax,nq}")]
    public sealed class AlignmentLine : AlignmentData, IComparable<AlignmentLine>
    {
        /// <summary>
        /// 获得该对齐线的起点。
        /// </summary>
        public Point PointMin { get; private set; }

        /// <summary>
        /// 获得该对齐线的终点。
        /// </summary>
        public Point PointMax { get; private set; }

        /// <summary>
        /// 初始化 <see cref="AlignmentLine" /> 类的新实例。
        /// </summary>
        /// <param name="point1">位于对齐线上的一个点。</param>
        /// <param name="point2">位于对齐线上的另一个点。</param>
        /// <exception cref="ArgumentException">
        /// point1 和 point2 不能近似在同一水平线或同一垂直线上。
        /// 或者，point1 和 point2 近似相同的点。
        /// </exception>
        public AlignmentLine(Point point1, Point point2)
        {
            // Coordinates are rounded to two decimals before any test, so (10.004, 5) and (3,
            // 5.001) become (10, 5) and (3, 5) and count as one horizontal line. The 1e-05
            // tolerance below only absorbs floating residue left by the rounding.
            point1 = new Point(Math.Round(point1.X, 2), Math.Round(point1.Y, 2));
            point2 = new Point(Math.Round(point2.X, 2), Math.Round(point2.Y, 2));

            // A diagonal pair is rejected, so every accepted line has one coordinate shared by
            // both points.
            if (!Nearly.Equals(point1.X, point2.X, 1e-05) && !Nearly.Equals(point1.Y, point2.Y, 1e-05))
            {
                throw new ArgumentException(string.Format("对齐线的两个点必须在同一水平线或垂直线上。point1:({0}), point2:({1})", point1, point2));
            }

            // The comparison runs after rounding, so points that round to the same values also
            // fail here, as the edge of a zero-width or zero-height element does.
            if (point1 == point2)
            {
                throw new ArgumentException("不能使用两个相同的点创建对齐线，是否出现元素宽或高等于零的情况？");
            }

            // 位于水平线的两点，Y 值近似
            if (Nearly.Equals(point1.Y, point2.Y, 1e-05))
            {
                // Ordering by X makes PointMin the left end: for (10,5) and (3,5), PointMin is
                // (3,5) and PointMax is (10,5).
                PointMin = (point1.X < point2.X) ? point1 : point2;
                PointMax = (point1.X < point2.X) ? point2 : point1;
            }
            // 位于垂直线的两点，X 值近似
            else if (Nearly.Equals(point1.X, point2.X, 1e-05))
            {
                PointMin = (point1.Y < point2.Y) ? point1 : point2;
                PointMax = (point1.Y < point2.Y) ? point2 : point1;
            }
        }

        /// <summary>
        /// 获得对齐线方向。
        /// </summary>
        public System.Windows.Controls.Orientation Orientation
        {
            get
            {
                // Only a difference in Y marks a line as vertical. Identical points are rejected,
                // so a line whose Y values match must differ in X and is horizontal.
                if (!Nearly.Equals(PointMin.Y, PointMax.Y, 1e-05))
                    return System.Windows.Controls.Orientation.Vertical;
                else
                    return System.Windows.Controls.Orientation.Horizontal;
            }
        }

        /// <summary>
        /// 获得该对齐线的位置。
        /// 对于 Horizontal 的对齐线，返回 PointMin.Y；
        /// 对于 Vertical 的对齐线，返回 PointMin.X。
        /// </summary>
        public Double Position
        {
            get
            {
                // Both ends carry the shared coordinate, so reading PointMin gives the line's
                // position whichever end is used.
                if (Orientation == System.Windows.Controls.Orientation.Horizontal)
                    return PointMin.Y;
                else
                    return PointMin.X;
            }
        }

        /// <summary>
        /// 对齐线的反向操作，合并一个新的点到该对齐线中，扩大对齐线的对齐范围。
        /// </summary>
        /// <param name="point">进行合并的点。</param>
        /// <param name="epsilon">用于合并其他对齐点时，对齐点相对于该对齐线的误差范围。</param>
        public void Union(Point point, double epsilon = 0.5 / 8)
        {
            // The line never moves; only its extent along its own direction grows, and the rebuilt
            // points keep Position. With the default epsilon 0.0625, a line from (3,5) to (10,5)
            // merged with (12,5.03) becomes (3,5) to (12,5).
            if (Orientation == System.Windows.Controls.Orientation.Horizontal)
            {
                // A point farther than epsilon throws instead of being ignored. Merge runs the
                // same test first, so calls from Merge never throw here.
                if (Math.Abs(this.Position - point.Y) > epsilon)
                    throw new ArgumentException("合并的对齐线和点必须近似在同一位置。");

                double newX1 = Math.Min(PointMin.X, point.X);
                double newX2 = Math.Max(PointMax.X, point.X);
                // Unlike the constructor, these points are not rounded, so a merged point's
                // coordinate along the line keeps its full precision.
                PointMin = new Point(newX1, this.Position);
                PointMax = new Point(newX2, this.Position);
            }
            else
            {
                if (Math.Abs(this.Position - point.X) > epsilon)
                    throw new ArgumentException("合并的对齐线和点必须近似在同一位置。");

                double newY1 = Math.Min(point.Y, PointMin.Y);
                double newY2 = Math.Max(point.Y, PointMax.Y);
                PointMin = new Point(this.Position, newY1);
                PointMax = new Point(this.Position, newY2);
            }
        }

        /// <summary>
        /// 对齐线的反向操作，合并一条对齐线到该对齐线中，扩大对齐线的对齐范围。
        /// </summary>
        /// <param name="line">进行合并的对齐线。</param>
        /// <param name="epsilon">用于合并其他对齐线时，相对于该对齐线的误差范围。</param>
        public void Union(AlignmentLine line, double epsilon = 0.5 / 8)
        {
            // A direction mismatch or a position gap beyond epsilon throws. The other line is only
            // read, and this line keeps its own Position even when the other sits slightly off it.
            if (Orientation != line.Orientation
                || Math.Abs(this.Position - line.Position) > epsilon)
                throw new ArgumentException("合并的两条对齐线必须是同一方向且近似同一位置。");

            if (Orientation == System.Windows.Controls.Orientation.Horizontal)
            {
                double newX1 = Math.Min(PointMin.X, line.PointMin.X);
                double newX2 = Math.Max(PointMax.X, line.PointMax.X);
                PointMin = new Point(newX1, this.Position);
                PointMax = new Point(newX2, this.Position);
            }
            else
            {
                double newY1 = Math.Min(PointMin.Y, line.PointMin.Y);
                double newY2 = Math.Max(PointMax.Y, line.PointMax.Y);
                PointMin = new Point(this.Position, newY1);
                PointMax = new Point(this.Position, newY2);
            }
        }

        /// <summary>
        /// 合并指定的数据，该数据将直接影响对齐的结果。
        /// </summary>
        /// <param name="data"></param>
        /// <param name="threshold"></param>
        public override bool Merge(AlignmentData data, double threshold)
        {
            // Unlike Union, this returns false instead of throwing, so callers can offer any
            // candidate. Passing the same threshold on to Union guarantees that Union's own check
            // passes.
            switch (data)
            {
                case AlignmentLine line:
                    if (Orientation != line.Orientation
                    || Math.Abs(Position - line.Position) > threshold)
                        return false;

                    Union(line, threshold);
                    return true;

                // A point has no direction, so it is tested only against the coordinate across the
                // line: Y for a horizontal line, X for a vertical one.
                case AlignmentPoint point:
                    if (Math.Abs(Position - (Orientation == System.Windows.Controls.Orientation.Horizontal ? point.Point.Y : point.Point.X)) > threshold)
                        return false;

                    Union(point.Point, threshold);
                    return true;
            }

            // Any other AlignmentData type is never merged.
            return false;
        }

        /// <summary>
        /// Orders by Position only, ignoring direction and extent, so two lines at the same
        /// Position compare equal. Passing null throws when other.Position is read.
        /// </summary>
        public int CompareTo(AlignmentLine other)
        {
            var d = Position - other.Position;
            if (d > 0) return 1;
            if (d < 0) return -1;
            return 0;
        }
    }
}
