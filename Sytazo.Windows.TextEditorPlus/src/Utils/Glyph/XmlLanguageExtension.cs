using System;
using System.Globalization;
using System.Windows.Markup;

namespace Sytazo.Windows.TextEditorPlus.Utils.Glyph {
    public static class XmlLanguageExtension {
        /// <summary>
        /// Caps how many parent cultures are tried, so a parent chain that never settles cannot
        /// loop forever.
        /// </summary>
        private const int RetryCount = 32;

        /// <summary>
        /// A null language matches every culture. Otherwise a null culture never matches.
        /// </summary>
        public static bool MatchCulture(this XmlLanguage language, CultureInfo culture) {
            if (language == null) {
                return true;
            }

            return culture != null && language.RangeIncludes(culture);
        }

        /// <summary>
        /// Ignores case and needs the tag to end at a subtag boundary. For example "en" matches
        /// "en-US" and "en" but not "eng", and an empty tag matches anything.
        /// </summary>
        private static bool IsPrefixOf(this XmlLanguage language, string longTag) {
            string ieftTag = language.IetfLanguageTag;
            if (!longTag.StartsWith(ieftTag,
                StringComparison.OrdinalIgnoreCase)) {
                return false;
            }

            return ieftTag.Length == 0 ||
                ieftTag.Length == longTag.Length ||
                longTag[ieftTag.Length] == '-';
        }

        /// <summary>Check whether the XmlLanguage accepts the given culture.</summary>
        internal static bool RangeIncludes(this XmlLanguage language, CultureInfo culture) {
            if (culture == null) {
                throw new ArgumentNullException(nameof(culture));
            }

            // Tries the culture, then each parent in turn, for example "en-US" then "en". The
            // search stops before reaching the invariant culture.
            for (int n = 0; n < RetryCount; ++n) {
                if (language.IsPrefixOf(culture.IetfLanguageTag)) {
                    return true;
                }

                CultureInfo next = culture.Parent;
                if (next == null ||
                    Equals(next,
                        CultureInfo.InvariantCulture) ||
                    next == culture) {
                    // Stop searching upward if we hit a root thread,
                    // user has installed a weird culture, GetNeutralCulture has failed,
                    // or we get ourselves into some kind of loop where parentCulture does not
                    // stabilize on the invariant culture.
                    break;
                }

                culture = next;
            }

            return false;
        }
    }
}
