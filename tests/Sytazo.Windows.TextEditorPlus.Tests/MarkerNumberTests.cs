/*
 * Checks MarkerFactory.FormatAutoNumber for each numbering scheme, including the letter, Roman,
 * circled and East Asian forms.
 */
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Utils;
using Xunit;

namespace Sytazo.Windows.TextEditorPlus.Tests
{
    public class MarkerNumberTests
    {
        [Theory]
        [InlineData(AutoNumberType.ArabicPeriod, 12, "12.")]
        [InlineData(AutoNumberType.ArabicParenBoth, 3, "(3)")]
        [InlineData(AutoNumberType.AlphaUcPeriod, 28, "BB.")]
        [InlineData(AutoNumberType.AlphaLcParenR, 1, "a)")]
        [InlineData(AutoNumberType.RomanUcPeriod, 1994, "MCMXCIV.")]
        [InlineData(AutoNumberType.CircleNumDbPlain, 20, "⑳")]
        [InlineData(AutoNumberType.CircleNumDbPlain, 21, "(21)")]
        [InlineData(AutoNumberType.Ea1JpnChsDbPeriod, 21, "二十一．")]
        [InlineData(AutoNumberType.Nil, 5, "")]
        public void FormatAutoNumber_WritesTheNumberInTheMarkersScheme(AutoNumberType type, int number, string expected)
        {
            // 28 gives "BB." because letters double after Z (27 is AA). Circled numbers stop at
            // 20, so 21 falls back to "(21)". Nil always yields an empty string.
            Assert.Equal(expected, MarkerFactory.FormatAutoNumber(type, number));
        }
    }
}
