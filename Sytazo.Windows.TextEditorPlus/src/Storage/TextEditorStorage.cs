/*
 * Converts the editor's document to and from a serializable RichTextSaveInfo. GetRichText reads
 * paragraphs from the document manager and, once rendering has produced paragraphs, their laid-out
 * line data. SetRichText first repairs the incoming data: null members, a trailing newline, line
 * data that disagrees with the text length, and a lone invisible shadow. It then applies the
 * layout settings and replaces the whole content. StorageNullValueRepairman supplies the null
 * repair as extension methods.
 */
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace Sytazo.Windows.TextEditorPlus.Storage
{
    /// <summary>
    /// 将文本存储为可序列化的对象
    /// </summary>
    internal class StorageManager
    {
        private readonly DocumentManager _documentManager;
        private readonly TextEditor _textEditor;

        internal StorageManager(TextEditor textEditor)
        {
            _textEditor = textEditor;
            _documentManager = textEditor.DocumentManager;
        }

        #region save

        /// <summary>
        ///     获取文本相关的数据
        /// </summary>
        /// <returns></returns>
        internal RichTextSaveInfo GetRichText()
        {
            var paragraphSaveInfos = new List<ParagraphSaveInfo>();
            var strBuilder = new StringBuilder();
            var paragraphsCount = _documentManager.CharsManager.ParagraphTree.ParagraphCount;
            // Line data is looked up in the render list by paragraph index, so fewer rendered
            // paragraphs than document paragraphs would index out of range. An empty render list
            // is allowed and just skips line data.
            if (_textEditor.RenderManager.Paragraphs.Count > 0 && paragraphsCount > _textEditor.RenderManager.Paragraphs.Count)
            {
                throw new System.InvalidOperationException("文本管理的段落数量和渲染的段落数量不相同，请判断在调用 GetRichText 之前文本已经渲染完成。如果此时文本没有渲染完成，请调用 TextEditor.ForceRedraw 渲染");
            }
            for (int i = 0; i < paragraphsCount; i++)
            {
                var paragraphSaveInfo = TextHelperInner.GetParagraphSaveInfo(_documentManager, i);
                if (_textEditor.RenderManager.Paragraphs.Any())
                {
                    // When nothing has rendered yet, Lines keeps whatever GetParagraphSaveInfo
                    // produced.
                    paragraphSaveInfo.Lines = _textEditor.RenderManager.Paragraphs[i].ParagraphLineInfoRenderedData.Select(x => Converter.ToLineSaveInfo(x)).ToList();
                }

                // Text is the plain concatenation of the run texts; nothing is inserted between
                // paragraphs here.
                paragraphSaveInfo.TextRuns.ForEach(x => strBuilder.Append(x.Text));
                paragraphSaveInfos.Add(paragraphSaveInfo);
            }

            var info = new RichTextSaveInfo
            {
                VerticalTextAlignment = _documentManager.TextVerticalAlignment,
                SizeToContent = _documentManager.SizeToContent,
                ArrangingType = _documentManager.ArrangingType,

                Paragraphs = paragraphSaveInfos,
                Text = strBuilder.ToString()
            };

            return info;
        }

        #endregion

        #region RestoreRichText

        /// <summary>
        /// (反)序列化文本（传统格式）
        /// </summary>
        /// <param name="richTextSaveInfo">存储项</param>
        /// <param name="withForceRedraw">是否同时强制刷新，该参数适用于批量序列化操作，节省执行开支</param>
        internal void SetRichText(RichTextSaveInfo richTextSaveInfo, bool withForceRedraw = true)
        {
            FixSaveInfoWrongData(richTextSaveInfo);

            var richTextProperty = Converter.ToRichTextProperty(richTextSaveInfo);
            // Arrangement, sizing, alignment and the saved line info are set on the editor before
            // the content is replaced.
            _textEditor.ArrangingType = richTextProperty.ArrangingType;
            _textEditor.SizeToContent = richTextProperty.SizeToContent;
            _textEditor.TextVerticalAlignment = richTextProperty.VerticalTextAlignment;
            _documentManager.PropertyManager.ParagraphLineInfoRenderingData = richTextProperty.ParagraphLineInfo;

            // The segment from 0 to CharCount covers the entire current content, so the save info
            // replaces everything instead of being inserted.
            _documentManager.ReplaceSelectionWithRichTextProperty(new SimpleSegment(0, _textEditor.CharCount), richTextProperty);
            // When false, redraw is neither re-enabled nor forced, which leaves rendering to the
            // caller.
            if (withForceRedraw)
            {
                _textEditor.RenderManager.IsRedrawEnabled = true;
                _textEditor.ForceRedraw();
            }
        }

        private void FixSaveInfoWrongData(RichTextSaveInfo info)
        {
            StorageNullValueRepairman.FixRichTextSaveInfo(info);
            FixTextLine(info);

            // After null repair every run has a TextEffects list. A run whose only effect is a
            // shadow with a fully transparent color brush (alpha 0) loses that effect. A
            // transparent shadow that sits alongside other effects is kept.
            foreach (var paragraph in info.Paragraphs)
            {
                foreach (var run in paragraph.TextRuns)
                {
                    var effects = run.TextEffects;
                    if (effects.Count == 1)
                    {
                        if (effects[0] is ShadowEffectSaveInfo shadowEffectSaveInfo)
                        {
                            if (shadowEffectSaveInfo.Brush is Sytazo.Storage.Standard.ColorBrush colorBrush
                                && colorBrush.Color.A == 0)
                            {
                                effects.Clear();
                            }
                        }
                    }
                }
            }
        }

        private static void FixTextLine(RichTextSaveInfo info)
        {
            // The length is read from the saved Text before the last run's trailing newline is
            // trimmed below, and the trimming leaves Text unchanged.
            var length = info.Text?.Length ?? 0;
            var sum = 0;
            var isEmptyEditor = true;
            foreach (var paragraph in info.Paragraphs)
            {
                // Each paragraph adds its line lengths plus 2 for a "\r\n" separator, and the
                // final separator is subtracted afterwards. For example, lines [3] and [2, 4] give
                // 3 + 2 + 2 + 4 + 2 - 2 = 11.
                sum += paragraph.Lines.Sum(l => l.Length);
                sum += "\r\n".Length;
                // Stays true only if no paragraph has any line data. With no paragraphs at all it
                // stays true and sum ends at -2, but the method returns before using it.
                isEmptyEditor = isEmptyEditor && paragraph.Lines.Count == 0;
            }

            var lastRunOfLastParagraph = info.Paragraphs.LastOrDefault()?.TextRuns.LastOrDefault();
            if (lastRunOfLastParagraph != null)
            {
                // A final "\n" or "\r\n" on the last run is removed. A lone "\n" becomes empty,
                // and "ab\r\n" loses 2 characters to give "ab".
                if (lastRunOfLastParagraph.Text.EndsWith("\n"))
                {
                    if (lastRunOfLastParagraph.Text.Length == 1)
                    {
                        lastRunOfLastParagraph.Text = string.Empty;
                    }
                    else if (lastRunOfLastParagraph.Text.Length >= 2)
                    {
                        var idxEnd = 1;
                        if (lastRunOfLastParagraph.Text[lastRunOfLastParagraph.Text.Length - 2] == '\r')
                        {
                            idxEnd++;
                        }

                        // Two consecutive "\n" at the end are rejected with an exception, after
                        // breaking into the debugger when debugging is on.
                        if (lastRunOfLastParagraph.Text[lastRunOfLastParagraph.Text.Length - 2] == '\n')
                        {
                            if (Sytazo.ComponentModel.DebuggingProperties.IsDebug)
                            {
                                System.Diagnostics.Debugger.Break();
                            }

                            throw new System.ArgumentException("在末段最后发现连续两个 \\n 字符，这是完全不符合预期的，文本库不为此兜底");
                        }

                        TextTracer.Warning("[StorageManager][FixSaveInfoWrongData] Last paragraph end with '\\n' 最后一段的 TextRun 以 '\\n' 字符结束。文本存储错误，尝试自动兼容处理", new[] { "StorageManager", "FixSaveInfoWrongData" });
                        lastRunOfLastParagraph.Text = lastRunOfLastParagraph.Text.Substring(0, lastRunOfLastParagraph.Text.Length - idxEnd);
                    }
                }
            }

            sum -= "\r\n".Length;
            if (isEmptyEditor)
            {
                return;
            }

            if (length == 0 || sum == 0)
            {
                return;
            }

            // A mismatch clears line data in every paragraph, not just one, so no partial line
            // info remains.
            if (length != sum)
            {
                TextTracer.Warning($"[TextEditorStorage][FixSaveInfoWrongData] Clear Lines info. LinesSum!=TextLength;LinesSum={sum};TextLength={length}", new[] { "TextEditorStorage", "FixSaveInfoWrongData" });
                foreach (var paragraph in info.Paragraphs)
                {
                    paragraph.Lines.Clear();
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Extension methods that replace null members of save infos in place with empty or default
    /// values, returning the same instance.
    /// </summary>
    internal static class StorageNullValueRepairman
    {
        public static void FixRichTextSaveInfo(RichTextSaveInfo info)
        {
            foreach (var paragraph in info.Paragraphs)
            {
                paragraph.FixNullValue();
            }
        }

        public static ParagraphSaveInfo FixNullValue(this ParagraphSaveInfo paragraph)
        {
            // A missing default run property gets a new RunSaveInfo, which is not itself passed
            // through FixNullValue; an existing one is repaired.
            if (paragraph.DefaultRunProperty == null)
            {
                paragraph.DefaultRunProperty = new RunSaveInfo();
            }
            else
            {
                paragraph.DefaultRunProperty.FixNullValue();
            }

            paragraph.TextRuns ??= new List<RunSaveInfo>();
            paragraph.TextMarkerSaveInfo ??= new MarkerSaveInfo();
            paragraph.Lines ??= new List<LineSaveInfo>();

            foreach (var textRun in paragraph.TextRuns)
            {
                textRun.FixNullValue();
            }

            return paragraph;
        }

        public static RunSaveInfo FixNullValue(this RunSaveInfo textRun)
        {
            textRun.Extensions ??= new List<Sytazo.Storage.SaveInfo>();
            textRun.Decoration ??= new Sytazo.Storage.Standard.TextDecorationCollection();
            textRun.TextEffects ??= new List<EffectSaveInfo>();
            // Missing brushes, font family and font style fall back to the shared TextContext
            // defaults, cast to storage types. Values already present are not overwritten.
            textRun.Background ??= (Sytazo.Storage.Standard.Brush)TextContext.DefaultBackground;
            textRun.FontFamily ??= TextContext.FontNameManager.DefaultFontName.ToSaveInfo();
            textRun.Foreground ??= (Sytazo.Storage.Standard.Brush)TextContext.DefaultForeground;
            textRun.FontStyle ??= (Sytazo.Storage.Standard.FontStyle)System.Windows.FontStyles.Normal;

            return textRun;
        }
    }
}
