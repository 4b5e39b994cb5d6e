/*
 * Converts rich text between the editor's RichTextInfo model, WPF FlowDocument and RTF strings.
 * RichTextInfo holds lines of styled runs: ToFlowDocument builds one Paragraph per line and one
 * Run per run, and ToRichTextInfo reads paragraphs and list items back. RTF passes through a
 * TextRange in both directions. On the way in, a pure white color table entry is changed to a
 * near-white value, and on the way out, highlight codes that point at a pure white entry are
 * removed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Documents;
using Sytazo.IO;
using Sytazo.Windows.TextEditor.Storage;

namespace Sytazo.Paint.Texts
{
    /// <summary>
    /// RichText的拓展方法
    /// </summary>
    public static class RichTextEditorExtension
    {
        /// <summary>
        /// FlowDocumnet转RichTextInof
        /// </summary>
        /// <param name="flowDocument">富文本对象</param>
        /// <returns>富文本信息</returns>
        public static RichTextInfo ToRichTextInfo(this FlowDocument flowDocument)
        {
            // Any exception while reading is logged and the partly filled result is returned, so a
            // caller can get fewer lines than the document has.
            var result = new RichTextInfo();
            try
            {
                string text = new TextRange(flowDocument.ContentStart, flowDocument.ContentEnd).Text;
                // The trailing newline of the document range is removed. Example: "ab" followed by
                // a newline is stored as "ab".
                if (text.EndsWith(Environment.NewLine))
                {
                    text = text.Remove(text.LastIndexOf(Environment.NewLine, StringComparison.Ordinal));
                }

                result.Text = text;
                result.TextLines = new List<TextLineSaveInfo>();
                // Only Paragraph and List blocks become lines; blocks of any other kind are
                // skipped. For a list, each item adds one line made from its first block, and only
                // when that block is a Paragraph.
                foreach (var block in flowDocument.Blocks)
                {
                    if (block is Paragraph)
                    {
                        var p = block as Paragraph;
                        var info = ConvertParagraphToTextLineSaveInfo(p);
                        result.TextLines.Add(info);
                    }

                    // 无序列表
                    if (block is System.Windows.Documents.List)
                    {
                        if (Equals(block, flowDocument.Blocks.FirstBlock))
                        {
                            // When the document opens with a list, the first two characters of the
                            // plain text are dropped.
                            result.Text = result.Text.Remove(0, 2);
                        }

                        var list = block as System.Windows.Documents.List;

                        foreach (var ListItem in list.ListItems)
                        {
                            if (ListItem.Blocks.Count > 0)
                            {
                                if (ListItem.Blocks.FirstBlock is Paragraph)
                                {
                                    var p = ListItem.Blocks.FirstBlock as Paragraph;
                                    var info = ConvertParagraphToTextLineSaveInfo(p);
                                    result.TextLines.Add(info);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// Paragraph转为TextLineSaveInfo
        /// </summary>
        /// <param name="p">行对象</param>
        /// <returns>行保存信息</returns>
        private static TextLineSaveInfo ConvertParagraphToTextLineSaveInfo(Paragraph p)
        {
            var lineInfo = new TextLineSaveInfo();

            lineInfo.TextRuns = new List<TextRunSaveInfo>();
            lineInfo.Alignment = p.TextAlignment;

            foreach (var inline in p.Inlines)
            {
                var runInfo = new TextRunSaveInfo();
                // Font size and family are read for every inline, but a run is only added once
                // some text has been found for it.
                runInfo.FontSize = inline.FontSize;
                runInfo.FontFamily = inline.FontFamily;
                if (inline is Span)
                {
                    var span = inline as Span;

                    // For a Span only the text of its first inline counts, and only when that
                    // inline is a Run; the formatting is still taken from the Span itself.
                    if (span.Inlines.FirstInline is Run)
                    {
                        var r = span.Inlines.FirstInline as Run;
                        runInfo.Text = r.Text;
                    }
                }
                else
                {
                    if (inline is Run)
                    {
                        var r = inline as Run;
                        runInfo.Text = r.Text;
                    }
                }

                if (runInfo.Text != null)
                {
                    runInfo.FontStyle = inline.FontStyle;
                    runInfo.FontWeight = inline.FontWeight;
                    // Only the first decoration is checked, and only an underline is kept; other
                    // decorations are not saved.
                    if (inline.TextDecorations != null &&
                        inline.TextDecorations.Count > 0 &&
                        inline.TextDecorations[0].Location == TextDecorationLocation.Underline)
                    {
                        runInfo.Decoration = TextDecorations.Underline;
                    }

                    runInfo.Background = inline.Background;
                    runInfo.Foreground = inline.Foreground;
                    lineInfo.TextRuns.Add(runInfo);
                }
            }

            return lineInfo;
        }

        /// <summary>
        /// RichTextInof转FlowDocument
        /// </summary>
        /// <param name="richTextInfo">保存信息</param>
        /// <returns>文档对象</returns>
        public static FlowDocument ToFlowDocument(this RichTextInfo richTextInfo)
        {
            var flowDocument = new FlowDocument();
            // The rebuild is flat: lists and spans are not recreated, and each saved line becomes
            // a plain Paragraph.
            foreach (var texLine in richTextInfo.TextLines)
            {
                var p = new Paragraph();
                p.TextAlignment = texLine.Alignment;
                foreach (var textRun in texLine.TextRuns)
                {
                    var r = new Run();
                    r.Text = textRun.Text;
                    r.FontSize = textRun.FontSize;
                    r.FontFamily = textRun.FontFamily;
                    r.FontStyle = textRun.FontStyle;
                    r.FontWeight = textRun.FontWeight;
                    r.Background = textRun.Background;
                    r.Foreground = textRun.Foreground;
                    r.TextDecorations = textRun.Decoration;
                    p.Inlines.Add(r);
                }

                flowDocument.Blocks.Add(p);
            }

            return flowDocument;
        }

        /// <summary>
        /// FlowDocument转RTF
        /// </summary>
        /// <param name="flowDocument">富文本对象</param>
        /// <returns>RTF字符串</returns>
        public static string ToRtf(this FlowDocument flowDocument)
        {
            var result = string.Empty;
            using (MemoryStream stream = new MemoryStream())
            {
                TextRange textRange = new TextRange(flowDocument.ContentStart, flowDocument.ContentEnd);
                textRange.Save(stream, DataFormats.Rtf);
                // The stream is rewound after Save so that the reader starts at the beginning of
                // the RTF that was just written.
                stream.Seek(0, SeekOrigin.Begin);
                using (StreamReader streamReader = new StreamReader(stream))
                {
                    result = streamReader.ReadToEnd();
                }
            }

            // 还原白底情况
            return RectifyRtfString(result);
        }

        /// <summary>
        /// 转换RTF字符串为FlowDocument
        /// </summary>
        /// <param name="rtfStr">RTF字符串</param>
        /// <returns>FlowDocument文件</returns>
        public static FlowDocument ConvertRtfToFlowDocument(string rtfStr)
        {
            // Pure white entries are changed before loading; ToRtf later strips highlights that
            // use a pure white entry when the text is written out.
            rtfStr = ModifyRtfString(rtfStr);
            var flowDocument = new FlowDocument();
            TextRange textRange = new TextRange(flowDocument.ContentStart, flowDocument.ContentEnd);

            using (MemoryStream stream = new MemoryStream())
            {
                using (StreamWriter sw = new StreamWriter(stream))
                {
                    sw.Write(rtfStr);
                    sw.Flush();
                    // Writing and flushing come before the rewind, so Load reads the whole RTF
                    // text from the first byte.
                    stream.Seek(0, SeekOrigin.Begin);
                    textRange.Load(stream, DataFormats.Rtf);
                }
            }

            return flowDocument;
        }

        /// <summary>
        /// 修改RTF字符串，去除白底情况
        /// </summary>
        /// <param name="input">原RTF字符串</param>
        /// <returns>修改后的RTF字符串</returns>
        private static string ModifyRtfString(string input)
        {
            // Matches color table entries such as \red12\green34\blue56, with one to three digits
            // for each channel.
            string pattern = @"\\red\d{1,3}\\green\d{1,3}\\blue\d{1,3}";

            // 去除白底情况
            string result;
            var colorList = new List<string>();

            // 开始正则表达式查找，检查是否有白色字体颜色
            var regex = new Regex(pattern, RegexOptions.IgnoreCase);
            var matchCollection = regex.Matches(input);
            if (matchCollection.Count > 0)
            {
                colorList.AddRange(from Match match in matchCollection select match.Value);
            }

            // 查找并添加替换颜色配置信息
            if (colorList.IndexOf(@"\red255\green255\blue255") == -1)
            {
                result = input;
            }
            else
            {
                // Each occurrence of the pure white entry is changed to blue 254, so the color
                // stays nearly white but is no longer the exact white value.
                result = input.Replace(@"\red255\green255\blue255", @"\red255\green255\blue254");
            }

            // 查找结束
            return result;
        }

        /// <summary>
        /// 修改RTF字符串，还原白底情况
        /// </summary>
        /// <param name="input">修改后的RTF字符串</param>
        /// <returns>原RTF字符串</returns>
        private static string RectifyRtfString(string input)
        {
            string pattern = @"\\red\d{1,3}\\green\d{1,3}\\blue\d{1,3}";

            // 还原白底情况
            string result;
            var colorList = new List<string>();

            // 开始正则表达式查找，检查是否有白色字体颜色
            var regex = new Regex(pattern, RegexOptions.IgnoreCase);
            var matchCollection = regex.Matches(input);
            if (matchCollection.Count > 0)
            {
                colorList.AddRange(from Match match in matchCollection select match.Value);
            }

            // The index is the position of the first pure white entry among the color entries that
            // were matched, counted from 0.
            var index = colorList.IndexOf(@"\red255\green255\blue255");
            if (index == -1)
            {
                result = input;
            }
            else
            {
                // The negative lookahead stops the match from reaching into longer numbers: with
                // index 2, \highlight2 is removed but \highlight21 is kept.
                result = Regex.Replace(input, @"\\highlight" + index + @"(?!\d)", string.Empty);
            }

            // 查找结束
            return result;
        }
    }
}
