/*
 * Declares two mutable property bags: one holds a paragraph's marker and its first-line and
 * later-line indents, the other an underline's bounds, brush and dash style.
 */
using System.Windows;
using System.Windows.Media;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Editing;

namespace Sytazo.Windows.TextEditorPlus.Render
{
    internal class ParagraphTextBeforeData
    {
        internal UiElementCharVisual MarkerCharVisual { get; set; }
        internal ICharObject MarkerChar { get; set; }
        internal double FirstLineTextIndent { get; set; }
        internal double NotFirstLineTextIndent { get; set; }
    }

    internal class UnderlineRenderData
    {
        internal Rect UnderlineBounds { get; set; }
        /// <summary>
        /// Fully qualified because System.Windows.Media, imported above, also defines a Brush type.
        /// </summary>
        internal Sytazo.Storage.Standard.Brush Foreground { get; set; }
        internal DashStyle DashStyle { get; set; }
    }
}
