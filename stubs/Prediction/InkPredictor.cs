// Stand-in for the ink prediction library (namespace Prediction) that Sytazo.Paint's predictor tip builders call;
// the library is not served by any registry. It predicts by carrying the pen's latest velocity forward in a
// straight line, no longer than the predict duration (in pixels) allows.
using System;

namespace Prediction
{
    public struct PointF
    {
        public PointF(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float x;

        public float y;
    }

    public class InkPredictor
    {
        /// <summary>Number of points in one prediction.</summary>
        private const int PredictedPointCount = 3;

        private double _predictDuration = 36;
        private PointF _lastPoint;
        private int _lastTimestamp;
        private bool _hasLastPoint;

        public void setPredictDuration(double predictDuration)
        {
            _predictDuration = predictDuration;
        }

        public void onPointStart(float x, float y, int timestamp, float pressure, float tiltX, float tiltY)
        {
            _lastPoint = new PointF(x, y);
            _lastTimestamp = timestamp;
            _hasLastPoint = true;
        }

        /// <summary>
        /// Returns the predicted points ahead of the pen, or null when there is no movement to follow.
        /// The prediction covers as far as the pen went since the last point, at most the predict duration.
        /// </summary>
        public PointF[] onPointMove(float x, float y, int timestamp, float pressure, float tiltX, float tiltY)
        {
            if (!_hasLastPoint || timestamp <= _lastTimestamp)
            {
                onPointStart(x, y, timestamp, pressure, tiltX, tiltY);
                return null;
            }

            double dx = x - _lastPoint.x;
            double dy = y - _lastPoint.y;
            double distance = Math.Sqrt(dx * dx + dy * dy);
            onPointStart(x, y, timestamp, pressure, tiltX, tiltY);
            if (distance < 1e-6)
            {
                return null;
            }

            double length = Math.Min(distance, _predictDuration);
            var points = new PointF[PredictedPointCount];
            for (int i = 0; i < PredictedPointCount; i++)
            {
                double step = length * (i + 1) / PredictedPointCount / distance;
                points[i] = new PointF((float) (x + dx * step), (float) (y + dy * step));
            }

            return points;
        }

        public void onPointEnd(float x, float y, int timestamp, float pressure, float tiltX, float tiltY)
        {
            _hasLastPoint = false;
        }
    }
}
