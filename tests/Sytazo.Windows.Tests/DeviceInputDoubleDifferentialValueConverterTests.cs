/*
 * Checks that the converter reads and writes its comma-separated markup independently of the
 * thread's culture. Each conversion runs while CurrentCulture is de-DE, a culture whose decimal
 * mark is a comma, and the old culture is put back afterwards.
 */
using System;
using System.Globalization;
using System.Threading;
using Sytazo.Windows.Input;
using Xunit;

namespace Sytazo.Windows.Tests
{
    /// <summary>
    /// Markup values are written with a period as decimal mark and commas between the parts, whatever the
    /// thread's culture is.
    /// </summary>
    public class DeviceInputDoubleDifferentialValueConverterTests
    {
        /// <summary>
        /// Sets the culture, runs the action and restores the old culture in finally, so a throwing
        /// conversion cannot leave de-DE set on this thread for later tests.
        /// </summary>
        private static T UnderCulture<T>(string name, Func<T> action)
        {
            var old = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(name);
            try
            {
                return action();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = old;
            }
        }

        [Fact]
        public void MarkupWithAPeriodIsReadAsADecimalUnderAGermanCulture()
        {
            var converter = new DeviceInputDoubleDifferentialValueConverter();

            // The culture argument is invariant but the thread culture is German, so "1.5,16,4"
            // must still split into exactly three parts: Mouse 1.5, Touch 16 and Stylus 4.
            var value = UnderCulture("de-DE", () => (DeviceInputDoubleDifferentialValue)converter.ConvertFrom(null, CultureInfo.InvariantCulture, "1.5,16,4"));

            Assert.Equal(1.5, value.Mouse);
            Assert.Equal(16, value.Touch);
            Assert.Equal(4, value.Stylus);
        }

        [Fact]
        public void AFractionalValueRoundTripsUnderAGermanCulture()
        {
            var converter = new DeviceInputDoubleDifferentialValueConverter();

            // Both calls get a null culture, so only the thread culture could affect them; the
            // fractions 1.5 and 4.25 must come back unchanged after writing and reading.
            var value = UnderCulture("de-DE", () => (DeviceInputDoubleDifferentialValue)converter.ConvertFrom(null, null,
                (string)converter.ConvertTo(null, null, new DeviceInputDoubleDifferentialValue(1.5, 16, 4.25), typeof(string))));

            Assert.Equal(1.5, value.Mouse);
            Assert.Equal(16, value.Touch);
            Assert.Equal(4.25, value.Stylus);
        }
    }
}
