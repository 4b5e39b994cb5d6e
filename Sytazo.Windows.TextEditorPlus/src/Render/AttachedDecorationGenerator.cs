/*
 * Converts the decoration properties of one laid-out line into rectangles stored on that line.
 * DecorationSegmentGenerator walks the line's char visuals and groups adjacent text characters
 * that carry the same single decoration into segments. RunTimeTextEditorDecorationGenerator then
 * measures an underline rectangle for each segment and appends it, with the run's render
 * foreground, to LineInfo.AttachedDecorationDataList. Both nested classes read the property
 * manager, paragraph node and paragraph held by the outer instance. Both map the line's character
 * index i to the document offset paragraph node start plus line paragraph offset plus i.
 */
using Sytazo.Windows.TextEditorPlus.Document;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Windows.TextEditorPlus.Render {
    /// <summary>
    /// 附加装饰生成器
    /// </summary>
    internal sealed class AttachedDecorationGenerator {
        public AttachedDecorationGenerator(PropertyManager propertyManager, ParagraphNode paragraphNode, ParagraphBase paragraph) {
            PropertyManager = propertyManager;
            ParagraphNode = paragraphNode;
            Paragraph = paragraph;
        }
        #region Context
        private PropertyManager PropertyManager { get; }
        private ParagraphNode ParagraphNode { get; }
        private ParagraphBase Paragraph { get; }
        #endregion
        #region DecorationGeneration
        /// <summary>
        /// 生成运行时装饰
        /// </summary>
        /// <param name="newLineInfo"></param>
        public void GenerateRunTimeTextEditorDecoration(LineInfo newLineInfo) {
            // A new generator is built on every call because its constructor snapshots values that
            // depend on newLineInfo; results are appended to the line's list without clearing it,
            // so a second call for the same line adds each decoration again.
            var generator = new RunTimeTextEditorDecorationGenerator(this, newLineInfo);
            generator.GenerateRunTimeTextEditorDecoration();
        }
        #region Line
        private class RunTimeTextEditorDecorationGenerator {
            /// <summary>
            /// These are fixed once per line in the constructor, where assignment order matters
            /// because later steps read earlier fields through their properties.
            /// </summary>
            private readonly int paragraphNodeStartOffset;
            private readonly int maxCharIndexInLine;
            private readonly int startOffset;
            private readonly RunProperty maxRunPropertyInLine;
            private readonly List<ICharVisual> charVisuals;
            private readonly List<List<int>> sameFontVariants;
            public RunTimeTextEditorDecorationGenerator(AttachedDecorationGenerator attachedDecorationGenerator, LineInfo newLineInfo) {
                AttachedDecorationGenerator = attachedDecorationGenerator;
                NewLineInfo = newLineInfo;
                // A line-relative index: it indexes CharVisuals directly and becomes a document
                // offset once StartOffset is added.
                maxCharIndexInLine = Paragraph.GetMaxCharIndexWithoutScript(newLineInfo);
                paragraphNodeStartOffset = ParagraphNode.StartOffset;
                // Example: a paragraph node at 100 and a line starting 12 characters into the
                // paragraph give 112, so the line's character 3 is at document offset 115.
                startOffset = paragraphNodeStartOffset + newLineInfo.LineProperty.ParagraphOffset;
                // Reads StartOffset and MaxCharIndexInLine, so it must stay after the lines that
                // assign them; placed earlier it would read 0 from the unassigned fields.
                maxRunPropertyInLine = PropertyManager.GetRunProperty(StartOffset + MaxCharIndexInLine);
                charVisuals = newLineInfo.CharVisuals;
                // Needs CharVisuals and StartOffset set above; the result groups line-relative
                // char indices into runs of one font variant, searched later for non-normal text.
                sameFontVariants = Paragraph.GetSeriesSameFontVariants(CharVisuals, StartOffset);
            }
            #region Context
            private ParagraphBase Paragraph => AttachedDecorationGenerator.Paragraph;
            private PropertyManager PropertyManager => AttachedDecorationGenerator.PropertyManager;
            private ParagraphNode ParagraphNode => AttachedDecorationGenerator.ParagraphNode;
            /// <summary>
            /// 段落节点偏移量
            /// </summary>
            private int ParagraphNodeStartOffset => paragraphNodeStartOffset;
            /// <summary>
            /// 行中最大值字符的索引
            /// </summary>
            private int MaxCharIndexInLine => maxCharIndexInLine;
            /// <summary>
            /// 行佛偏移量
            /// </summary>
            private int StartOffset => startOffset;
            /// <summary>
            /// 行中拥有最大字符属性
            /// </summary>
            private RunProperty MaxRunPropertyInLine => maxRunPropertyInLine;
            /// <summary>
            /// 字符的视觉
            /// </summary>
            private List<ICharVisual> CharVisuals => charVisuals;
            /// <summary>
            /// 连续的变体字体索引集合在段落中包括从段落继承的所有关联属性
            /// </summary>
            private List<List<int>> SameFontVariants => sameFontVariants;

            private AttachedDecorationGenerator AttachedDecorationGenerator { get; }
            private LineInfo NewLineInfo { get; }

            #endregion
            /// <summary>
            /// 将文档偏移量转成每行偏移量
            /// </summary>
            /// <param name="documentOffset">文档偏移量</param>
            /// <returns></returns>
            private int DocumentOffsetToLineOffset(DocumentOffset documentOffset) =>
                documentOffset - StartOffset;
            /// <summary>
            /// 生成运行时装饰
            /// </summary>
            public void GenerateRunTimeTextEditorDecoration() {
                var newLineInfo = NewLineInfo;
                // Segments arrive in line order and never span a non-text visual or a change of
                // decoration.
                var decorationSegmentGenerator = new DecorationSegmentGenerator(this.AttachedDecorationGenerator, NewLineInfo, StartOffset);
                foreach ((ISegment segment, TextEditorDecoration property) in decorationSegmentGenerator.GetDecorationAndArtSamePropertySegmentList()) {
                    int frontOffset = segment.StartOffset;
                    // The brush is read only at the segment's first character, so the whole
                    // segment is painted with that character's render foreground.
                    var runProperty =
                        PropertyManager.GetRenderRunProperty(frontOffset);
                    Brush brush = runProperty.Foreground;
                    // Only underline locations produce data; any other location throws and stops
                    // the whole line.
                    switch (property.TextDecorationLocation) {
                        case TextDecorationLocation.Underline: {
                            var underlineBounds = GetUnderlineBounds(segment, runProperty);
                            newLineInfo.AttachedDecorationDataList.Add(new AttachedDecorationData() {
                                TextEditorDecoration = property,
                                Bounds = underlineBounds,
                                Foreground = brush
                            });
                        }
                            break;
                        default:
                            throw new NotImplementedException("还没实现计算不是下标的方法");
                    }
                }
            }

            /// <summary>
            /// The rectangle spans the segment's char visuals horizontally and sits just above the
            /// bottom of a reference character vertically. For normal text the reference is the
            /// line's largest character. For any other font variant it is the largest character in
            /// the same-variant run that contains the segment start, and half its font size is
            /// used, which gives a thinner line placed closer to that character's bottom.
            /// </summary>
            private Rect GetUnderlineBounds(ISegment segment, RunProperty runProp) {
                double underlineFontSize;
                int maxFontSizeCharIndexInLine;
                if (runProp.FontVariants == FontVariants.Normal) {
                    underlineFontSize = MaxRunPropertyInLine.FontSize;
                    maxFontSizeCharIndexInLine = this.MaxCharIndexInLine;
                } else {
                    int segmentParagraphStartOffset = DocumentOffsetToLineOffset(segment.StartOffset);
                    // First assumes some run contains the segment start's line offset and throws
                    // InvalidOperationException otherwise.
                    var list = this.SameFontVariants.First((x) =>
                        x.Contains(segmentParagraphStartOffset)).ToList();
                    maxFontSizeCharIndexInLine = Paragraph.GetCurrentMaxFontSizeRunIndex(list, StartOffset);
                    underlineFontSize = PropertyManager.GetRunProperty(maxFontSizeCharIndexInLine + StartOffset).FontSize / 2;
                }
                // Example: normal text whose largest font size is 20 gives a thickness of 20 times
                // the ratio and a top 2.5 above the largest character's bottom; a variant run
                // whose largest size is 20 uses 10, halving the thickness and putting the top 1.25
                // above.
                double underlineThickness = underlineFontSize * Utils.InnerTextContext.UnderlineHeightRatio; //下划线厚度
                int paragraphStartOffset = NewLineInfo.LineProperty.ParagraphOffset;
                // Same as segment.StartOffset minus StartOffset: a segment at 115 with the node at
                // 100 and paragraph offset 12 gives index 3.
                int charVisualIndex = segment.StartOffset - ParagraphNodeStartOffset - paragraphStartOffset;
                // A segment covers only consecutive text visuals of this line, so the Length
                // visuals from the start index are exactly its characters; a range past the end of
                // CharVisuals would make GetRange throw.
                double width = CharVisuals.GetRange(charVisualIndex, segment.Length)
                    .Sum(x => x.Bounds.Width);
                var frontCharIndex = CharVisuals[charVisualIndex];
                var maxFontCharIndex = CharVisuals[maxFontSizeCharIndexInLine];
                var maxCharBounds = frontCharIndex.Bounds;
                var maxFontCharBounds = maxFontCharIndex.Bounds;
                // The left edge comes from the segment's own first character, while the height
                // comes from the reference character, so underlined segments with smaller text in
                // the same line still sit at one height.
                double left = maxCharBounds.X;
                double top = maxFontCharBounds.Bottom - underlineFontSize / 8;
                return new Rect(new Point(left, top), new Size(width, underlineThickness));
            }
        }
        /// <summary>
        /// 装饰段生成器
        /// </summary>
        private class DecorationSegmentGenerator {
            public DecorationSegmentGenerator(AttachedDecorationGenerator attachedDecorationGenerator,
                LineInfo newLineInfo, int startOffset) {
                AttachedDecorationGenerator = attachedDecorationGenerator;
                NewLineInfo = newLineInfo;
                StartOffset = startOffset;
            }

            /// <summary>
            /// 段落偏移量 当前行实际的偏移量，不考虑密码框显示的Offset
            /// </summary>
            private int StartOffset { get; }
            private AttachedDecorationGenerator AttachedDecorationGenerator { get; }
            private LineInfo NewLineInfo { get; }

            private PropertyManager PropertyManager => this.AttachedDecorationGenerator.PropertyManager;

            /// <summary>
            /// Scans the line once, left to right, keeping the open segment in
            /// decorationSegmentTemp and propertyTemp; both being null means no segment is open.
            /// Example: visuals a b c carrying underline U, then d with no decoration, then e with
            /// U, give two segments, one of length 3 at the line start and one of length 1 at the
            /// line start plus 4.
            /// </summary>
            public IReadOnlyList<(ISegment segment, TextEditorDecoration property)>
                GetDecorationAndArtSamePropertySegmentList() {
                var newLineInfo = NewLineInfo;
                int startOffset = StartOffset;
                var propertyManager = PropertyManager;
                var list = new List<(ISegment segment, TextEditorDecoration property)>();
                CharDecorationPropertySegment? decorationSegmentTemp = null;
                TextEditorDecoration? propertyTemp = null;
                for (int i = 0; i < newLineInfo.CharVisualsCount; i++) {
                    // Non-text visuals end the current segment, so a segment never bridges them
                    // and its Length counts only the text characters it covers.
                    if (newLineInfo.CharVisuals[i] is TextCharVisual) {
                        // i counts every visual, non-text ones included, so document offsets stay
                        // aligned with CharVisuals indices.
                        int documentOffset = startOffset + i;
                        var runProperty =
                            propertyManager.GetRunProperty(documentOffset);
                        var decorationRunProperty = runProperty.RunTimeAttachedRunPropertyCollection
                            .GetProperty<TextEditorDecorationCollection>();
                        // 装饰手动匹配边界（如果下次没有装饰或者装饰时不一样的话那么结束当前段）
                        if (decorationRunProperty == null || decorationRunProperty.Count == 0) {
                            decorationSegmentTemp = null;
                            propertyTemp = null;
                            continue;
                        }
                        if (decorationRunProperty.Count == 1) {
                            var decorationProperty = decorationRunProperty[0];
                            // The tuple holds the segment object itself, so later Length
                            // increments on decorationSegmentTemp update the entry already in the
                            // list.
                            if (decorationSegmentTemp == null && propertyTemp == null) {
                                decorationSegmentTemp = new CharDecorationPropertySegment(documentOffset);
                                propertyTemp = decorationProperty;
                                list.Add((segment: decorationSegmentTemp, property: propertyTemp));
                                continue;
                            }

                            // Equals decides whether this character continues the open segment; a
                            // different decoration starts a new segment directly after it.
                            if (propertyTemp!.Equals(decorationProperty)) {
                                // 长度加1
                                decorationSegmentTemp!.Length += 1;
                            } else {
                                decorationSegmentTemp = new CharDecorationPropertySegment(documentOffset);
                                propertyTemp = decorationProperty;
                                list.Add((segment: decorationSegmentTemp, property: propertyTemp));
                            }
                        } else {
                            throw new NotImplementedException("还没实现支持多个装饰");
                        }
                    } else {
                        decorationSegmentTemp = null;
                        propertyTemp = null;
                    }
                }

                return list;
            }
        }
        #endregion
        #endregion
    }
    /// <summary>
    /// 字符装饰属性的段
    /// </summary>
    internal class CharDecorationPropertySegment : ISegment {
        /// <summary>
        /// Length starts at 1 because a segment is created on its first character. EndOffset is
        /// exclusive: start 112 with Length 3 gives 115. While Length stays positive, FrontOffset
        /// equals StartOffset and BehindOffset equals EndOffset.
        /// </summary>
        public CharDecorationPropertySegment(int startOffset) {
            StartOffset = startOffset;
        }

        /// <inheritdoc />
        public int StartOffset { get; }
        /// <inheritdoc />
        public int Length { get; set; } = 1;
        /// <inheritdoc />
        public int EndOffset => StartOffset + Length;
        /// <inheritdoc />
        public int FrontOffset => EndOffset >= StartOffset ? StartOffset : EndOffset;
        /// <inheritdoc />
        public int BehindOffset => EndOffset <= StartOffset ? StartOffset : EndOffset;
    }
}
