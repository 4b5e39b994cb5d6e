/*
 * One language pack: its culture plus a dictionary from key to displayed text.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Sytazo.Windows.TextEditorPlus.Culture
{
    internal interface ILanguage
    {
        CultureInfo Culture { get; }
        Dictionary<string, string> Language { get; }
    }
}
