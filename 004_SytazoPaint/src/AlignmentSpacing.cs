/*
 * Describes the gap between two parallel edges, each given by two end points. The gap's bounding
 * box and center are derived from the part where the two edges overlap.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Sytazo.Paint
{
    [AlignmentPresenter(typeof(AlignmentSpacingPresenter))]
    public sealed class AlignmentSpacing : AlignmentData
    {
        //P1    P2 P3    P4
        //    |      |
        public AlignmentSpacing(Orientation orientation, Point point1, Point point2, Point point3, Point point4)
        {
            Orientation = orientation;
            // For Horizontal the edges are vertical: Left and Right come from their X values, Top
            // takes the larger of the two top Y values, and Bottom takes the smaller of the two
            // bottom Y values. For example, P1(10,0), P2(10,50), P3(40,20), P4(40,80) give Left
            // 10, Right 40, Top 20, Bottom 50 and Center (25,35).
            switch (orientation)
            {
                case Orientation.Horizontal:
                    TopLeft = point1;
                    BottomLeft = point2;
                    TopRight = point3;
                    BottomRight = point4;
                    Left = point1.X;
                    Right = point3.X;
                    Top = Math.Max(point1.Y, point3.Y);
                    Bottom = Math.Min(point2.Y, point4.Y);
                    Center = new Point((Left + Right) / 2, (Top + Bottom) / 2);
                    break;
                // Vertical mirrors this with horizontal edges: P1 and P2 form the upper edge, P3
                // and P4 the lower one, and Left and Right take the overlap of their X spans.
                case Orientation.Vertical:
                    TopLeft = point1;
                    TopRight = point2;
                    BottomLeft = point3;
                    BottomRight = point4;
                    Left = Math.Max(point1.X, point3.X);
                    Right = Math.Min(point2.X, point4.X);
                    Top = point1.Y;
                    Bottom = point3.Y;
                    Center = new Point((Left + Right) / 2, (Top + Bottom) / 2);
                    break;
            }
        }

        public Point TopLeft { get; private set; }

        public Point TopRight { get; private set; }

        public Point BottomLeft { get; private set; }

        public Point BottomRight { get; private set; }

        public double Left { get; }

        public double Top { get; }

        public double Right { get; }

        public double Bottom { get; }

        public Point Center { get; private set; }

        public Orientation Orientation { get; }
    }
}
