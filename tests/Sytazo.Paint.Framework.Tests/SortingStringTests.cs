/*
 * Checks SortingString as a sort key: numbers embedded in text compare by value, decimals still
 * work when the culture groups digits with a dot, differing text decides before any number, and
 * null and other types are handled.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using Sytazo.Paint.Framework;
using Xunit;

namespace Sytazo.Paint.Framework.Tests
{
    /// <summary>
    /// SortingString orders table cells when a column is sorted.
    /// </summary>
    public class SortingStringTests
    {
        [Fact]
        public void ColumnSortOrdersEmbeddedNumbersByValue()
        {
            var cells = new[] { "Row 10", "Row 2", "Row 1.5", "Row -3" };

            // By plain text "Row 10" would sort before "Row 2". By value -3 < 1.5 < 2 < 10.
            var sorted = cells.OrderBy(text => new SortingString(text)).ToArray();

            Assert.Equal(new[] { "Row -3", "Row 1.5", "Row 2", "Row 10" }, sorted);
        }

        [Fact]
        public void DecimalNumbersSortByValueWhereTheDotGroupsDigits()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // In de-DE the dot is the digit-group separator, yet "1.5" must still sort between 1
            // and 2. The finally block restores the thread's culture so other tests are
            // unaffected.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var sorted = new[] { "Row 10", "Row 1.5", "Row 2" }.OrderBy(text => new SortingString(text)).ToArray();

                Assert.Equal(new[] { "Row 1.5", "Row 2", "Row 10" }, sorted);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void TextDecidesWhenTheTextBeforeTheNumbersDiffers()
        {
            // The number comparison gives up at the first differing letter, so b1 and a2 fall
            // back to text order.
            Assert.True(new SortingString("b1").CompareTo(new SortingString("a2")) > 0);
            // With no numbers at all, ordinary text order applies.
            Assert.True(new SortingString("apple").CompareTo(new SortingString("banana")) < 0);
        }

        [Fact]
        public void NullSortsFirstAndOtherTypesAreRejected()
        {
            var value = new SortingString("x");

            // Any value compares greater than null, so nulls sort first, whether passed as object
            // or as SortingString.
            Assert.Equal(1, value.CompareTo((object)null));
            Assert.Equal(1, value.CompareTo((SortingString)null));
            // An object of another type is cast and throws InvalidCastException instead of being
            // compared.
            Assert.Throws<InvalidCastException>(() => value.CompareTo((object)"x"));
        }
    }
}
