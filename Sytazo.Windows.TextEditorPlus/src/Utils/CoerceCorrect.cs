using System;

namespace Sytazo.Windows.TextEditorPlus.Utils
{
    /// <summary>
    /// The coerceCorrect extensions.
    /// </summary>
    public static class CoerceCorrect
    {
        /// <summary>
        /// Values the bounded between the minimum and maximum.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="minimum">The minimum.</param>
        /// <param name="maximum">The maximum.</param>
        public static int CoerceValue(this int value, int minimum, int maximum)
        {
            // Applies the maximum first and then the minimum, so if minimum is greater than
            // maximum the result is always minimum. For example, 15 clamped to 0..10 gives 10.
            return Math.Max(Math.Min(value, maximum), minimum);
        }

        /// <summary>
        /// Values the bounded between the minimum and maximum.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="minimum">The minimum.</param>
        /// <param name="maximum">The maximum.</param>
        public static double CoerceValue(this double value, double minimum, double maximum)
        {
            // Same order as the int overload. A NaN value stays NaN, because Math.Min and Math.Max
            // pass NaN through.
            return Math.Max(Math.Min(value, maximum), minimum);
        }
    }
}
