/*
 * Converts between the editor's FontName and the stored FontFamily record, which keeps the font
 * source string and, when present, the rendering family's BaseUri. On the way back, sources
 * beginning with "pack:" are rebuilt as WPF font families, using the stored BaseUri when it is
 * set. All other names go straight to FontName.
 */
using System;
using Sytazo.Storage.Standard;
using Sytazo.Windows.TextEditorPlus.Api;

namespace Sytazo.Windows.TextEditorPlus.Utils
{
    public static class FontNameSaveInfoExtensions
    {
        public static FontFamily ToSaveInfo(this FontName fontName)
        {
            return new FontFamily
            {
                Source = fontName.ToString(),
                BaseUri = fontName.GetRenderingFontFamily().BaseUri?.ToString(),
            };
        }

        public static FontName ToFontName(this FontFamily fontFamily)
        {
            var source = fontFamily.ToString();
            if (source.StartsWith("pack:"))
            {
                if (!string.IsNullOrEmpty(fontFamily.BaseUri))
                {
                    // The base URI lets the pack source resolve against the location the font was
                    // loaded from.
                    return new FontName(new System.Windows.Media.FontFamily(new System.Uri(fontFamily.BaseUri), fontFamily.Source));
                }
                return new FontName(new System.Windows.Media.FontFamily(fontFamily.Source));
            }

            return new FontName(source);
        }
    }
}
