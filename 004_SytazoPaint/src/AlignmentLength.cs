/*
 * Builds an immutable axis-aligned segment from two points. It rounds the points to two decimals,
 * checks that they share a row or column, orders the ends into PointMin and PointMax, and checks
 * that the given direction fits the segment's orientation. Position then reduces the segment to
 * the single coordinate it lies on, and CompareTo orders segments by that value.
 */
using System;
using System.Diagnostics;
using System.Windows;
using Sytazo.Mathematics;
using Buffer = Sytazo.IO.Buffer;

namespace Sytazo.Paint
{
    /// <summary>
    /// 表示一条线段，这个类是不可变类型，可用于划线、对齐、辅线等场景。
    /// </summary>
    [AlignmentPresenter(typeof(AlignmentLengthPresenter))]
    [DebuggerDisplay("AlignmentLength: Min={PointMin,nq}, Max={PointMax,nq}")]
    public sealed class AlignmentLength : AlignmentData, IComparable<AlignmentLine>
    {
        /// <summary>
        /// 线段的方向。
        /// </summary>
        public enum BoundsDirection
        {
            Left,
            Top,
            Right,
            Bottom
        }
        /// <summary>
        /// 使用两个点创建一条线段。
        /// </summary>
        /// <param name="point1">线段的一个端点。</param>
        /// <param name="point2">线段的另一个端点。</param>
        /// <param name="direction">线段的方向。</param>
        public AlignmentLength(Point point1, Point point2, BoundsDirection direction)
        {
            // Rounding happens before any check, so every later test and both stored endpoints use
            // the two-decimal values.
            point1 = new Point(Math.Round(point1.X,2), Math.Round(point1.Y,2));
            point2 = new Point(Math.Round(point2.X,2), Math.Round(point2.Y,2));

            // Rejects diagonal segments: at least one coordinate of the two points must match.
            if (!Nearly.Equals(point1.X, point2.X) && !Nearly.Equals(point1.Y, point2.Y))
            {
                throw new ArgumentException($"对齐线的两个点必须在同一水平线或垂直线上。point1:({point1}), point2:({point2})");
            }
            if (point1 == point2)
            {
                throw new ArgumentException("不能使用两个相同的点创建对齐线，是否出现元素宽或高等于零的情况？");
            }
            // A horizontal segment orders its ends by X and accepts only Top or Bottom. For
            // example, (30,5) and (10,5) with Top give PointMin (10,5), PointMax (30,5) and
            // Position 5.
            if (Nearly.Equals(point1.Y, point2.Y))
            {
                PointMin = point1.X < point2.X ? point1 : point2;
                PointMax = point1.X < point2.X ? point2 : point1;
                switch (direction)
                {
                    case BoundsDirection.Top:
                    case BoundsDirection.Bottom:
                        break;
                    default:
                        throw new ArgumentException("指定的线段方向与实际的线段方向不一致。", nameof(direction));
                }
            }
            else if (Nearly.Equals(point1.X, point2.X))
            {
                // A vertical segment orders its ends by Y and accepts only Left or Right.
                PointMin = point1.Y < point2.Y ? point1 : point2;
                PointMax = point1.Y < point2.Y ? point2 : point1;
                switch (direction)
                {
                    case BoundsDirection.Left:
                    case BoundsDirection.Right:
                        break;
                    default:
                        throw new ArgumentException("指定的线段方向与实际的线段方向不一致。", nameof(direction));
                }
            }
            Direction = direction;
        }

        /// <summary>
        /// 线段的最小端点。
        /// </summary>
        public Point PointMin { get; }

        /// <summary>
        /// 线段的最大端点。
        /// </summary>
        public Point PointMax { get; }

        /// <summary>
        /// 取得线段的方向。
        /// </summary>
        public BoundsDirection Direction { get; }

        /// <summary>
        /// 若此 <see cref="AlignmentLength"/> 为垂直线，则返回 X 坐标，否则返回 Y 坐标。
        /// </summary>
        public double Position => 
            Direction == BoundsDirection.Top || Direction == BoundsDirection.Bottom
            ? PointMin.Y
            : PointMin.X;


        /// <summary>
        /// Returns only the sign of the Position difference: 3 against 7 gives -1, and equal
        /// positions give 0.
        /// </summary>
        public int CompareTo(AlignmentLine other)
        {
            var result = this.Position - other.Position;
            if (result > 0d)
            {
                return 1;
            }
            return result < 0 ? -1 : 0;
        }
    }
}
