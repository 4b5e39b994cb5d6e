/*
 * Converts between WPF FlowDocument, RTF strings and the editor's RichTextSaveInfo model.
 * ToRichTextInfo flattens Paragraph and List blocks through GetParagraphInfo,
 * GetParagraphsFromBlock and GetTextRuns, producing one ParagraphSaveInfo per paragraph, including
 * each paragraph inside a list item. It then trims the trailing newline from the final run.
 * ToFlowDocument(RichTextSaveInfo) works in the other direction, grouping consecutive marked
 * paragraphs into one List. The RTF string conversions go through TextRange load and save on a
 * MemoryStream. Failures are logged through TextTracer, and the method returns whatever has been
 * built so far instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Controls;
using Sytazo.Windows.TextEditorPlus.Storage;
using System.Text.RegularExpressions;


namespace Sytazo.Windows.TextEditorPlus.Utils
{
    public static class FlowDocumentConverter
    {
        /// <summary>
        ///  流文档转富文本
        /// </summary>
        public static RichTextSaveInfo ToRichTextInfo(this FlowDocument flowDocument)
        {
            RichTextSaveInfo info = new RichTextSaveInfo();
            try
            {
                // The XAML text is used only to search for the math font name; when it is found,
                // info is returned before Paragraphs is filled.
                string rtfString = XamlWriter.Save(flowDocument);
                // 包含"Cambria Math"，不是完全的文本文档，比如包含了公式
                if (rtfString.Contains("Cambria Math"))
                {
                    return info;
                }
                // Paragraphs inside list items come back as separate entries, placed in document
                // order.
                info.Paragraphs = flowDocument.GetParagraphInfo();
                if (info.Paragraphs.Count == 0)
                {
                    return info;
                }

                var lastParagraph = info.Paragraphs.Last();
                // If the last paragraph has no runs, Last throws and the catch below logs the
                // error, so the Paragraphs already assigned are still returned.
                var lastRun = lastParagraph.TextRuns.Last();
                // 最后一行，判断是否以换行符为结尾，如果是，需要去掉
                if (lastRun.Text.EndsWith(Environment.NewLine))
                {
                    // Only the trailing newline is removed; newlines inside the run are kept.
                    lastRun.Text = lastRun.Text.Substring(0, lastRun.Text.Length - Environment.NewLine.Length);
                    // A blank last line holds a single newline run, which becomes "" once trimmed
                    // and is removed, leaving that paragraph with zero runs.
                    if (string.IsNullOrEmpty(lastRun.Text))
                    {
                        lastParagraph.TextRuns.Remove(lastRun);
                    }
                }
            }
            catch (Exception e)
            {
                TextTracer.Error(e, "将流文档转RichTextInfo");
            }
            return info;
        }

        /// <summary>
        ///  富文本转流文档
        /// </summary>
        public static FlowDocument ToFlowDocument(this RichTextSaveInfo saveInfo)
        {
            FlowDocument document = new FlowDocument();
            // Holds the list currently being built; it stays open across consecutive marked
            // paragraphs, and an unmarked paragraph flushes it.
            List? totalList = null;
            foreach (ParagraphSaveInfo paragraphSaveInfo in saveInfo.Paragraphs)
            {
                // Example: A (no marker), B (marker), C (marker), D (no marker) produce Paragraph
                // A, then one List containing B and C, then Paragraph D.
                if (paragraphSaveInfo.TextMarkerSaveInfo.IsEmpty())
                {
                    if (totalList is not null)
                    {
                        document.Blocks.Add(totalList);
                        totalList = null;
                    }

                    Paragraph paragraph = ConvertTextLineToParagrah(paragraphSaveInfo);
                    document.Blocks.Add(paragraph);

                    continue;
                }

                // Only the first marked paragraph in a group sets the list's margin; the indent
                // levels of later items affect only their own TextIndent.
                totalList ??= CreateListFromTextLine(paragraphSaveInfo);
                totalList.ListItems.Add(new ListItem(ConvertTextLineToParagrah(paragraphSaveInfo)));
            }

            // Flushes a list that is still open when the paragraphs run out.
            if (totalList is not null)
            {
                document.Blocks.Add(totalList);
            }

            return document;
        }

        /// <summary>
        ///  字符串转流文档
        /// </summary>
        public static FlowDocument ToFlowDocument(this string rtfStr)
        {
            FlowDocument flowDocument = new FlowDocument();
            try
            {
                // The range covers the whole new, empty document, so Load fills all of it.
                TextRange range = new TextRange(flowDocument.ContentStart, flowDocument.ContentEnd);
                using (var ms = new MemoryStream())
                using (var stw = new StreamWriter(ms))
                {
                    stw.Write(rtfStr);
                    stw.Flush();
                    // Flush and rewind are both needed so that Load reads the written bytes from
                    // position 0.
                    ms.Seek(0, SeekOrigin.Begin);
                    // If the RTF is invalid, Load throws, and the catch returns the document in
                    // whatever state it was left.
                    range.Load(ms, DataFormats.Rtf);
                }
            }
            catch (Exception e)
            {
                TextTracer.Error(e, "从字符串转FlowDocument");
            }
            return flowDocument;
        }

        /// <summary>
        ///  流文档转字符串
        /// </summary>
        public static string ToRtf(this FlowDocument document)
        {
            string rtfStr = String.Empty;
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    TextRange documentTextRange = new TextRange(document.ContentStart, document.ContentEnd);
                    documentTextRange.Save(ms, DataFormats.Rtf);
                    // Rewind after Save, because the reader starts at the stream's current
                    // position.
                    ms.Seek(0, SeekOrigin.Begin);
                    using (var sr = new StreamReader(ms))
                    {
                        rtfStr = sr.ReadToEnd();
                    }
                }
            }
            catch (Exception e)
            {
                TextTracer.Error(e, "从FlowDocument转字符串");
            }

            // This also runs after a failure; the empty string has no matches and is returned
            // unchanged.
            return RectifyRtfString(rtfStr);
        }

        private static List CreateListFromTextLine(ParagraphSaveInfo paragraphSaveInfo)
        {
            List totalList = new List();
            // The left margin grows by 24 per indent level, so level 2 gives a margin of 48.
            totalList.Margin = new Thickness(paragraphSaveInfo.IndentLevel * 24d, 0, 0, 0);
            return totalList;
        }

        private static Paragraph ConvertTextLineToParagrah(ParagraphSaveInfo paragraphSaveInfo)
        {
            Paragraph paragraph = new Paragraph();
            paragraph.TextAlignment = paragraphSaveInfo.TextAlignment;
            // Uses the same 24-per-level scale as the list margin, so level 3 gives a first-line
            // indent of 72.
            paragraph.TextIndent = paragraphSaveInfo.IndentLevel * 24d;
            foreach (RunSaveInfo runSaveInfo in paragraphSaveInfo.TextRuns)
            {
                Run subRun = new Run();
                subRun.Text = runSaveInfo.Text;
                subRun.FontSize = runSaveInfo.FontSize;
                subRun.FontFamily = runSaveInfo.FontFamily;
                subRun.FontStyle = (System.Windows.FontStyle)runSaveInfo.FontStyle;
                subRun.FontWeight = (System.Windows.FontWeight)runSaveInfo.FontWeight;
                subRun.Background = runSaveInfo.Background;
                subRun.Foreground = runSaveInfo.Foreground;
                subRun.TextDecorations = runSaveInfo.Decoration;
                    
                paragraph.Inlines.Add(subRun);
            }

            return paragraph;
        }

        private static string RectifyRtfString(string input)
        {
            // Matches each RGB entry of the RTF colour table, in the order the entries appear.
            var regexString = @"\\red\d{1,3}\\green\d{1,3}\\blue\d{1,3}";
            string redundantString = "";
            List<string> strings = new List<string>();
            var regex = new Regex(regexString, RegexOptions.IgnoreCase);
            MatchCollection matches = regex.Matches(input);
            if (matches.Count > 0)
            {
                strings.AddRange(matches.Cast<Match>().Select(match => match.Value).ToList());
            }
            string white = @"\red255\green255\blue255";
            // The zero-based position of the first white entry among the matches is used as the
            // \highlight number. Example: if white is the second match, whiteIndex is 1, so every
            // \highlight1 is removed, while the (?!\d) lookahead keeps \highlight12.
            var whiteIndex = strings.IndexOf(white);
            if (whiteIndex == -1)
            {
                // With no white entry, the RTF passes through untouched.
                redundantString = input;
            }
            else
            {
                redundantString = Regex.Replace(input, @"\\highlight" + whiteIndex + @"(?!\d)", "");
            }
            return redundantString;
        }

        /// <summary>
        /// 获取富文本的每行信息
        /// </summary>
        private static List<ParagraphSaveInfo> GetParagraphInfo(this FlowDocument flowDocument)
        {
            List<ParagraphSaveInfo> result = new List<ParagraphSaveInfo>();
            // One-based, so that only the final block is compared equal to the count and gets
            // isLastLine.
            int index = 1;
            // Only Paragraph and List blocks are kept; any other block type is left out of the
            // result.
            var documentBlockList = flowDocument.Blocks.Where(x=> x is Paragraph || x is List).ToList();
            int totalPragraphCount = documentBlockList.Count;

            // 空文档
            if (totalPragraphCount == 0)
            {
                return result;
            }
            foreach (Block block in documentBlockList)
            {
                var paragraphList = GetParagraphsFromBlock(block, isLastLine: index == totalPragraphCount);
                // Right-to-left at document level is copied to each paragraph; otherwise Direction
                // keeps its default.
                if (flowDocument.FlowDirection == FlowDirection.RightToLeft)
                {
                    paragraphList.ForEach(info =>
                    {
                        info.Direction = FlowDirection.RightToLeft;
                    });
                }

                result.AddRange(paragraphList);
                ++index;
            }

            return result;
        }

        private static List<ParagraphSaveInfo> GetParagraphsFromBlock(Block block, TextMarkerStyle markerStyle = TextMarkerStyle.None, bool isLastLine = false)
        {
            List<ParagraphSaveInfo> result = new List<ParagraphSaveInfo>();
            if (block is Paragraph paragraph)
            {
                var paragraphInfo = new ParagraphSaveInfo();
                // Empty paragraphs become one newline run, with the formatting taken from the
                // paragraph itself.
                if (IsParagraphEmpty(paragraph))
                {
                    paragraphInfo = SetBlankLineFormat(paragraph);
                }
                else
                {
                    paragraphInfo.TextRuns = GetTextRuns(paragraph, isLastLine);
                    // 段落的默认run属性设置为第一个run的属性
                    RunSaveInfo firstRunInfo = paragraphInfo.TextRuns.First();
                    paragraphInfo.DefaultRunProperty = new RunSaveInfo
                    {
                        Background = firstRunInfo.Background,
                        Decoration = firstRunInfo.Decoration,
                        FontFamily = firstRunInfo.FontFamily,
                        FontSize = firstRunInfo.FontSize,
                        FontStyle = firstRunInfo.FontStyle,
                        FontWeight = firstRunInfo.FontWeight,
                        Foreground = firstRunInfo.Foreground,
                        FontVariants = firstRunInfo.FontVariants,
                    };

                    paragraphInfo.TextAlignment = block.TextAlignment;
                    // Justified text is saved as left-aligned.
                    if (paragraphInfo.TextAlignment.Equals(TextAlignment.Justify))
                    {
                        paragraphInfo.TextAlignment = TextAlignment.Left;
                    }

                    // Every list marker style other than None, numbered or not, is saved as a
                    // Circle marker built from the paragraph's default run properties.
                    if (markerStyle != TextMarkerStyle.None)
                    {
                        var runProperty = Converter.ToRunProperty(paragraphInfo.DefaultRunProperty);
                        var markerProperty = MarkerFactory.GetMarkerProperty(runProperty, MarkerStyle.Circle);
                        paragraphInfo.TextMarkerSaveInfo = Converter.ToMarkerSaveInfo(markerProperty, runProperty);
                    }

                    // 行间距都设为1
                    paragraphInfo.LineSpacing = 1;
                }

                result.Add(paragraphInfo);
            }

            if (block is List list)
            {
                // Paragraphs in list items are processed without isLastLine, so the last run of
                // each of them gets a newline appended; ToRichTextInfo later trims it only if it
                // belongs to the very last paragraph.
                foreach (ListItem item in list.ListItems)
                {
                    var listItemList = new List<ParagraphSaveInfo>();
                    foreach (var subBlock in item.Blocks)
                    {
                        // item.List is the owning list, so its marker style marks every paragraph
                        // inside the item.
                        var style = item.List?.MarkerStyle ?? TextMarkerStyle.None;
                        listItemList.AddRange(GetParagraphsFromBlock(subBlock, style));
                    }

                    result.AddRange(listItemList);
                }
            }

            return result;
        }

        private static ParagraphSaveInfo SetBlankLineFormat(Paragraph paragraph)
        {
            ParagraphSaveInfo paragraphSaveInfo = new ParagraphSaveInfo();

            // The run carries only the newline; the paragraph's formatting goes into
            // DefaultRunProperty.
            var blankLine = new RunSaveInfo()
            {
                Text = Environment.NewLine,
            };

            paragraphSaveInfo.DefaultRunProperty = new RunSaveInfo()
            {
                Background = paragraph.Background ?? TextContext.DefaultBackground,
                Decoration = paragraph.TextDecorations,
                FontFamily = paragraph.FontFamily,
                FontSize = paragraph.FontSize,
                FontStyle = paragraph.FontStyle,
                FontWeight = paragraph.FontWeight,
                Foreground = paragraph.Foreground ?? TextContext.DefaultForeground,
                Text = Environment.NewLine,
            };
            paragraphSaveInfo.TextRuns = new List<RunSaveInfo> { blankLine };

            return paragraphSaveInfo;
        }

        // 一行对应一个paragraph，一行的样式对应paragraph的第一个inline
        // 不支持超链接，超链接也是span，但是span的firstInline是hyperInline
        private static List<RunSaveInfo> GetTextRuns(Paragraph paragraph, bool isLastLine = false)
        {
            List<RunSaveInfo> runList = new List<RunSaveInfo>();
            int index = 0;
            // Hyperlink derives from Span, so it has to be excluded explicitly; other inline kinds
            // are dropped by the type filter.
            var inlines = paragraph.Inlines.Where(x => (x is Span || x is Run) && !(x is Hyperlink)).ToList();
            foreach (Inline inline in inlines)
            {
                // One-based, so index == inlines.Count marks the last kept inline.
                index++;
                RunSaveInfo runInfo = new RunSaveInfo()
                {
                    FontSize = inline.FontSize,
                    FontFamily = inline.FontFamily,
                    FontVariants = inline.Typography.Variants,
                };
                // Span包裹了Run，Span相对于Run可以自定义样式，
                if (inline is Span span)
                {
                    // Only the first inline of the span is read, and only if it is a Run;
                    // otherwise Text stays unset and the entry is skipped below.
                    if (span.Inlines.FirstInline is Run firstInline)
                    {
                        // 部分情况Run最后没有换行符（保存）
                        if (index == inlines.Count && !isLastLine && !firstInline.Text.EndsWith(Environment.NewLine))
                        {
                            runInfo.Text = firstInline.Text + Environment.NewLine;
                        }
                        else
                        {
                            runInfo.Text = firstInline.Text;
                        }
                    }
                }
                else if (inline is Run run)
                {
                    // 部分情况Run最后没有换行符（保存）
                    if (index == inlines.Count && !isLastLine)
                    {
                        runInfo.Text = run.Text + Environment.NewLine;
                    }
                    else
                    {
                        runInfo.Text = run.Text;
                    }
                }

                // index has already been advanced, so when the final inline is skipped here, no
                // earlier run receives the appended newline.
                if (string.IsNullOrEmpty(runInfo.Text))
                {
                    continue;
                }

                runInfo.FontStyle = inline.FontStyle;
                runInfo.FontWeight = inline.FontWeight;
                // Only an underline in the first decoration slot is kept; any other decoration
                // leaves Decoration unset.
                if (inline.TextDecorations is { Count: > 0 } && inline.TextDecorations[0].Location == TextDecorationLocation.Underline)
                {
                    runInfo.Decoration = TextDecorations.Underline;
                }

                // A null foreground is saved as Transparent; run backgrounds are not read here.
                runInfo.Foreground = inline.Foreground ?? Brushes.Transparent;
                runList.Add(runInfo);
            }

            return runList;
        }

        private static bool IsParagraphEmpty(Paragraph p)
        {
            // A paragraph with no inlines is empty.
            if (p.Inlines.Count == 0)
            {
                return true;
            }

            var inlines = p.Inlines.Where(x => (x is Span || x is Run) && !(x is Hyperlink)).ToList();

            foreach (Inline i in inlines)
            {
                // A span counts only through its first Run's text; a paragraph holding only
                // hyperlinks or other inline kinds counts as empty.
                if(!string.IsNullOrEmpty(((i as Span)?.Inlines.FirstInline as Run)?.Text))
                {
                    return false;
                }


                if (!string.IsNullOrEmpty((i as Run)?.Text))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
