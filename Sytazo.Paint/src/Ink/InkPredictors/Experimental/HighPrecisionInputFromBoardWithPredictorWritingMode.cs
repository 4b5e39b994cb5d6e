/*
 * Swaps the board writing mode's dynamic renderer for one whose tip builder, while prediction is
 * enabled, extrapolates where the pen is heading and draws those points on the stroke tip. On each
 * Redraw the builder copies the current tip points into a buffer it reuses, adds predicted points
 * to that copy and hands it to the building stroke's tip visual. The real tip collection therefore
 * never holds predicted points, and each frame replaces the last prediction. The on switch, point
 * count and time step are static, shared by all instances and read on every redraw.
 */
using Sytazo.Paint.Inks;
using Sytazo.Paint.Inks.HighPrecision;
using Sytazo.Paint.Inks.HighPrecision.Inking;
using System;
using System.Linq;
using System.Windows.Input;
using Sytazo.Diagnostics.Annotations;
using static Sytazo.Paint.Inks.DynamicRenderer;
using Sytazo.Paint.Inks.Visual_;

namespace Sytazo.Paint.Ink.InkPredictors.Experimental
{
    internal class HighPrecisionInputFromBoardWithPredictorWritingMode : HighPrecisionInputFromBoardWritingMode
    {
        /// <summary>
        /// Passes the mode both as the canvas source and as the writing mode its base works with.
        /// </summary>
        private class PredictorDynamicRenderer : DynamicPressureFactorDynamicRenderer
        {
            private readonly HighPrecisionInputFromBoardWithPredictorWritingMode _mode;

            public PredictorDynamicRenderer(HighPrecisionInputFromBoardWithPredictorWritingMode mode) : base(
                mode.InkCanvas, mode)
            {
                _mode = mode;
            }

            /// <summary>
            /// Each call makes a new builder, so its buffer and timestamp list start empty rather
            /// than carrying over.
            /// </summary>
            public override InkStrokeTipBuilder GetInkStrokeTipBuilder()
            {
                return new PredictorInkStrokeTipBuilder(_mode);
            }

            private class PredictorInkStrokeTipBuilder : DynamicPressureFactorInkStrokeTipBuilder
            {
                /// <summary>
                /// 存储下一个stylusPoints，用于绘制给轨迹主体过渡的笔锋。
                /// </summary>
                [CanBeNull] private StylusPointCollection _nextStylusPoints;

                private readonly System.Collections.Generic.List<int> _predictTimestamps = new();
                public PredictorInkStrokeTipBuilder(DynamicPressureFactorInputFromBoardWritingMode softInputFromBoardWritingMode) : base(softInputFromBoardWritingMode)
                {

                }

                public override void Redraw()
                {
                    // With prediction off, only the base redraw runs and no predicted tip is drawn.
                    if (!EnablePredicted)
                    {
                        base.Redraw();
                        return;
                    }

                    // The buffer is made once and then refilled, so predicted points from the last
                    // frame never build up.
                    if (_nextStylusPoints == null)
                    {
                        _nextStylusPoints = StrokeTipCollection.Clone();
                    }
                    else
                    {
                        _nextStylusPoints.Clear();
                        foreach (var stylusPoint in StrokeTipCollection)
                        {
                            _nextStylusPoints.Add(stylusPoint);
                        }
                    }

                    // Predicted points go into the copy only, so StrokeTipCollection itself keeps
                    // just the real points.
                    var localStylusPoints = _nextStylusPoints;
                    BuildPredictedStylusPoint(localStylusPoints);
                    StrokeTipVisual.Redraw(localStylusPoints);
                }

                /// <summary>
                /// The stroke being built doubles as the visual that draws the tip.
                /// </summary>
                private StrokeTipVisual StrokeTipVisual => BuildingStroke;

                /// <summary>
                /// Appends extrapolated points to the tip from the average speed and acceleration
                /// of its last 5 points, using constant acceleration: x + v·t + a·t²/2.
                /// </summary>
                private void BuildPredictedStylusPoint(StylusPointCollection strokeTipCollection)
                {
                    var timestamp = Environment.TickCount;
                    _predictTimestamps.Add(timestamp);
                    const int averageCount = 5;
                    // The static settings are read once here, so one prediction uses a single set
                    // of values.
                    var numberOfPredictPoint = NumberOfPredictPoint;
                    var predictDeltaTime = PredictDeltaTime;
                    // Keeps only the latest 5 timestamps; they are stored but the maths does not
                    // use them.
                    while (_predictTimestamps.Count > averageCount)
                    {
                        _predictTimestamps.RemoveAt(0);
                    }

                    // Takes the last five points: with eight points it skips three, and with four
                    // it keeps all four and stops below.
                    var recentPoints = strokeTipCollection.Skip(Math.Max(0, strokeTipCollection.Count - averageCount)).ToList();
                    // With fewer than 5 real points nothing is predicted.
                    if (recentPoints.Count < averageCount)
                    {
                        return;
                    }

                    // Three slots, one per run of three consecutive points; with five points the
                    // runs start at indexes 0, 1 and 2.
                    var speedXList = new double[averageCount - 2];
                    var speedYList = new double[averageCount - 2];
                    var accelerateXList = new double[averageCount - 2];
                    var accelerateYList = new double[averageCount - 2];

                    // point and point2 slide forward one place per loop, so each run shares two
                    // points with the one before it.
                    var point = recentPoints[0];
                    var point2 = recentPoints[1];

                    for (int i = 2; i < averageCount; i++)
                    {
                        var point3 = recentPoints[i];
                        var speedX = (point3.X - point.X);
                        var speedY = (point3.Y - point.Y);
                        // Central difference over two steps of predictDeltaTime, e.g. X 0 then 4
                        // with dt 2 gives 4/(2·2) = 1.
                        speedX /= (2.0 * predictDeltaTime);
                        speedY /= (2.0 * predictDeltaTime);

                        // Second difference, e.g. X 0, 1, 4 with dt 2 gives (4 − 2 + 0)/4 = 0.5.
                        var accelerateX = (point3.X - 2.0 * point2.X + point.X) / (predictDeltaTime * predictDeltaTime);
                        var accelerateY = (point3.Y - 2.0 * point2.Y + point.Y) / (predictDeltaTime * predictDeltaTime);

                        speedXList[i - 2] = speedX;
                        speedYList[i - 2] = speedY;
                        accelerateXList[i - 2] = accelerateX;
                        accelerateYList[i - 2] = accelerateY;

                        point = point2;
                        point2 = point3;
                    }

                    // Plain means of the three estimates, each with equal weight.
                    var speedXAvg = speedXList.Sum() / (averageCount - 2);
                    var speedYAvg = speedYList.Sum() / (averageCount - 2);
                    var accelerateXAvg = accelerateXList.Sum() / (averageCount - 2);
                    var accelerateYAvg = accelerateYList.Sum() / (averageCount - 2);

                    var lastPoint = recentPoints.LastOrDefault();
                    // Starts at 1, so NumberOfPredictPoint − 1 points are added; a value of 1 or
                    // less adds none.
                    for (int i = 1; i < numberOfPredictPoint; i++)
                    {
                        // StylusPoint is a struct, so each new point copies the last real point's
                        // pressure and other values, and only X and Y change.
                        StylusPoint newPoint = lastPoint;
                        // With mean speed 1, mean acceleration 0.5 and step 2, i = 1 gives t = 2
                        // and X = last + 2 + 0.5·4/2 = last + 3.
                        var t = predictDeltaTime * i;
                        newPoint.X = lastPoint.X + (speedXAvg * t) + (accelerateXAvg * (t * t) / 2.0);
                        newPoint.Y = lastPoint.Y + (speedYAvg * t) + (accelerateYAvg * (t * t) / 2.0);
                        strokeTipCollection.Add(newPoint);
                    }
                }
            }
        }

        /// <summary>
        /// The renderer reads its canvas from the mode's InkCanvas.
        /// </summary>
        protected override HardPenInputFromBoardDynamicRenderer GetDynamicRenderer(InkCanvas inkCanvas)
        {
            return new PredictorDynamicRenderer(this);
        }


        /// <summary>
        /// Static, so these settings are shared by every instance of this mode.
        /// </summary>
        private static bool _enablePredicted;

        /// <summary>
        /// False by default, so Redraw skips prediction until this is set.
        /// </summary>
        public static bool EnablePredicted
        {
            get => _enablePredicted;
            set => _enablePredicted = value;
        }

        /// <summary>
        /// The default of 10 adds nine predicted points per redraw.
        /// </summary>
        private static int _numberOfPredictPoint = 10;

        public static int NumberOfPredictPoint
        {
            get => _numberOfPredictPoint;
            set => _numberOfPredictPoint = value;
        }

        /// <summary>
        /// Predicted positions do not depend on this value: speed divides by 2·dt while t
        /// multiplies by dt, and acceleration divides by dt² while t² multiplies by dt². A value of
        /// 0 turns those divisions into NaN or infinity.
        /// </summary>
        private static double _predictDeltaTime = 2.0;

        public static double PredictDeltaTime
        {
            get => _predictDeltaTime;
            set => _predictDeltaTime = value;
        }
    }
}
