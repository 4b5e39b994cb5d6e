/*
 * Checks Lang lookups with the current culture set to en-US. Neither source has en-US entries, so
 * every text comes through the parent culture "en". A source added later overrides an earlier one
 * for the same key, and a key found only in the earlier source is still found. A key found nowhere
 * makes TryGet return false with null, while Get returns the key itself. The saved culture is
 * restored in finally.
 */
using System.Collections.Generic;
using System.Globalization;
using Sytazo.Windows.Localization;
using Xunit;

namespace Sytazo.Windows.Tests
{
    public class LocalizationTests
    {
        [Fact]
        public void TextsComeFromTheLatestSourceThenTheParentLanguage()
        {
            var saved = Lang.Current;
            try
            {
                Lang.Current = CultureInfo.GetCultureInfo("en-US");
                Lang.Sources.Add(new DictionaryLanguageSource
                {
                    [CultureInfo.GetCultureInfo("en")] = new Dictionary<string, string> { ["Lang.Test.Ok"] = "OK", ["Lang.Test.Only"] = "parent" },
                });
                Lang.Sources.Add(new DictionaryLanguageSource
                {
                    [CultureInfo.GetCultureInfo("en")] = new Dictionary<string, string> { ["Lang.Test.Ok"] = "Okay" },
                });

                // Both sources define this key; the value from the source added second wins.
                Assert.Equal("Okay", Lang.Get("Lang.Test.Ok"));
                Assert.Equal("parent", Sytazo.Windows.Lang.Get("Lang.Test.Only"));
                Assert.False(Lang.TryGet("Lang.Test.Missing", out var missing));
                Assert.Null(missing);
                Assert.Equal("Lang.Test.Missing", Lang.Get("Lang.Test.Missing"));
            }
            finally
            {
                Lang.Current = saved;
            }
        }
    }
}
