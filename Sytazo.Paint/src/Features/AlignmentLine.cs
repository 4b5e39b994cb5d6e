/*
 * Represents an axis-aligned alignment guide in integer-precise coordinates. The constructor turns
 * two points into an ordered PointMin and PointMax, an orientation, and a Position, which is the
 * coordinate both points share. Union widens the span along the line. Merge absorbs a line or a
 * point that sits exactly on Position, and CompareTo orders lines by Position alone. Bad input
 * throws only while debugging; otherwise it is handled leniently and construction or merging goes
 * on.
 */
using Sytazo.ComponentModel;
using Sytazo.Paint.Features.Mathematics;
using Sytazo.Paint.Framework;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace Sytazo.Paint.Features
{
    [DebuggerDisplay( "AlignmentLine: Min={PointMin,nq}, Max={PointMax,nq}" )]
    [AlignmentPresenter( typeof( AlignmentLinePresenter ) )]
    public sealed class AlignmentLine : AlignmentData, IComparable<AlignmentLine>
    {
        /// <summary>
        /// Double points are converted through AlignerBase.PreciseFactory before the
        /// integer-precise constructor runs.
        /// </summary>
        public AlignmentLine( Point point1, Point point2 )
            : this( AlignerBase.PreciseFactory.Convert( point1 ), AlignerBase.PreciseFactory.Convert( point2 ) )
        {
        }

        public AlignmentLine( IntegerPrecisePoint point1, IntegerPrecisePoint point2 )
        {
            // Points that are neither horizontal nor vertical throw only when debugging. Otherwise
            // they reach the final else branch below.
            if ( point1.X != point2.X && point1.Y != point2.Y )
            {
                DebugThrow( new ArgumentException( $"对齐线的两个点必须在同一水平线或垂直线上。point1:({point1}), point2:({point2})" ) );
            }

            // In release, identical points pass the Y test below. They become a zero-length
            // horizontal line.
            if ( point1 == point2 )
            {
                DebugThrow( new ArgumentException( "不能使用两个相同的点创建对齐线，是否出现元素宽或高等于零的情况？" ) );
            }

            // Example: (10,5) and (3,5) give PointMin (3,5), PointMax (10,5), Horizontal, and
            // Position 5.
            if ( point1.Y == point2.Y )
            {
                PointMin = point1.X < point2.X ? point1 : point2;
                PointMax = point1.X < point2.X ? point2 : point1;
                Orientation = Orientation.Horizontal;
                Position = point1.GetY();
            }
            else if ( point1.X == point2.X )
            {
                PointMin = point1.Y < point2.Y ? point1 : point2;
                PointMax = point1.Y < point2.Y ? point2 : point1;
                Orientation = Orientation.Vertical;
                Position = point1.GetX();
            }
            else
            {
                // This is the lenient path for diagonal input. Both ends collapse onto point1, and
                // the orientation follows the larger delta. Example: (0,0) and (2,9) differ more
                // in Y, so the line becomes Vertical with Position 0.
                PointMin = point1;
                PointMax = point1;
                Orientation = Math.Abs( point1.Y - point2.Y ) > Math.Abs( point1.X - point2.X ) ? Orientation.Vertical : Orientation.Horizontal;
                Position = Orientation == Orientation.Horizontal ? point1.GetY() : point1.GetX();
            }
        }

        /// <summary>
        /// 获取较小的坐标点。
        /// </summary>
        public IntegerPrecisePoint PointMin { get; private set; }

        /// <summary>
        /// 获取较大的坐标点。
        /// </summary>
        public IntegerPrecisePoint PointMax { get; private set; }

        /// <summary>
        /// 获取此直线的方向。
        /// </summary>
        public Orientation Orientation { get; }

        /// <summary>
        /// 获取此直线的主坐标值。当方向为水平时，此属性为此直线的 Y 坐标；当方向为垂直时，此属性为此直线的 X 坐标。
        /// </summary>
        public IntegerPreciseDouble Position { get; }

        /// <summary>
        /// Widens the span to include a point lying on the line. The rebuilt endpoints keep
        /// PointMax.Scale. Example: a horizontal line from X 3 to 10 at Y 5, united with (15,5),
        /// becomes 3 to 15.
        /// </summary>
        public void Union( IntegerPrecisePoint point )
        {
            // Position is cast to int so it can be compared with the point's integer coordinate.
            var position = (int) Position;
            int min, max;
            if ( Orientation == Orientation.Horizontal )
            {
                if ( position != point.Y )
                {
                    DebugThrow( new ArgumentException( "合并的对齐线和点必须近似在同一水平位置。" ) );
                    // A point off the line is ignored when not debugging, so the span stays as it
                    // was.
                    return;
                }
                min = Math.Min( PointMin.X, point.X );
                max = Math.Max( PointMax.X, point.X );
                PointMin = new IntegerPrecisePoint( min, position, PointMax.Scale );
                PointMax = new IntegerPrecisePoint( max, position, PointMax.Scale );
            }
            else
            {
                if ( position != point.X )
                {
                    DebugThrow( new ArgumentException( "合并的对齐线和点必须近似在同一垂直位置。" ) );
                    return;
                }
                min = Math.Min( point.Y, PointMin.Y );
                max = Math.Max( point.Y, PointMax.Y );
                PointMin = new IntegerPrecisePoint( position, min, PointMax.Scale );
                PointMax = new IntegerPrecisePoint( position, max, PointMax.Scale );
            }
        }

        /// <summary>
        /// Only orientation is checked here. The result keeps this line's Position, while the span
        /// becomes the outer limits of both lines. Merge is where Position equality is checked
        /// first.
        /// </summary>
        public void Union( AlignmentLine line )
        {
            if ( Orientation != line.Orientation )
            {
                DebugThrow( new ArgumentException( "合并的两条对齐线必须是同一方向。" ) );
                return;
            }

            var position = (int) Position;
            int min, max;
            if ( Orientation == Orientation.Horizontal )
            {
                min = Math.Min( PointMin.X, line.PointMin.X );
                max = Math.Max( PointMax.X, line.PointMax.X );
                PointMin = new IntegerPrecisePoint( min, position, PointMax.Scale );
                PointMax = new IntegerPrecisePoint( max, position, PointMax.Scale );
            }
            else
            {
                min = Math.Min( PointMin.Y, line.PointMin.Y );
                max = Math.Max( PointMax.Y, line.PointMax.Y );
                PointMin = new IntegerPrecisePoint( position, min, PointMax.Scale );
                PointMax = new IntegerPrecisePoint( position, max, PointMax.Scale );
            }
        }

        /// <summary>
        /// Only a line with the same orientation and exactly the same Position, or a point on
        /// Position, is absorbed and reported as merged.
        /// </summary>
        public override bool Merge( AlignmentData data, double threshold )
        {
#pragma warning disable S1199 // Nested code blocks should not be used
            switch ( data )
            {
                case AlignmentLine alignmentLine:
                {
                    if ( Orientation != alignmentLine.Orientation || Position != alignmentLine.Position )
                    {
                        return false;
                    }

                    Union( alignmentLine );
                    return true;
                }
                case AlignmentPoint alignmentPoint:
                {
                    // A horizontal line tests the point's Y, and a vertical line tests its X,
                    // against the integer Position.
                    if ( ( Orientation == Orientation.Horizontal ? alignmentPoint.Point.Y : alignmentPoint.Point.X ) != (int) Position )
                    {
                        return false;
                    }

                    Union( alignmentPoint.Point );
                    return true;
                }
                // Any other kind of AlignmentData is never absorbed.
                default:
                {
                    return false;
                }
            }
#pragma warning restore S1199 // Nested code blocks should not be used
        }

        /// <summary>
        /// Orders lines by Position only; orientation and span are ignored. Passing a null other
        /// fails when other.Position is read.
        /// </summary>
        public int CompareTo( AlignmentLine other )
        {
            var diff = Position - other.Position;
            return diff > 0 ? 1 : diff < 0 ? -1 : 0;
        }

        /// <summary>
        /// Throws only when DebuggingProperties.IsDebug is set. Otherwise it returns, and the
        /// caller carries on with its fallback path.
        /// </summary>
        private static void DebugThrow( Exception exception )
        {
            if ( DebuggingProperties.IsDebug )
            {
                throw exception;
            }
        }
    }
}
