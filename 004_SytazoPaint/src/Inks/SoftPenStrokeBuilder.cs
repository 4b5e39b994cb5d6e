/*
 * Builds the soft-pen stroke point by point, thinning the newest point and restoring each earlier
 * point's pressure over the next eight additions, which tapers the end of the stroke.
 */
using System;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    ///     软笔中的点集合构造者。
    /// </summary>
    public class SoftPenStrokeBuilder
    {
        /// <summary>
        /// 在最近的点之前的点个数.
        /// </summary>
        public const int RearPointCount = 8;

        /// <summary>
        /// 第一个点作为组合笔迹的起始点时的压强因子.
        /// </summary>
        private const float FirstPointPressureFactor = 0.5f;

        /// <summary>
        /// 获取正在构建的笔记.
        /// </summary>
        public Stroke BuildingStroke { get; private set; }

        /// <summary>
        ///     添加一个新点。
        /// </summary>
        public StylusPoint AddPoint(StylusPoint stylusPoint)
        {
            if (BuildingStroke == null)
            {
                // The first call seeds the stroke with a copy of the point at pressure 0.5, so
                // that position appears twice. Index 0 is never revisited by the loop that
                // follows.
                BuildingStroke = CreateStroke(stylusPoint);
            }

            // 为了应对之前放大压力因子
            stylusPoint.PressureFactor /= Ratio(9);

            // 回溯之前8个点的压力因子
            for (int i = 1; i <= 8 && BuildingStroke.StylusPoints.Count - i >= 1; ++i)
            {
                // After k later points, a point's divisor is Ratio(9 - k): a pressure of 0.8
                // becomes 0.08, then 0.133, then 0.16, and after eight more points it is back to
                // 0.8, capped at 1.
                var p = BuildingStroke.StylusPoints[BuildingStroke.StylusPoints.Count - i];
                p.PressureFactor = Math.Min(p.PressureFactor / Ratio(9 - i) * Ratio(10 - i), 1.0f);
                BuildingStroke.StylusPoints[BuildingStroke.StylusPoints.Count - i] = p;
            }

            BuildingStroke.StylusPoints.Add(stylusPoint);

            return stylusPoint;
        }

        public Color StrokeColor { get; set; }

        public double StrokeThickness { get; set; }

        public DrawingAttributes DrawingAttributes { get; set; }

        private Stroke CreateStroke(StylusPoint point)
        {
            var newPoint = new StylusPoint(point.X, point.Y, FirstPointPressureFactor);
            var stylusPointCollection = new StylusPointCollection();
            stylusPointCollection.Add(newPoint);
            return new Stroke(stylusPointCollection, DrawingAttributes);
        }


        public bool FitToCurve { get; set; }

        /// <summary>
        /// Divisors by level are 1, 1.25, 1.5, 1.8, 2.3 and 2.9, then 5 and 6 for levels 7 and 8
        /// from level - 2, and 10 for level 9. AddPoint only uses levels 1 to 9.
        /// </summary>
        private float Ratio(int level)
        {
            if (level == 1)
                return 1;

            if (level == 2)
                return 1.25f;

            if (level == 3)
                return 1.5f;

            if (level == 4)
                return 1.8f;

            if (level == 5)
                return 2.3f;

            if (level == 6)
                return 2.9f;

            if (level == 9)
                return 10;

            return level - 2.00f;
        }
    }
}
