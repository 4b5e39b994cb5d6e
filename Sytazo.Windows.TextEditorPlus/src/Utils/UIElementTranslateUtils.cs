/*
 * Maps a rectangle into another element's coordinates by translating its top-left and bottom-right
 * corners and building the rectangle that spans those two points.
 */
using System.Windows;


namespace Sytazo.Windows.TextEditorPlus.Utils
{
    public static class UIElementTranslateUtils
    {
        public static Rect TranslateRect(this UIElement source, Rect rect, UIElement target)
        {
            var topLeft = source.TranslatePoint(rect.TopLeft, target);
            var bottomRight = source.TranslatePoint(rect.BottomRight, target);
            return new Rect(topLeft, bottomRight);
        }
    }
}
