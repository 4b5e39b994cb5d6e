/*
 * Converts the RTF payload into a RichTextProperty by going through a FlowDocument and
 * RichTextInfo. The result is accepted only when its text agrees with the clipboard's plain text
 * once whitespace and a range of private-use characters are removed from both. On a mismatch it
 * logs a debug message and declines, so a later filter can paste the text instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using Sytazo.Windows.TextEditorPlus.Document;

namespace Sytazo.Windows.TextEditorPlus.Utils.Paste
{
    class RtfDigRichDataFilter : DigRichDataFilter
    {
        public override bool Handle(DataObjectContext dataObject)
        {
            string rtf = dataObject.Rtf;
            if (string.IsNullOrEmpty(rtf))
            {
                return false;
            }

            // Cuts off anything after the final closing brace before parsing.
            rtf = EnSureRtfStringValid(rtf);
            var richTextProperty = rtf.ToFlowDocument().ToRichTextInfo().ToRichTextProperty();
            if (CheckProperty(richTextProperty, dataObject))
            {
                dataObject.RichTextProperty = richTextProperty;
                return true;
            }
            else
            {
                TextTracer.Debug("判断粘贴的文本和纯文本不相同，将跳过带格式文本粘贴为纯文本", new string[] { "文本粘贴" });
                return false;
            }
        }

        /// <summary>
        /// Returns true when there is no plain text to compare against. It returns false when the
        /// converted content is empty but plain text exists. Otherwise it compares the cleaned
        /// texts by containment in either direction. Example: RTF text "Hello world" and plain
        /// "Hello\r\nworld" both clean to "Helloworld", which passes.
        /// </summary>
        private bool CheckProperty(RichTextProperty property, DataObjectContext dataObject)
        {
            var text = dataObject.UnicodeText;
            if (string.IsNullOrEmpty(text))
            {
                text = dataObject.Text;
                if (string.IsNullOrEmpty(text))
                {
                    return true;
                }
            } 
            StringBuilder innerTextBuilder = new StringBuilder();
            if (property.CharObjects.Count == 0 && text.Length > 0)
            {
                return false;
            }
            foreach (var charObject in property.CharObjects)
            {
                innerTextBuilder.Append(charObject.ToText());
            }

            var innerText = innerTextBuilder.ToString();
            innerText = this.CleanFormat(innerText);
            text = this.CleanFormat(text); 
            // Containment rather than equality tolerates one side carrying extra characters. An
            // inner text that cleans to empty is contained in any text, so it passes.
            return innerText.Contains(text) || text.Contains(innerText);
        }

        private string CleanFormat(string str)
        {
            str = CleanWPSMarkerString(str);
            // Removes CR, LF, tab and space in turn; other whitespace characters remain and take
            // part in the comparison.
            return (new[] { "\r", "\n", "\t", " " })
               .Aggregate(str, (current, temp) => current.Replace(temp, string.Empty));
        }

        private static string CleanWPSMarkerString(string str)
        {
            return GetWPSMarkerString().Aggregate(str, (current, temp) => current.Replace(temp, string.Empty));
        }

        /// <summary>
        /// Yields each char from 0xF03C up to 0xF103 inclusive, 200 single-character strings.
        /// CleanWPSMarkerString removes each of them with its own Replace pass.
        /// </summary>
        private static IEnumerable<string> GetWPSMarkerString()
        {
            for (char l = (char)0xF03C; l < (char)0xF104; l++)
            {
                yield return l.ToString();
            }
        }

        /// <summary>
        /// Returns the string up to and including its last '}'. When no '}' exists, or the only one
        /// is at index 0, the input is returned unchanged.
        /// </summary>
        private static string EnSureRtfStringValid(string rtfString)
        {
            var lastCharIndex = rtfString.LastIndexOf("}", System.StringComparison.Ordinal);
            if (lastCharIndex > 0)
            {
                return rtfString.Remove(lastCharIndex + 1);
            }

            return rtfString;
        }
    }
}
