using System;

namespace Sytazo.Paint.Selectors
{
    static class DoubleUtil
    {
        /// <summary>
        /// The smallest positive double, so the tolerance is only a few subnormal steps and
        /// AreClose is close to exact equality.
        /// </summary>
        internal const double DoubleEpsilon = 5e-324;// 将非规格化数看成0
        public static bool AreClose(double value1, double value2)
        {
            // Checked first so that equal infinities count as close, where subtracting them would
            // give NaN.
            if (value1.Equals(value2))
            {
                return true;
            }
            // The 10.0 keeps the tolerance above zero when both values are 0.
            double eps = (Math.Abs(value1) + Math.Abs(value2) + 10.0) * DoubleEpsilon;
            double delta = value1 - value2;
            return (-eps < delta) && (eps > delta);
        }

        /// <summary>
        /// This method returns true if value1 is greater than value2 or if value1 ~ value2
        /// </summary>
        /// <param name="value1"></param>
        /// <param name="value2"></param>
        /// <returns></returns>
        public static bool GreaterThanOrClose(double value1, double value2)
        {
            return (value1 > value2) || AreClose(value1, value2); //当value1和value2非常接近时，近似认为相等
        }

        /// <summary>
        /// This method returns true if value1 is less than value2 or if value1 ~ value2
        /// </summary>
        /// <param name="value1"></param>
        /// <param name="value2"></param>
        /// <returns></returns>
        public static bool LessThanOrClose(double value1, double value2)
        {
            return (value1 < value2) || AreClose(value1, value2);
        }

    }
}
