/*
 * Turns clipboard plain text into a RichTextProperty made of single TextChar objects. UnicodeText
 * is preferred and Text is the fallback, and Handle declines only when both are null or empty.
 * While building the list, line breaks are normalised so that the characters split across them
 * keep their order.
 */
using System.Collections.Generic;
using Sytazo.Windows.TextEditorPlus.Document;

namespace Sytazo.Windows.TextEditorPlus.Utils.Paste
{
    class PlainTextDigRichDataFilter : DigRichDataFilter
    {
        public override bool Handle(DataObjectContext dataObject)
        {
            var text = dataObject.UnicodeText;

            if (string.IsNullOrEmpty(text))
            {
                text = dataObject.Text;
                if (string.IsNullOrEmpty(text))
                {
                    return false;
                }
            }

            // text is non-empty here, so HandlePlainText always sets CharObjects, even if the text
            // is only a line break.
            RichTextProperty richTextProperty = HandlePlainText(text);

            dataObject.RichTextProperty = richTextProperty;

            return true;
        }

        /// <summary>
        /// Walks the string one UTF-16 unit at a time and emits one TextChar per visible character.
        /// Every kind of line break becomes the two-object sequence "\r","\n", so "a\nb", "a\rb"
        /// and "a\r\nb" each yield a, \r, \n, b.
        /// </summary>
        private static RichTextProperty HandlePlainText(string text)
        {
            RichTextProperty richTextProperty = new RichTextProperty();
            if (text != null)
            {
                List<ICharObject> charObjects = new List<ICharObject>();
                for (int i = 0; i < text.Length; i++)
                {
                    var cString = text[i].ToString();
                    // 处理Unicode扩展
                    if (RegexPatterns.Utf16SurrogatesPattern.ContainInRange(cString))
                    {
                        // A surrogate unit is joined with whatever unit follows it into one
                        // TextChar. A surrogate in the last position adds nothing, so it is
                        // dropped from the result.
                        if (i + 1 < text.Length)
                        {
                           var nextString = text[i + 1].ToString();
                           charObjects.Add(new TextChar(cString + nextString));    // Unicode扩展是长度为2的字符
                           i++;
                        }
                    }
                    else
                    {
                        // 防止\r\n被识别为为多行
                        if (text[i] == '\r' &&
                            (i + 1 == text.Length || text[i + 1] != '\n'))
                        {
                            // A lone '\r' (last, or not followed by '\n') gets a '\n' appended so
                            // it forms a full pair.
                            charObjects.Add(new TextChar(cString));
                            charObjects.Add(new TextChar("\n"));
                        }
                        else if (text[i] == '\n' && (i == 0 || text[i - 1] != '\r'))
                        {
                            // A lone '\n' (first, or not preceded by '\r') gets a '\r' inserted
                            // before it. A '\n' that follows '\r' falls to the final branch
                            // because the '\r' was already emitted on its own.
                            charObjects.Add(new TextChar("\r"));
                            charObjects.Add(new TextChar(cString));
                        }
                        else
                        {
                            charObjects.Add(new TextChar(cString));
                        }
                    }
                }

                richTextProperty.CharObjects = charObjects;
            }

            return richTextProperty;
        }
    }
}
