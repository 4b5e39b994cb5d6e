/*
 * Property checker that clamps double values into the Minimum to Maximun range and passes any
 * other value through unchanged.
 */
using System;

namespace Sytazo.Storage
{
    [AttributeUsage(AttributeTargets.Property)]
    public class DoubleRangeCheckerAttribute : SaveInfoMemberCheckerAttribute
    {
        public double Minimum { get; set; }
        public double Maximun { get; set; }

        public override object Check(object value)
        {
            if (!(value is double valueAsDouble))
            {
                return value;
            }

            // Example: with Minimum 0 and Maximun 10, 12.5 returns 10, -3 returns 0 and 4 returns
            // the original boxed value.
            if (valueAsDouble > Maximun)
            {
                return Maximun;
            }

            if (valueAsDouble < Minimum)
            {
                return Minimum;
            }

            return value;
        }
    }
}
