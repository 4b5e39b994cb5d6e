using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Visitors;

namespace Sytazo.Paint.Features.Elements.Shapes.Utils
{
    /// <summary>Visits mini-language commands to render path geometry, track drawn points, and supply path data.</summary>
    public class FreeShapeRenderer : IPathGeometryVisitor, IPathSyntaxVisitor
    {
        /// <summary>
        /// A source text longer than this many characters switches the dedup threshold on
        /// automatically.
        /// </summary>
        private const int SmoothCommandRepeats = 50000;

        /// <summary>
        /// The threshold that is actually used. It is set on each Start, from TooCloseThreshold or
        /// from the length of the text.
        /// </summary>
        private double tooCloseThreshold;

        private PathFigure? currentPathFigure;
        private string? pathData;
        private bool hasClosedSegment;
        private int totalPointCount;
        private double? tooCloseThresholdOverride;
        private char currentPathCommand;
        private Point lastPoint;
        /// <summary>
        /// The previous control point of the last C or Q, which S and T reflect through LastPoint.
        /// </summary>
        private Point pointUsedForReflection;

        /// <summary>The path geometry that this visitor maintains as a whole.</summary>
        public PathGeometry PathGeometry { get; } = new PathGeometry();

        /// <summary>All the points that have been encountered when visiting various path mini-language commands.</summary>
        /// <remarks>
        /// All points are absolute, counted from (0,0) on the top-left corner of the canvas, and measured in DIP units.
        /// </remarks>
        public List<Point> AllPoints { get; } = new List<Point>();

        /// <summary>Indicates whether the generated stroke contains closed segments.</summary>
        /// <remarks>
        /// The way <see cref="Geometry.GetOutlinedPathGeometry()"/> call works, shapes without enclosed areas are
        /// silently converted to a dotted fill, and that can be surprising to our users.
        /// </remarks>
        public bool HasClosedSegments
        {
            get => hasClosedSegment;
            private set => hasClosedSegment = value;
        }

        /// <summary>Gets the total number of all points that were ever added, except those deleted in the middle.</summary>
        /// <remarks>Due to commands that ended up forming degenerate geometry elements, the total point count
        /// cannot be easily inferred from <see cref="AllPoints"/> with GC pressure depending on the input path data. So
        /// we keep track of it ourselves.</remarks>
        public int TotalPointCount
        {
            get => totalPointCount;
            private set => totalPointCount = value;
        }

        /// <summary>
        /// Gets or sets a value indicating how close the two points need to be before they are considered too close to
        /// be included to the path geometry, which can prevent an exponential generation of internal data that may
        /// be slow to process.
        /// </summary>
        /// <remarks>
        /// Default 0 means anything overlapped are still kept. Large values like 1.0 will overly aggressively remove
        /// many points that actually are needed. <see langword="null"/> indicates that the value is to be automatically
        /// calculated.
        /// </remarks>
        public double? TooCloseThreshold
        {
            get => tooCloseThresholdOverride;
            set => tooCloseThresholdOverride = value;
        }

        #region Path building

        /// <summary>Resets the geometry, the recorded points and the cached path data.</summary>
        public void Start()
        {
            PathGeometry.Clear();
            AllPoints.Clear();
            TotalPointCount = 0;
            pathData = null;
            HasClosedSegments = false;
            currentPathFigure = null;
            currentPathCommand = '\0';
            lastPoint = default(Point);
            pointUsedForReflection = default(Point);
        }

        /// <summary>Sets the fill rule of the path geometry.</summary>
        public void F(bool isEvenOddOtherwiseNonzero)
        {
            PathGeometry.FillRule = isEvenOddOtherwiseNonzero ? FillRule.EvenOdd : FillRule.Nonzero;
        }

        /// <summary>Starts a new figure, dropping the current one if it has no segments.</summary>
        public void M(Point startPoint)
        {
            // A figure left with no segments, such as one made by M followed straight away by M,
            // is dropped, and its start point is taken off the count.
            PathFigure? figure = currentPathFigure;
            if (figure != null && figure.Segments.Count == 0)
            {
                PathGeometry.Figures.Remove(figure);
                TotalPointCount--;
            }

            currentPathFigure = new PathFigure();
            currentPathFigure.StartPoint = startPoint;
            PathGeometry.Figures.Add(currentPathFigure);
            // LastPoint must be set through the property, so that the start point is also added to
            // AllPoints.
            LastPoint = startPoint;
            TotalPointCount++;
        }

        /// <summary>Adds a straight line to the current figure.</summary>
        public void L(Point endPoint)
        {
            // A drawing command with no open figure, for example after Z, starts one at the last
            // point. A segment is never lost for lack of an M.
            if (currentPathFigure == null) M(LastPoint);

            PathFigure? figure = currentPathFigure;
            if (figure != null)
            {
                figure.Segments.Add(new LineSegment(endPoint, true));
                LastPoint = endPoint;
                TotalPointCount++;
            }
        }

        /// <summary>Adds a cubic Bezier curve to the current figure.</summary>
        public void C(Point controlPoint1, Point controlPoint2, Point endPoint)
        {
            if (currentPathFigure == null) M(LastPoint);

            PathFigure? figure = currentPathFigure;
            if (figure != null)
            {
                figure.Segments.Add(new BezierSegment(controlPoint1, controlPoint2, endPoint, true));
                // Control points go into AllPoints alongside the endpoint, which LastPoint adds,
                // but they do not count toward TotalPointCount.
                AllPoints.Add(controlPoint1);
                AllPoints.Add(controlPoint2);
                LastPoint = endPoint;
                TotalPointCount++;
            }
        }

        /// <summary>Adds a quadratic Bezier curve to the current figure.</summary>
        public void Q(Point controlPoint, Point endPoint)
        {
            if (currentPathFigure == null) M(LastPoint);

            PathFigure? figure = currentPathFigure;
            if (figure != null)
            {
                figure.Segments.Add(new QuadraticBezierSegment(controlPoint, endPoint, true));
                AllPoints.Add(controlPoint);
                LastPoint = endPoint;
                TotalPointCount++;
            }
        }

        /// <summary>Adds an elliptical arc to the current figure.</summary>
        public void A(Size size, double rotationAngle, bool isLargeArc, bool isClockwise, Point endPoint)
        {
            if (currentPathFigure == null) M(LastPoint);

            PathFigure? figure = currentPathFigure;
            if (figure != null)
            {
                figure.Segments.Add(new ArcSegment(endPoint, size, rotationAngle, isLargeArc,
                    isClockwise ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true));
                LastPoint = endPoint;
                TotalPointCount++;
            }
        }

        /// <summary>Closes the current figure unless it is empty or a single line.</summary>
        public void Z()
        {
            PathFigure? figure = currentPathFigure;
            if (figure == null) return;

            // A Z straight after an M removes the empty figure in the same way that M does.
            if (figure.Segments.Count == 0)
            {
                PathGeometry.Figures.Remove(figure);
                TotalPointCount--;
            }
            else if (figure.Segments.Count != 1 || !(figure.Segments[0] is LineSegment))
            {
                figure.IsClosed = true;
                HasClosedSegments = true;
            }

            // After Z the pen goes back to the figure start, and the next drawing command opens a
            // new figure there.
            LastPoint = figure.StartPoint;
            currentPathFigure = null;
        }

        /// <summary>Finishes the path and checks whether any area is actually enclosed.</summary>
        public void Complete()
        {
            currentPathFigure = null;
            // Even figures marked as closed may enclose no area, for example a zero-size arc. The
            // outline check is final on HasClosedSegments.
            if (PathGeometry.GetOutlinedPathGeometry().IsEmpty())
            {
                HasClosedSegments = false;
            }
        }

        private Point Reflect()
        {
            // Mirrors the previous control point through the current point. For example, last (10,
            // 10) and control (8, 6) give (12, 14).
            return new Point(2 * LastPoint.X - pointUsedForReflection.X, 2 * LastPoint.Y - pointUsedForReflection.Y);
        }

        #endregion

        #region Drawing helpers

        /// <summary>Returns a cached mini-language event stream as an equivalent string.</summary>
        public string GetPathData()
        {
            // The cache is only cleared by Start. After the syntax visitor's Start it holds the
            // original input text, not a rebuilt string.
            if (pathData != null) return pathData;

            StringBuilder builder = new StringBuilder();

            // Nonzero is written as F1, and EvenOdd gets no prefix.
            if (PathGeometry.FillRule == FillRule.Nonzero) builder.Append("F1");

            foreach (PathFigure pathFigure in PathGeometry.Figures)
            {
                // InvariantCulture keeps '.' as the decimal point, so the ',' separators stay
                // clear in any locale.
                builder.Append('M')
                    .Append(pathFigure.StartPoint.X.ToString(System.Globalization.CultureInfo.InvariantCulture))
                    .Append(',')
                    .Append(pathFigure.StartPoint.Y.ToString(System.Globalization.CultureInfo.InvariantCulture));
                foreach (PathSegment pathSegment in pathFigure.Segments)
                {
                    if (pathSegment is LineSegment line)
                    {
                        builder.Append('L')
                            .Append(line.Point.X.ToString(System.Globalization.CultureInfo.InvariantCulture)).Append(',')
                            .Append(line.Point.Y.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    }
                    else if (pathSegment is BezierSegment bezier)
                    {
                        builder.Append('C')
                            .Append(bezier.Point1.X.ToString(System.Globalization.CultureInfo.InvariantCulture))
                            .Append(',')
                            .Append(bezier.Point1.Y.ToString(System.Globalization.CultureInfo.InvariantCulture))
                            .Append(' ')
                            .Append(bezier.Point2.X.ToString(System.Globalization.CultureInfo.InvariantCulture))
                            .Append(',')
                            .Append(bezier.Point2.Y.ToString(System.Globalization.CultureInfo.InvariantCulture))
                            .Append(' ')
                            .Append(bezier.Point3.X.ToString(System.Globalization.CultureInfo.InvariantCulture))
                            .Append(',')
                            .Append(bezier.Point3.Y.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    }
                    else if (pathSegment is QuadraticBezierSegment quadraticBezier)
                    {
                        builder.Append('Q')
                            .Append(quadraticBezier.Point1.X.ToString(System.Globalization.CultureInfo.InvariantCulture))
                            .Append(',')
                            .Append(quadraticBezier.Point1.Y.ToString(System.Globalization.CultureInfo.InvariantCulture))
                            .Append(' ')
                            .Append(quadraticBezier.Point2.X.ToString(System.Globalization.CultureInfo.InvariantCulture))
                            .Append(',')
                            .Append(quadraticBezier.Point2.Y.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    }
                    else if (pathSegment is ArcSegment arc)
                    {
                        builder.Append('A')
                            .Append(arc.Size.Width.ToString(System.Globalization.CultureInfo.InvariantCulture))
                            .Append(',')
                            .Append(arc.Size.Height.ToString(System.Globalization.CultureInfo.InvariantCulture))
                            .Append(' ')
                            .Append(arc.RotationAngle.ToString(System.Globalization.CultureInfo.InvariantCulture))
                            .Append(' ')
                            .Append(arc.IsLargeArc ? '1' : '0')
                            .Append(' ')
                            .Append(arc.SweepDirection == SweepDirection.Clockwise ? '1' : '0')
                            .Append(' ')
                            .Append(arc.Point.X.ToString(System.Globalization.CultureInfo.InvariantCulture))
                            .Append(',')
                            .Append(arc.Point.Y.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    }
                }
                // A lowercase z is emitted only for figures that Z marked as closed.
                if (pathFigure.IsClosed) builder.Append('z');
            }

            this.pathData = builder.ToString();
            return this.pathData;
        }

        #endregion

        #region Overriding abstract members from IPathSyntaxVisitor interface
        void IPathSyntaxVisitor.Start(in CommandContext context)
        {
            Start();
            // The original text is cached as path data. It is also used to measure the input size
            // when picking the threshold.
            pathData = context.OriginalText;
            if (TooCloseThreshold != null)
            {
                tooCloseThreshold = TooCloseThreshold.Value;
            }
            else if (pathData.Length > SmoothCommandRepeats)
            {
                // Based on testing, when stroke data exceeds 50K points, bump up the threshold.
                tooCloseThreshold = pathData.Length / 2e6;
                tooCloseThreshold = Math.Min(tooCloseThreshold, 1.0);
            }
            else
            {
                tooCloseThreshold = 0.0;
            }
        }
        #endregion
        void IPathSyntaxVisitor.F(in CommandContext context, bool isEvenOddOtherwiseNonzero)
        {
            currentPathCommand = 'F';
            F(isEvenOddOtherwiseNonzero);
        }

        void IPathSyntaxVisitor.M(in CommandContext context, Point startPoint)
        {
            currentPathCommand = 'M';
            char command = context.Command;
            startPoint = MakeAbsoluteEndPoint(in command, in startPoint);
            M(startPoint);
        }

        void IPathSyntaxVisitor.L(in CommandContext context, Point endPoint)
        {
            char command = context.Command;
            endPoint = MakeAbsoluteEndPoint(in command, in endPoint);
            // Segments shorter than the threshold are skipped. Because currentPathCommand is not
            // updated, a following S or T still reflects the earlier curve.
            if (AreTooClose(lastPoint, endPoint)) return;

            currentPathCommand = 'L';
            L(endPoint);
        }

        void IPathSyntaxVisitor.H(in CommandContext context, double x)
        {
            // A lowercase H is relative to the last X. Its Y always stays the last Y.
            Point endPoint = new Point(x + (char.IsUpper(context.Command) ? 0.0 : lastPoint.X), lastPoint.Y);
            if (AreTooClose(lastPoint, endPoint)) return;

            currentPathCommand = 'L';
            L(endPoint);
        }

        void IPathSyntaxVisitor.V(in CommandContext context, double y)
        {
            Point endPoint = new Point(lastPoint.X, y + (char.IsUpper(context.Command) ? 0.0 : lastPoint.Y));
            if (AreTooClose(lastPoint, endPoint)) return;

            currentPathCommand = 'L';
            L(endPoint);
        }

        void IPathSyntaxVisitor.C(in CommandContext context, Point controlPoint1, Point controlPoint2, Point endPoint)
        {
            // Relative coordinates are all resolved against the same lastPoint, before C moves it.
            char command = context.Command;
            controlPoint1 = MakeAbsoluteEndPoint(in command, in controlPoint1);
            command = context.Command;
            controlPoint2 = MakeAbsoluteEndPoint(in command, in controlPoint2);
            command = context.Command;
            endPoint = MakeAbsoluteEndPoint(in command, in endPoint);
            // The curve is skipped only when all three of its points are within the threshold of
            // the pen.
            if (AreTooClose(lastPoint, controlPoint1) &&
                AreTooClose(lastPoint, controlPoint2) &&
                AreTooClose(lastPoint, endPoint)) return;

            currentPathCommand = 'C';
            pointUsedForReflection = controlPoint2;
            C(controlPoint1, controlPoint2, endPoint);
        }

        void IPathSyntaxVisitor.Q(in CommandContext context, Point controlPoint, Point endPoint)
        {
            char command = context.Command;
            controlPoint = MakeAbsoluteEndPoint(in command, in controlPoint);
            command = context.Command;
            endPoint = MakeAbsoluteEndPoint(in command, in endPoint);
            if (AreTooClose(lastPoint, controlPoint) &&
                AreTooClose(lastPoint, endPoint)) return;

            currentPathCommand = 'Q';
            pointUsedForReflection = controlPoint;
            Q(controlPoint, endPoint);
        }

        void IPathSyntaxVisitor.S(in CommandContext context, Point controlPoint2, Point endPoint)
        {
            char command = context.Command;
            controlPoint2 = MakeAbsoluteEndPoint(in command, in controlPoint2);
            command = context.Command;
            endPoint = MakeAbsoluteEndPoint(in command, in endPoint);
            if (AreTooClose(lastPoint, controlPoint2) &&
                AreTooClose(lastPoint, endPoint)) return;

            // The first control point is reflected only after a C or an S, which records 'C'.
            // Otherwise it is the current point.
            Point controlPoint1 = currentPathCommand == 'C' ? Reflect() : lastPoint;

            currentPathCommand = 'C';
            pointUsedForReflection = controlPoint2;
            C(controlPoint1, controlPoint2, endPoint);
        }

        void IPathSyntaxVisitor.T(in CommandContext context, Point endPoint)
        {
            char command = context.Command;
            endPoint = MakeAbsoluteEndPoint(in command, in endPoint);
            if (AreTooClose(lastPoint, endPoint)) return;

            // The control point is reflected only after a Q or a T. Otherwise it is the current
            // point, which makes the curve a straight line.
            Point controlPoint = currentPathCommand == 'Q' ? Reflect() : lastPoint;

            currentPathCommand = 'Q';
            pointUsedForReflection = controlPoint;
            Q(controlPoint, endPoint);
        }

        void IPathSyntaxVisitor.A(in CommandContext context, Size size, double rotationAngle, bool isLargeArc, bool isClockwise, Point endPoint)
        {
            // Arcs are never filtered by the threshold.
            currentPathCommand = 'A';
            char command = context.Command;
            endPoint = MakeAbsoluteEndPoint(in command, in endPoint);
            A(size, rotationAngle, isLargeArc, isClockwise, endPoint);
        }

        void IPathSyntaxVisitor.Z(in CommandContext context)
        {
            currentPathCommand = 'Z';
            Z();
        }

        void IPathSyntaxVisitor.Complete()
        {
            Complete();
        }

        #region Drawing helpers
        /// <summary>
        /// Checks if two points are close enough.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private bool AreTooClose(Point point1, Point point2)
        {
            return (point1 - point2).Length < tooCloseThreshold;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private Point MakeAbsoluteEndPoint(in char command, in Point endPoint)
        {
            // A lowercase command adds the offset to the current pen position, and an uppercase
            // one is used as given.
            return char.IsUpper(command) ? endPoint : lastPoint + new Vector(endPoint.X, endPoint.Y);
        }
        #endregion

        private Point LastPoint
        {
            get => lastPoint;
            // Every assignment is recorded, so AllPoints can hold duplicates when the pen comes
            // back to a point.
            set
            {
                lastPoint = value;
                AllPoints.Add(value);
            }
        }
    }
}
