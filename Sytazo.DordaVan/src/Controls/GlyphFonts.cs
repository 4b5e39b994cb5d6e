/*
 * Lists the font family names that both converters treat as glyph fonts. Matching is done with
 * List.Contains, so an entry must equal the incoming name exactly, including case and spacing. The
 * field is readonly, but the list itself is not, so adding entries at runtime changes what both
 * converters return.
 */
using System.Collections.Generic;
using System.Windows;

namespace Sytazo.DordaVan.Controls
{
    public static class GlyphFonts
    {
        public static readonly List<string> GlyphFontNames = new List<string>()
        {
            "Bookshelf Symbol 7",
            "Marlett",
            "MS Outlook",
            "MS Reference Specialty",
            "MT Extra",
            "Webdings",
            "Wingdings",
            "Wingdings 2",
            "Wingdings 3",
            "Euclid Extra",
            "Segoe MDL2 Assets",
            "Segoe WP",
            "Segoe WP Black",
            "Segoe WP Light",
            "Segoe WP Semibold",
            "Segoe WP SemiLight",
        };
    }
}
