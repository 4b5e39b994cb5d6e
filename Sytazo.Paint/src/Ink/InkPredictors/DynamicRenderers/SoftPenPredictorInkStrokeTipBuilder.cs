/*
 * Extends the soft-pen tip builder so that timestamped points are also fed to an InkPredictor, and
 * the points it predicts are appended to the stroke tip. InitPredictorStart has to run first so
 * the predictor sees onPointStart before any onPointMove. Setting IsUpPoint to true before the
 * last AddPoint routes that point to onPointEnd instead. Predictions are dropped on every
 * AddPoint, so the tip only ever carries the forecast from the latest move.
 */
using System.Linq;
using System.Windows.Input;
using Sytazo.Paint.Inks;
using static Sytazo.Paint.Inks.DynamicRenderer;
using Prediction;

namespace Sytazo.Paint.Ink.InkPredictors.DynamicRenderers
{
    public class SoftPenPredictorInkStrokeTipBuilder : SoftPenInkStrokeTipBuilder, IPredictorInkStrokeTipBuilder
    {
        public SoftPenPredictorInkStrokeTipBuilder(double predictDuration)
        {
            _inkPredictor = new InkPredictor();
            _inkPredictor.setPredictDuration(predictDuration);
        }

        public bool IsUpPoint
        {
            get => _isUpPoint;
            set => _isUpPoint = value;
        }

        /// <summary>
        /// A point added with the default timestamp of -1 still reaches the base builder, but the
        /// predictor never sees it and the earlier prediction stays cleared.
        /// </summary>
        public override StylusPointCollection AddPoint(StylusPoint stylusPoint, int timestamp = -1)
        {
            // The null check covers calls made before any prediction exists.
            _predictStylusPointCollection?.Clear();
            var stylusPointCollection = base.AddPoint(stylusPoint, timestamp);
            if (timestamp != -1)
            {
                if (IsUpPoint)
                {
                    _inkPredictor.onPointEnd((float) stylusPoint.X, (float) stylusPoint.Y, timestamp, 1.0f, 0.0f, 0.0f);
                }
                else
                {
                    PointF[] vector = _inkPredictor.onPointMove((float) stylusPoint.X, (float) stylusPoint.Y, timestamp,
                        1.0f, 0.0f, 0.0f);
                    if (vector != null)
                    {
                        _predictStylusPointCollection = new StylusPointCollection(stylusPoint.Description);
                        for (int i = 0; i < vector.Length; i++)
                        {
                            var pointF = vector[i];
                            // StylusPoint is a struct, so this copy keeps the real point's
                            // description and other values, and only position and pressure change.
                            var currstyluspoint = stylusPoint;
                            currstyluspoint.X = pointF.x;
                            currstyluspoint.Y = pointF.y;
                            // The index shifts the divisor: point 0 uses Ratio(10), point 1
                            // Ratio(11), and so on.
                            currstyluspoint.PressureFactor /= Ratio(8 + i + 2);
                            _predictStylusPointCollection.Add(currstyluspoint);
                        }
                    }
                }
            }
            return stylusPointCollection;
        }

        public override StylusPointCollection StrokeTipCollection
        {
            get
            {
                StylusPointCollection stylusPointCollection = base.StrokeTipCollection;
                if (_predictStylusPointCollection != null)
                {
                    // Predicted points go after the base tip points.
                    stylusPointCollection.Add(_predictStylusPointCollection);
                }
                return stylusPointCollection;
            }
        }

        private bool _isUpPoint = false;
        private readonly InkPredictor _inkPredictor;
        private StylusPointCollection _predictStylusPointCollection;

        public void InitPredictorStart(StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            // The stroke starts from the last collected point. Last throws if the collection is
            // empty.
            var stylusPoint = stylusPointCollectionInfo.StylusPlugInCollection.Last();
            var timestamp = stylusPointCollectionInfo.Timestamp;
            _inkPredictor.onPointStart((float)stylusPoint.X, (float)stylusPoint.Y, timestamp, 1.0f, 0.0f, 0.0f);
        }
    }
}
