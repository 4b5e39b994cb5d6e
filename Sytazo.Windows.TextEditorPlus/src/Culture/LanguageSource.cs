/*
 * Gives the localization library the built-in Simplified Chinese, Traditional Chinese and English
 * packs, both as a list of languages and as a dictionary per culture.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Sytazo.Windows.Localization;

namespace Sytazo.Windows.TextEditorPlus.Culture
{
    public class LanguageSource : ILanguageSource, ILanguageReader
    {
        private readonly ILanguage[] _languages =
        {
            new ZhCHSLanguage(),
            new ZhCHTLanguage(),
            new EnUSLanguage()
        };

        public IEnumerable<Language> GetLanguages()
        {
            // Each Language names this object as its reader, so its strings are later loaded
            // through Read with that culture.
            return _languages.Select(temp => new Language(temp.Culture, this));
        }

        public Dictionary<string, string> Read(CultureInfo culture)
        {
            // Matches by exact culture name; a culture with no matching pack gives null rather
            // than a fallback.
            return _languages.FirstOrDefault(temp => Equals(temp.Culture.Name, culture.Name))?.Language;
        }
    }
}
