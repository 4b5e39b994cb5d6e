/*
 * Holds numeric IDs, short tags and display names for five languages. GetLanguageId maps a tag or
 * a display name to its ID, and the new-kit recognizer adapter uses that ID to set the stroke
 * language before analysis.
 */
using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Paint.Shell
{
    public static class LanguageConstants
    {
        public const int SimplifiedChineseID = 2052;

        public const int TraditionalChineseID = 31747;

        public const int EnglishID = 2057;

        public const int FranceID = 1036;

        public const int KoreanID = 1042;

        public const string ChineseSimplifiedTag = "zh-CHS";

        public const string ChineseTraditionalTag = "zh-CHT";

        public const string EnglishTag = "en";

        public const string FranceTag = "fr";

        public const string KoreanTag = "ko";

        #region 语言显示

        /// <summary>
        /// GetLanguageId also matches these display names, so editing one changes which input
        /// strings map to that language's ID.
        /// </summary>
        public const string ChineseSimplified = "中文";

        public const string ChineseTraditional = "繁體中文";

        public const string English = "English";

        public const string France = "Langue française";

        public const string Korean = "ぬねそせ";

        #endregion 语言显示

        /// <summary>
        /// Accepts either a tag or a display name. Anything else, including null and the Simplified
        /// Chinese names, yields the Simplified Chinese ID.
        /// </summary>
        public static int GetLanguageId(string language)
        {
            // The default is set before the switch, so Simplified Chinese needs no case. For
            // example, "zh-CNS" matches nothing and returns 2052.
            int languageId = LanguageConstants.SimplifiedChineseID;
            // String cases compare exactly and case-sensitively, so "EN" or "en-US" match no case
            // and give the Simplified Chinese ID.
            switch (language)
            {
                case LanguageConstants.ChineseTraditional:
                case LanguageConstants.ChineseTraditionalTag:
                    languageId = LanguageConstants.TraditionalChineseID;
                    break;

                case LanguageConstants.France:
                case LanguageConstants.FranceTag:
                    languageId = LanguageConstants.FranceID;
                    break;

                case LanguageConstants.EnglishTag:
                case LanguageConstants.English:
                    languageId = LanguageConstants.EnglishID;
                    break;

                case LanguageConstants.Korean:
                case LanguageConstants.KoreanTag:
                    languageId = LanguageConstants.KoreanID;
                    break;
            }

            return languageId;
        }
    }
}
