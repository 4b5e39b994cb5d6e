/*
 * Extension checks of whether a timestamp lies less than a given span, or number of milliseconds,
 * before the current local time; a future timestamp gives a negative difference and counts as
 * within for any positive span.
 */
using System;

namespace Sytazo.Paint
{
    internal static class DateTimeExtensions
    {
        /// <summary>
        ///     确定指定的 <code>DateTime</code> 是否位于指定的时间间隔内。
        /// </summary>
        public static bool IsWithin(this DateTime dateTime, TimeSpan timeSpan)
        {
            return (DateTime.Now - dateTime) < timeSpan;
        }

        /// <summary>
        ///     确定指定的 <code>DateTime</code> 是否位于指定的时间间隔内。
        /// </summary>
        public static bool IsWithin(this DateTime dateTime, double milliseconds)
        {
            return (DateTime.Now - dateTime) < TimeSpan.FromMilliseconds(milliseconds);
        }
    }
}
