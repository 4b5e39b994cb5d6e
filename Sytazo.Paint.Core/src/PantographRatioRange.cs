/*
 * Clamps a ratio between Min and Max; a NaN bound leaves that side open.
 */
using System;

namespace Sytazo.Paint
{
    public struct PantographRatioRange
    {
        public double Max;
        public double Min;

        public PantographRatioRange(double min, double max)
        {
            Min = min;
            Max = max;
        }

        public double EnsureRatioIsInRange(double ratio)
        {
            if (!Double.IsNaN(Min))
            {
                ratio = Math.Max(ratio, Min);
            }
            if (!Double.IsNaN(Max))
            {
                // Max is applied last, so it wins when Min exceeds Max: Min 2 and Max 1 give 1.
                ratio = Math.Min(ratio, Max);
            }
            return ratio;
        }
    }
}
