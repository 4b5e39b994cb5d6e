/*
 * Describes the gap between two element edges using four corner points. For Horizontal, point1 and
 * point2 are the top and bottom of the left edge, and point3 and point4 those of the right edge.
 * For Vertical, point1 and point2 are the left and right of the top edge, and point3 and point4
 * those of the bottom edge. The stored bounds cover only the range where the two edges overlap,
 * and Center is the midpoint of that overlap.
 */
using Sytazo.Paint.Features.Mathematics;
using Sytazo.Paint.Framework;
using System.Windows;
using System.Windows.Controls;

namespace Sytazo.Paint.Features
{
    [AlignmentPresenter(typeof(AlignmentSpacingPresenter))]
    public sealed class AlignmentSpacing : AlignmentData
    {
        public AlignmentSpacing(Orientation orientation, IntegerPrecisePoint point1, IntegerPrecisePoint point2, IntegerPrecisePoint point3, IntegerPrecisePoint point4)
        {
            switch (Orientation = orientation)
            {

                case Orientation.Horizontal:
                    TopLeft = point1;
                    BottomLeft = point2;
                    TopRight = point3;
                    BottomRight = point4;

                    Left = point1.GetX();
                    Right = point3.GetX();
                    // Top is the lower of the two top ends, and Bottom the higher of the two
                    // bottom ends. Example: (10,0), (10,40), (30,20), (30,60) give Left 10, Right
                    // 30, Top 20, Bottom 40, and Center (20,30).
                    Top = IntegerPreciseMath.Max(point1.GetY(), point3.GetY());
                    Bottom = IntegerPreciseMath.Min(point2.GetY(), point4.GetY());

                    // The sums are divided as integers, so an odd sum is truncated toward zero.
                    // The result keeps point1's Scale.
                    Center = new IntegerPrecisePoint(((int)Left + (int)Right) / 2, ((int)Top + (int)Bottom) / 2, point1.Scale);
                    break;
                case Orientation.Vertical:
                    TopLeft = point1;
                    TopRight = point2;
                    BottomLeft = point3;
                    BottomRight = point4;

                    // In the vertical case the overlap is taken on X instead. Left is the larger
                    // left X, and Right the smaller right X.
                    Left = IntegerPreciseMath.Max(point1.GetX(), point3.GetX());
                    Right = IntegerPreciseMath.Min(point2.GetX(), point4.GetX());
                    Top = point1.GetY();
                    Bottom = point3.GetY();

                    Center = new IntegerPrecisePoint(((int)Left + (int)Right) / 2, ((int)Top + (int)Bottom) / 2, point1.Scale);
                    break;
            }
        }

        public IntegerPrecisePoint TopLeft { get; private set; }

        public IntegerPrecisePoint TopRight { get; private set; }

        public IntegerPrecisePoint BottomLeft { get; private set; }

        public IntegerPrecisePoint BottomRight { get; private set; }

        public IntegerPreciseDouble Left { get; }

        public IntegerPreciseDouble Top { get; }

        public IntegerPreciseDouble Right { get; }

        public IntegerPreciseDouble Bottom { get; }

        public IntegerPrecisePoint Center { get; private set; }

        public Orientation Orientation { get; }
    }
}
