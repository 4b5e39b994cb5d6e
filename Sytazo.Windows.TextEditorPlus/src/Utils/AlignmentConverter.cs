/*
 * Maps WPF alignment values onto the editor's own enums, one named member to its like-named
 * counterpart. Any value outside the listed cases, such as an undefined number cast to the enum,
 * becomes Disabled instead of throwing.
 */
using System.Windows;
using Sytazo.Windows.TextEditorPlus.Document;

namespace Sytazo.Windows.TextEditorPlus.Utils
{
    /// <summary>
    /// WPF 的对齐方式转换为反馈给界面的对齐方式
    /// </summary>
    public static class AlignmentConverter
    {
        public static TextHorizontalAlignment ToTextHorizontalAlignment(TextAlignment textAlignment)
        {
            switch (textAlignment)
            {
                case TextAlignment.Left:
                    return TextHorizontalAlignment.Left;
                case TextAlignment.Right:
                    return TextHorizontalAlignment.Right;
                case TextAlignment.Center:
                    return TextHorizontalAlignment.Center;
                case TextAlignment.Justify:
                    return TextHorizontalAlignment.Justify;
                // Disabled is the fallback, so an int cast such as (TextAlignment)99 returns
                // Disabled.
                default:
                    return TextHorizontalAlignment.Disabled;
            }
        }

        /// <summary>
        /// Unlike the horizontal method, this one is an extension method, so it can be called as
        /// verticalAlignment.ToTextVerticalAlignment().
        /// </summary>
        public static TextVerticalAlignment ToTextVerticalAlignment(this VerticalAlignment verticalAlignment)
        {
            switch (verticalAlignment)
            {
                case VerticalAlignment.Top:
                    return TextVerticalAlignment.Top;
                case VerticalAlignment.Center:
                    return TextVerticalAlignment.Center;
                case VerticalAlignment.Bottom:
                    return TextVerticalAlignment.Bottom;
                // Stretch keeps its own member rather than falling to Disabled.
                case VerticalAlignment.Stretch:
                    return TextVerticalAlignment.Stretch;
                default:
                    return TextVerticalAlignment.Disabled;
            }
        }
    }
}
