/*
 * Extends the hard-pen stroke tip builder with an InkPredictor that extrapolates points ahead of
 * the pen. InitPredictorStart feeds the predictor the first point of a stroke. AddPoint passes
 * each timestamped point on, through onPointEnd for the lift point and onPointMove for the others.
 * It keeps the predicted points as a separate tip collection, which StrokeTipCollection appends
 * after the base tip. Each AddPoint first clears the previous prediction, so a prediction lasts
 * only until the next point.
 */
using static Sytazo.Paint.Inks.DynamicRenderer;
using System.Linq;
using Prediction;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Ink.InkPredictors.DynamicRenderers
{
    public class HardPenPredictorInkStrokeTipBuilder :
        HardPenInkStrokeTipBuilder, IPredictorInkStrokeTipBuilder
    {
        private readonly InkPredictor _predictor;

        /// <summary>
        /// Predicted points from the latest move, drawn after the real tip.
        /// </summary>
        private System.Windows.Input.StylusPointCollection _tipPointCollection;

        public bool IsUpPoint { get; set; }

        public HardPenPredictorInkStrokeTipBuilder(double predictDuration)
        {
            _predictor = new InkPredictor();
            _predictor.setPredictDuration(predictDuration);
        }

        public override System.Windows.Input.StylusPointCollection AddPoint(
            System.Windows.Input.StylusPoint stylusPoint, int timestamp = -1)
        {
            // Cleared before anything else so that a point with no new prediction shows no
            // extrapolated points.
            _tipPointCollection?.Clear();

            var result = base.AddPoint(stylusPoint, timestamp);

            // Only timestamped points reach the predictor. The renderer passes -1 for all but the
            // last point of a packet.
            if (timestamp != -1)
            {
                if (IsUpPoint)
                {
                    _predictor.onPointEnd((float) stylusPoint.X, (float) stylusPoint.Y, timestamp, 1, 0f, 0f);
                }
                else
                {
                    PointF[] points =
                        _predictor.onPointMove((float) stylusPoint.X, (float) stylusPoint.Y, timestamp, 1, 0f, 0f);


                    // A null result means no prediction, and the tip stays cleared.
                    if (points != null)
                    {
                        _tipPointCollection = new System.Windows.Input.StylusPointCollection(stylusPoint.Description);

                        foreach (var point in points)
                        {
                            // Copying the real point keeps its description and other values. Only
                            // the position changes, and pressure is halved, so 0.8 becomes 0.4.
                            System.Windows.Input.StylusPoint point1 = stylusPoint;
                            point1.X = point.x;
                            point1.Y = point.y;
                            point1.PressureFactor /= 2;
                            _tipPointCollection.Add(point1);
                        }
                    }
                }
            }

            return result;
        }

        public override System.Windows.Input.StylusPointCollection StrokeTipCollection
        {
            get
            {
                var result = base.StrokeTipCollection;
                if (_tipPointCollection != null)
                {
                    result.Add(_tipPointCollection);
                }

                return result;
            }
        }

        public void InitPredictorStart(StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            // Seeds the predictor with the last point of the first packet and that packet's
            // timestamp. Last throws if the packet has no points.
            var nowPosition = stylusPointCollectionInfo.StylusPlugInCollection.Last();
            var timestamp = stylusPointCollectionInfo.Timestamp;
            _predictor.onPointStart((float) nowPosition.X, (float) nowPosition.Y,
                timestamp, 1, 0f, 0f);
        }
    }
}
