/*
 * Base for language packs: stores the culture and caches the dictionary produced by the subclass's
 * Read.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Sytazo.Windows.TextEditorPlus.Culture
{
    internal abstract class TextLanguage : ILanguage
    {
        public CultureInfo Culture { get; }

        /// <summary>
        /// Only the first access calls Read; later accesses return the same dictionary instance, so
        /// changes made to it persist.
        /// </summary>
        public Dictionary<string, string> Language => _language ?? (_language = Read());

        private Dictionary<string, string> _language;

        protected abstract Dictionary<string, string> Read();

        protected TextLanguage(CultureInfo culture)
        {
            Culture = culture;
        }
    }
}
