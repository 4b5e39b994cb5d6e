/*
 * Property checker that clamps int values into the Minimum to Maximun range and passes any other
 * value through unchanged.
 */
using System;

namespace Sytazo.Storage
{
    [AttributeUsage(AttributeTargets.Property)]
    public class IntRangeCheckerAttribute : SaveInfoMemberCheckerAttribute
    {
        public int Minimum { get; set; }
        public int Maximun { get; set; }

        public override object Check(object value)
        {
            if (!(value is int valueAsInt))
            {
                return value;
            }

            // Example: with Minimum 1 and Maximun 100, 250 returns 100, 0 returns 1 and 50 returns
            // the original boxed value.
            if (valueAsInt > Maximun)
            {
                return Maximun;
            }

            if (valueAsInt < Minimum)
            {
                return Minimum;
            }

            return value;
        }
    }
}
