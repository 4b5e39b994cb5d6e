/*
 * Trims any text before the first '{' and after the last '}', converts the RTF to a flow document
 * and then to rich-text info, and loads that into the element's editor. Null or empty input
 * throws.
 */
using System;
using Sytazo.Windows.TextEditorPlus.Utils;
using RichTextEditor = Sytazo.Paint.Features.Elements.Texts.TextElement;

namespace Sytazo.EasiNote.Office.PowerPointAnalyser
{
    /// <summary>
    /// Rtf格式处理
    /// </summary>
    public static class RtfFormat
    {
        public static void LoadFromRtf(RichTextEditor richTextBox, string rtf)
        {
            if (String.IsNullOrEmpty(rtf)) throw new ArgumentNullException();

            // Without any '{', IndexOf gives -1 and Substring throws ArgumentOutOfRangeException.
            if (!rtf.StartsWith("{"))
                rtf = rtf.Substring(rtf.IndexOf('{'));

            if (!rtf.EndsWith("}"))
                rtf =
                    rtf.Substring(0,
                        rtf.LastIndexOf("}", StringComparison.Ordinal) + 1);
            richTextBox.TextEditor.SetRichText(rtf.ToFlowDocument().ToRichTextInfo());
        }
    }
}
