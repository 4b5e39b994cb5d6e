/*
 * Stores two settable integers, ParagraphOffset and Length, describing a line, and implements
 * IReadonlyLineProperty for code that uses that interface.
 */
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Utils;
using static Sytazo.Windows.TextEditorPlus.Utils.TextContext;
using System.Windows;
using System.Windows.Media.TextFormatting;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    public class LineProperty: IReadonlyLineProperty
    {
        public LineProperty()
        {
        }

        public int ParagraphOffset { get; set; }
        public int Length { get; set; }
    }
}
