/*
 * Reshapes an ink stroke into a brush-like stroke. The constructor resets every point's pressure
 * and gives the stroke a flattened, tilted elliptical tip. Add smooths each incoming point's
 * pressure through a sliding average, maps it into an inverted range, blends it with nearby points
 * and appends the result. When the stroke reaches 30 points or moves more than 30 units from its
 * first point, AdjustHead rewrites the leading points with a taper, at most once per instance.
 * Complete tapers the tail and applies the head taper to short strokes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Ink;
using System.Windows.Media;
using Sytazo.Linq;


namespace Sytazo.Paint.Inks.BrushPen_
{
    internal class BrushStrokeOptimizer
    {
        /// <summary>
        /// Weight given to the queue average when blending it with the raw pressure; the raw value
        /// gets the remaining 0.05.
        /// </summary>
        private const double p1 = 0.95;
        /// <summary>
        /// Point count (17) at which Add checks the stroke's direction and may re-tilt the tip.
        /// </summary>
        private const int p1point = 30-13;

        /// <summary>
        /// Used both as the point count and as the distance from the first point that trigger the
        /// head taper.
        /// </summary>
        private const int pn30 = 30;

        private const double pDivergence = 0.15;

        /// <summary>
        /// Exponent applied to the smoothed pressure before it is inverted.
        /// </summary>
        private const double p2 = 0.4;
        /// <summary>
        /// Acts as both the floor of the raised pressure and the numerator of the inversion.
        /// </summary>
        private const double pBottom = 0.3;
        private const int pQueueCount = 30;
        private const double p3 = 1.8;
        /// <summary>
        /// Number of trailing points AdjustRear works on; strokes shorter than this keep their
        /// tail.
        /// </summary>
        private const int p3Point = 20;
        /// <summary>
        /// Depth of the head taper: pressure falls from the full value toward half along the head.
        /// </summary>
        private const double p4 = 0.5;
        /// <summary>
        /// Multiplier on the stroke width that gives the neighbourhood radius in GetAdjoinPoints.
        /// </summary>
        private const double pi4 = 5;
        private const double v = 0.3;
        private const double tailRate = 100;
        private const float dIF = 0.2f;//初始值



        public BrushStrokeOptimizer(System.Windows.Ink.Stroke stroke)
        {
            Stroke = stroke;

            StylusPoint[] thisStrokePoints = Stroke.StylusPoints.ToArray();

            // Rebuilds each point from X and Y only, so every existing point starts at pressure
            // 0.2.
            Stroke.StylusPoints = new StylusPointCollection(thisStrokePoints.Select(x => new StylusPoint(x.X, x.Y, dIF)));
            Matrix matrix = new Matrix();
            matrix.Scale(0.5, 1);
            Random rd = new Random();
            // NextDouble is in [0,1), so the angle lies in (-60, -45] degrees; for example, 0.5
            // gives -52.5. The halving in X is applied before the rotation.
            matrix.Rotate(-45 + 15 * (rd.NextDouble() - 1));

            Stroke.DrawingAttributes.StylusTip = StylusTip.Ellipse;
            Stroke.DrawingAttributes.StylusTipTransform = matrix;
            // Halves the size and adds 3, so a width of 10 becomes 8.
            Stroke.DrawingAttributes.Width *= 0.5;
            Stroke.DrawingAttributes.Width += 3;
            Stroke.DrawingAttributes.Height *= 0.5;
            Stroke.DrawingAttributes.Height += 3;
        }

        public Stroke Stroke { get; private set; }

        /// <summary>
        /// Holds recent raw pressures for the sliding average; at most 29 remain after each Add.
        /// </summary>
        private readonly Queue<double> _jointPressureFactor = new Queue<double>();

        

        public IEnumerable<StylusPoint> Add(StylusPointCollection stylusPoints)
        {
            // ToArray forces every point through Add now and in order; a lazy Select would append
            // nothing until it was enumerated.
            return stylusPoints.Select(Add).ToArray();
        }

        public StylusPoint Add(StylusPoint stylusPoint)

        {
            double currentPressureFactor = stylusPoint.PressureFactor;
            Point start = stylusPoint.ToPoint();

            // The zero vector makes end equal start, so the point keeps its position.
            Vector stroke = new Vector();
            Point end = start + stroke;

            var jointPressureFactor = currentPressureFactor;
            _jointPressureFactor.Enqueue(jointPressureFactor);
            if (_jointPressureFactor.Count >= pQueueCount)
            {
                _jointPressureFactor.Dequeue();
            }


            jointPressureFactor = _jointPressureFactor.Average() * p1 + currentPressureFactor * (1 - p1);

            // Higher pressure gives a smaller factor. An input of 0.5 becomes 0.758^… ≈0.758, then
            // 0.3/0.758≈0.396, then 0.346, then ≈0.363. An input of 1 gives 0.2625. Results are
            // clamped to [0.05, 1].
            jointPressureFactor = Math.Pow(jointPressureFactor, p2);
            jointPressureFactor = Math.Max(jointPressureFactor, pBottom);
            jointPressureFactor = pBottom / jointPressureFactor;
            jointPressureFactor -= 0.05;
            jointPressureFactor *= 1.05;
            jointPressureFactor = Math.Min(jointPressureFactor, 1);
            jointPressureFactor = Math.Max(jointPressureFactor, 0.05);

            // Requires the stroke to hold at least one point.
            Vector approach = stylusPoint.ToPoint() - Stroke.StylusPoints[0].ToPoint();

            if (Stroke.StylusPoints.Count == pn30 || approach.Length > pn30)
            {
                AdjustHead(pn30, jointPressureFactor);
            }

            // A positive X with Y/X above 0.15 means the pen is heading right and, with WPF's
            // downward Y, descending.
            if (Stroke.StylusPoints.Count == p1point && (approach.X > 0) && (approach.Y / approach.X > pDivergence))
            {
                Matrix matrix = new Matrix();
                matrix.Scale(0.5, 1);
                matrix.Rotate(30);

                Stroke.DrawingAttributes.StylusTip = StylusTip.Ellipse;
                Stroke.DrawingAttributes.StylusTipTransform = matrix;
            }

            // The kept factor is the highest pressure among recent nearby points, but never below
            // the current factor.
            double jointPressureKeepFactor = jointPressureFactor;
            if (GetAdjoinPoints(stylusPoint).Any())
            {

                jointPressureKeepFactor = GetAdjoinPoints(stylusPoint).Max(x => x.PressureFactor);
                if (jointPressureKeepFactor < jointPressureFactor)
                    jointPressureKeepFactor = jointPressureFactor;
            }

            // The appended pressure is 70% current factor and 30% kept factor.
            stylusPoint = new StylusPoint(end.X, end.Y, (float)(jointPressureFactor * 0.7 + jointPressureKeepFactor * 0.3));

            Stroke.StylusPoints.Add(stylusPoint);
            return stylusPoint;
        }

        /// <summary>
        /// The tail is tapered first. The head taper runs here only for strokes under 30 points and
        /// is skipped if Add already applied it.
        /// </summary>
        public void Complete()
        {
            AdjustRear();

            if (Stroke.StylusPoints.Count < pn30)
            {
                AdjustHead(Stroke.StylusPoints.Count);
            }
        }

        private bool _adjusted = false;
        /// <summary>
        /// A NaN jointFactor, as passed by Complete, selects the fixed ratio 1.8.
        /// </summary>
        private void AdjustHead(int pointCount, double jointFactor = double.NaN)
        {
            if (_adjusted) return;
            _adjusted = true;
            // If the stroke already holds more points than requested, Take covers all of them.
            pointCount = Math.Max(pointCount, Stroke.StylusPoints.Count);

            var points = Stroke.StylusPoints.Take(pointCount).ToArray();
            var averagePressureFactor = points.Average(x => x.PressureFactor);

            double bottomFactor = -p4;

            bottomFactor += 1;



            // A NaN jointFactor propagates into ratio, so the check below replaces it.
            double ratio = jointFactor / averagePressureFactor / bottomFactor;
            if (double.IsNaN(jointFactor))
            {
                ratio = p3;
            }

            Stroke.StylusPoints.Add(new StylusPointCollection(points.Select((p, i) =>
            {
                // Runs from 1 at i=0 toward 0.5. With an average of 0.2 and a ratio of 1.8, i=0
                // gives 0.36 and i=15 of 30 gives 0.27; the value is capped at 1.
                double factor = (double)i / pointCount * p4;

                factor = -factor;
                factor += 1;

                factor = factor * averagePressureFactor * ratio;
                factor = Math.Min(factor, 1);
                return new StylusPoint(p.X, p.Y, (float)factor);
            })));

            // The rewritten copies were appended after the existing points, and Remove now drops
            // the originals by value equality.
            foreach (StylusPoint stylusPoint in points)
            {
                Stroke.StylusPoints.Remove(stylusPoint);
            }
        }

        private void AdjustRear()
        {
            if (Stroke.StylusPoints.Count < p3Point) return;

            // Takes the newest 19 points, newest first.
            var points = Stroke.StylusPoints.ReverseAsEnumerable().Take(p3Point - 1).ToArray();
            List<StylusPoint> newPoints = new List<StylusPoint>();
            for (int i = 0; i < points.Length - 1; i++)
            {
                StylusPoint left = points[i];
                StylusPoint right = points[i + 1];

                // Inserting midpoints turns 19 points into 37.
                StylusPoint mid = new StylusPoint((left.X + right.X) / 2, (left.Y + right.Y) / 2, (left.PressureFactor + right.PressureFactor) / 2);
                newPoints.Add(left);
                newPoints.Add(mid);
            }
            newPoints.Add(points.Last());

            // The newest point gets pressure 0, and later indices grow toward about 0.95 of their
            // own pressure (36/19/2). The sequence is then reversed back to drawing order.
            var adjustPoints = newPoints.Select((p, i) => new StylusPoint(p.X, p.Y, (float)(p.PressureFactor * i / (p3Point - 1) / 2))).ReverseAsEnumerable();


            Stroke.StylusPoints.Add(new StylusPointCollection(adjustPoints));

            foreach (StylusPoint stylusPoint in points)
            {
                Stroke.StylusPoints.Remove(stylusPoint);
            }
        }


        private IEnumerable<StylusPoint> GetAdjoinPoints(StylusPoint stylusPoint)
        {
            double radius = pi4 * Stroke.DrawingAttributes.Width;

            // TakeWhile stops at the first point, walking back from the newest, that lies outside
            // the radius, so only the contiguous recent run counts. The sequence is lazy and is
            // re-walked on each enumeration.
            return Stroke.StylusPoints.ReverseAsEnumerable().TakeWhile(x => LengthBetween(x, stylusPoint) < radius);
        }

        private static double LengthBetween(StylusPoint leftPoint, StylusPoint rightPoint)
        {
            return (leftPoint.ToPoint() - rightPoint.ToPoint()).Length;
        }
    }
}
