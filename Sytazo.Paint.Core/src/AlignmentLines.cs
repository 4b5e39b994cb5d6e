/*
 * Defines the reference line used throughout alignment, plus a helper that turns a rectangle into
 * six such lines. An AlignmentLine is a position on one axis, a start and end on the other axis,
 * and a kind. BoundsAlignmentLines builds top, center and bottom horizontal lines and left, center
 * and right vertical lines, the same layout AlignmentGenerator uses, but it sets Orientation
 * directly.
 */
using System;
using System.Collections.Generic;

namespace Sytazo.Paint
{
    /// <summary>
    /// Position, range and kind are fixed after construction. Orientation can still be changed
    /// inside the assembly, and ElementAlignments overwrites it for every line it receives.
    /// </summary>
    public class AlignmentLine
    {
        /// <summary>
        /// 对齐线的坐标位置。X坐标或Y坐标。
        /// </summary>
        public double Position { get; private set; }
        /// <summary>
        /// 对齐线的起始范围。起始X坐标或起始Y坐标。
        /// </summary>
        public double RangeMin { get; private set; }
        /// <summary>
        /// 对齐线的结束范围。结束X坐标或结束Y坐标。
        /// </summary>
        public double RangeMax { get; private set; }
        /// <summary>
        /// 标识对齐线是水平还是垂直。
        /// </summary>
        public System.Windows.Controls.Orientation Orientation { get; internal set; }
        /// <summary>
        /// 标识对齐线是边界还是网格线等等。
        /// </summary>
        public AlignmentLineType Type { get; private set; }

        /// <summary>
        /// Leaves Orientation at its default, Horizontal, until an ElementAlignments assigns it.
        /// </summary>
        public AlignmentLine(double position, double rangeMin, double rangeMax, AlignmentLineType type)
        {
            Position = position;
            RangeMin = rangeMin;
            RangeMax = rangeMax;
            Type = type;
        }

        public AlignmentLine(double position, double rangeMin, double rangeMax, AlignmentLineType type, System.Windows.Controls.Orientation orientation)
        {
            Position = position;
            RangeMin = rangeMin;
            RangeMax = rangeMax;
            Orientation = orientation;
            Type = type;
        }

        public override string ToString()
        {
            // A line at 12 running from 0 to 40 with kind Boundary prints as "12: 0 -> 40
            // (Boundary)".
            return string.Format("{0}: {1} -> {2} ({3})", Position, RangeMin, RangeMax, Type);
        }
    }

    public class BoundsAlignmentLines
    {
        public AlignmentLine Top { get; private set; }
        public AlignmentLine Bottom { get; private set; }
        public AlignmentLine HorizontalCenter { get; private set; }

        public AlignmentLine Left { get; private set; }
        public AlignmentLine Right { get; private set; }
        public AlignmentLine VerticalCenter { get; private set; }

        public BoundsAlignmentLines(SlideRect bounds)
        {
            Top = new AlignmentLine(bounds.Top, bounds.Left, bounds.Right, AlignmentLineType.Boundary, System.Windows.Controls.Orientation.Horizontal);
            Bottom = new AlignmentLine(bounds.Bottom, bounds.Left, bounds.Right, AlignmentLineType.Boundary, System.Windows.Controls.Orientation.Horizontal);
            // The center is the mean of the two edges, so Top 0 and Bottom 20 put HorizontalCenter
            // at 10. It spans the same X range as the edges.
            HorizontalCenter = new AlignmentLine((bounds.Top + bounds.Bottom) / 2, bounds.Left, bounds.Right, AlignmentLineType.Center, System.Windows.Controls.Orientation.Horizontal);

            Left = new AlignmentLine(bounds.Left, bounds.Top, bounds.Bottom, AlignmentLineType.Boundary, System.Windows.Controls.Orientation.Vertical);
            Right = new AlignmentLine(bounds.Right, bounds.Top, bounds.Bottom, AlignmentLineType.Boundary, System.Windows.Controls.Orientation.Vertical);
            VerticalCenter = new AlignmentLine((bounds.Left + bounds.Right) / 2, bounds.Top, bounds.Bottom, AlignmentLineType.Center, System.Windows.Controls.Orientation.Vertical);
        }

        /// <summary>
        /// Yields top, center, bottom in that order, and returns the same line instances on every
        /// enumeration.
        /// </summary>
        public IEnumerable<AlignmentLine> EnumerateHorizontalLines()
        {
            yield return Top;
            yield return HorizontalCenter;
            yield return Bottom;
        }

        public IEnumerable<AlignmentLine> EnumerateVerticalLines()
        {
            yield return Left;
            yield return VerticalCenter;
            yield return Right;
        }
    }
}
