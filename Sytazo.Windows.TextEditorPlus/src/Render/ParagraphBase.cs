/*
 * BuildRenderData(double) is the full layout pipeline. It reads the paragraph property, breaks
 * characters into lines, and runs the subclass steps on each line (direction blocks, baseline,
 * scripts, logical center, spacing, alignment, underline). It then adds decorations, converts the
 * lines to render data, adds effects, and totals the paragraph size. The segment overload runs
 * that pipeline and compares line ranges with the previous layout to find the first line to
 * redraw. Lines and LineRenderData share indexes, so the query methods are valid only after a
 * build. The helpers group a line's characters by run property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Extensions;
using Sytazo.Windows.TextEditorPlus.Utils;

namespace Sytazo.Windows.TextEditorPlus.Render
{
    /// <summary>
    /// 段落的排版：把段落的字符断成行，再按排列方向调整每一行的基线、上下标、行距和对齐，
    /// 生成渲染数据。沿行的方向称为宽度，行的叠放方向称为高度，横排竖排由子类决定。
    /// </summary>
    internal abstract class ParagraphBase
    {
        protected ParagraphBase(CharsManager charsManager, PropertyManager propertyManager,
            ParagraphNode paragraphNode, ITextGeometryRender textGeometryRender)
        {
            CharsManager = charsManager;
            PropertyManager = propertyManager;
            ParagraphNode = paragraphNode;
            TextGeometryRender = textGeometryRender;
        }

        #region 属性

        internal CharsManager CharsManager { get; }

        internal PropertyManager PropertyManager { get; }

        internal ParagraphNode ParagraphNode { get; }

        internal ITextGeometryRender TextGeometryRender { get; }

        /// <summary>
        /// 排版的行信息
        /// </summary>
        internal List<LineInfo> Lines { get; private set; } = new List<LineInfo>();

        /// <summary>
        /// 每行的渲染数据
        /// </summary>
        internal List<LineRenderData> LineRenderData { get; private set; } = new List<LineRenderData>();

        /// <summary>
        /// 每行在段落中的偏移和长度
        /// </summary>
        internal List<LineProperty> ParagraphLineInfoRenderedData { get; private set; } = new List<LineProperty>();

        /// <summary>
        /// 排版时使用的段落属性
        /// </summary>
        internal ParagraphProperty TargetParagraphProperty { get; private set; }

        /// <summary>
        /// 段落的项目符号和缩进
        /// </summary>
        internal ParagraphTextBeforeData ParagraphTextBeforeData { get; set; } = new ParagraphTextBeforeData();

        /// <summary>
        /// 段落在叠放方向的起点
        /// </summary>
        internal double VisualTop { get; set; }

        /// <summary>
        /// 段落在叠放方向的尺寸，包括段前段后间距
        /// </summary>
        internal double VisualHeight { get; private set; }

        /// <summary>
        /// 段落沿行方向的尺寸
        /// </summary>
        internal double VisualWidth { get; private set; }

        /// <summary>
        /// 上一次排版的宽度
        /// </summary>
        internal double LastRenderWidth { get; private set; }

        /// <summary>
        /// 渲染数据是否仍然有效
        /// </summary>
        internal bool IsAlive { get; set; }

        /// <summary>
        /// 文档第一段的第一行在 FirstLineShrink 策略下不加行距
        /// </summary>
        internal bool IsFirstLineShrink => ParagraphNode.ParagraphNumber == 1
                                           && PropertyManager.LineSpacingStrategy == LineSpacingStrategy.FirstLineShrink;

        /// <summary>
        /// 第一行上下标超出行顶部的距离
        /// </summary>
        internal double DeltaOutlineTop => LineRenderData.Count == 0
            ? 0
            : Math.Abs(LineRenderData[0].Top - LineRenderData[0].OutlineTop);

        /// <summary>
        /// 最后一行上下标超出行底部的距离
        /// </summary>
        internal double DeltaOutlineBottom => LineRenderData.Count == 0
            ? 0
            : Math.Abs(LineRenderData[LineRenderData.Count - 1].OutlineBottom - LineRenderData[LineRenderData.Count - 1].Bottom);

        #endregion

        #region 排版

        /// <summary>
        /// 重新排版，返回需要重绘的第一行
        /// </summary>
        internal int BuildRenderData(ISegment segment, double renderWidth)
        {
            // The previous line ranges and width are captured first because the rebuild below
            // replaces both.
            var oldLines = ParagraphLineInfoRenderedData;
            var oldRenderWidth = LastRenderWidth;
            BuildRenderData(renderWidth);
            if (!Converter.AreEquals(oldRenderWidth, renderWidth))
            {
                return 0;
            }

            // 在修改范围之前且行的范围没有变化的行不需要重绘
            var changeOffset = segment.FrontOffset - ParagraphNode.StartOffset;
            // Only lines present in both layouts are compared.
            var count = Math.Min(oldLines.Count, ParagraphLineInfoRenderedData.Count);
            for (var i = 0; i < count; i++)
            {
                var oldLine = oldLines[i];
                var newLine = ParagraphLineInfoRenderedData[i];
                if (oldLine.ParagraphOffset != newLine.ParagraphOffset || oldLine.Length != newLine.Length
                    || newLine.ParagraphOffset + newLine.Length >= changeOffset
                    || TargetParagraphProperty.TextAlignment != TextAlignment.Left)
                {
                    return i;
                }
            }

            // All shared lines are unchanged. The result is the first line past them, which is the
            // new line count when the layout shrank.
            return count;
        }

        /// <summary>
        /// 按给定宽度排版整个段落
        /// </summary>
        internal void BuildRenderData(double renderWidth)
        {
            // Stored before layout so the next call to the segment overload compares against this
            // width.
            LastRenderWidth = renderWidth;
            // ParagraphNumber counts from 1 (the first paragraph is number 1 in this class), so 1
            // is subtracted to get the property index.
            TargetParagraphProperty = PropertyManager.GetParagraphProperty(ParagraphNode.ParagraphNumber - 1);

            var lines = BuildLines(renderWidth);
            Lines = lines;
            // Default bounds are set for every line before the per-line steps, which fall back to
            // DefaultRunBounds when a line has no suitable character.
            FillLineInfosDefaultBounds(lines);
            for (var i = 0; i < lines.Count; i++)
            {
                var line = lines[i];
                // An empty line skips the character steps but still gets line spacing and
                // alignment, so it still produces render data with a height.
                if (line.CharVisuals.Any())
                {
                    ArrangeBlocks(BuildBlocks(line.CharVisuals));
                    AdaptBaseLine(line);
                    AdaptScript(line);
                    AdaptLogicalCenter(line);
                }

                // Only the first line of the first paragraph under FirstLineShrink is laid out
                // without extra line space.
                AdaptLineSpace(line, !(i == 0 && IsFirstLineShrink));
                AdaptHorizontalAlignment(line);
                if (line.CharVisuals.Any())
                {
                    GenerateUnderline(line);
                }
            }

            // Decorations and effects run over the whole paragraph after every line has its final
            // position.
            GenerateTextEditorDecoration(lines);
            var lineRenderData = ConvertLineInfoToLineRenderData(lines, renderWidth);
            GenerateTextEffects(lines, lineRenderData);
            LineRenderData = lineRenderData;
            // This snapshot of line ranges is what the next segment-based build compares against.
            ParagraphLineInfoRenderedData = lines.Select(x => x.LineProperty).ToList();

            // Example: ParagraphBefore 10, line heights 20 and 24, ParagraphAfter 6 gives 60. The
            // first paragraph drops the before value and the last drops the after value.
            VisualHeight = GetRenderParagraphBefore() + lineRenderData.Sum(x => x.Height) + GetRenderParagraphAfter();
            // The widest line sets the paragraph width. With no lines the width is 0.
            VisualWidth = lineRenderData.Count == 0 ? 0 : lineRenderData.Max(x => x.Width);
        }

        /// <summary>
        /// 断行：依次放入字符，放不下时换行，英文等连续词组整体换行，蒙文等连写文字由 BuildMongolian 排版
        /// </summary>
        private List<LineInfo> BuildLines(double renderWidth)
        {
            var lines = new List<LineInfo>();
            var paragraphStart = ParagraphNode.StartOffset;
            var paragraphLength = ParagraphNode.Length;
            var isWrap = PropertyManager.TextWrapping != TextWrapping.NoWrap;
            // GetRenderWidthInner picks the first-line indent only for the paragraph's start
            // offset, so paragraphStart + 1 stands for any later line.
            var firstRenderInner = GetRenderWidthInner(renderWidth, paragraphStart);
            var notFirstRenderInner = GetRenderWidthInner(renderWidth, paragraphStart + 1);

            var line = new LineInfo();
            // available is the width this line may use, and position is the width already used
            // along it. NewLine resets both.
            var available = firstRenderInner;
            double position = 0;

            // Closes the current line just before paragraphOffset and opens the next one there.
            // For example, with the line at offset 0, NewLine(5) gives it length 5 and the new
            // line starts at 5 with the non-first-line width.
            void NewLine(int paragraphOffset)
            {
                line.LineProperty.Length = paragraphOffset - line.LineProperty.ParagraphOffset;
                lines.Add(line);
                line = new LineInfo { LineProperty = new LineProperty { ParagraphOffset = paragraphOffset } };
                available = notFirstRenderInner;
                position = 0;
            }

            // i is relative to the paragraph, and documentOffset is the absolute offset of the
            // same character.
            for (var i = 0; i < paragraphLength; i++)
            {
                var documentOffset = paragraphStart + i;
                var charObject = CharsManager.GetCharAt(documentOffset);
                if (charObject is ExtensionalChar extensionalChar)
                {
                    var view = RenderExtensionalChar(extensionalChar, PropertyManager.GetRenderRunProperty(documentOffset));
                    var width = ExtensionalCharWidth(extensionalChar);
                    // position > 0 keeps an item wider than the line on an empty line, rather than
                    // breaking before it and leaving an empty line behind.
                    if (isWrap && position > 0 && position + width > available)
                    {
                        NewLine(i);
                    }

                    line.CharVisuals.Add(new ExtensionCharVisual
                    {
                        View = view,
                        Bounds = GetExtensionalCharBounds(position, extensionalChar),
                        LogicalCenter = extensionalChar.LogicalCenter,
                        IsNeedRotationUnderVertical = extensionalChar.IsNeedRotationUnderVertical,
                        IsHitTestVisible = extensionalChar.HitTestEnable
                    });
                    position += width;
                    continue;
                }

                var text = charObject.ToText();
                // A ligature run is laid out by BuildMongolian, which may consume several
                // characters and decide the line break itself.
                if (TextUtilities.IsLigature(text))
                {
                    // 不换行时按 32000 这个排版时当作不限宽的宽度排版
                    var (newRenderInner, lastOffset, charVisuals, isNeedWrap) = BuildMongolian(documentOffset,
                        isWrap ? available : InnerTextContext.MaxWidth, position, isWrap ? notFirstRenderInner : InnerTextContext.MaxWidth);
                    line.CharVisuals.AddRange(charVisuals);
                    if (line.CharVisuals.Any())
                    {
                        // Position is recomputed from the whole line's used width, because the
                        // run's visuals are placed by BuildMongolian, not by advancing one width
                        // per character.
                        position = GetRenderUsedWidth(line);
                    }

                    // Jumps to the last offset BuildMongolian consumed, and the loop's i++ moves
                    // past it. For example, paragraphStart 100 and lastOffset 107 set i to 7, and
                    // the next character handled is at paragraph offset 8.
                    i = lastOffset - paragraphStart;
                    // A break is made only if characters remain. The new line takes the width
                    // BuildMongolian returned, replacing the one NewLine just set.
                    if (isNeedWrap && i + 1 < paragraphLength)
                    {
                        NewLine(i + 1);
                        available = newRenderInner;
                    }

                    continue;
                }

                var charGeometryInfo = CharsManager.GeometryPool.GetCharGeometriesInfo(documentOffset);
                // The width along the line comes from the subclass, so vertical layouts can use
                // the glyph's height.
                var charWidth = CurrentGeometryWidth(charGeometryInfo);
                if (isWrap && position > 0)
                {
                    // 连续词组放不下当前行但放得下整行时，整个词组换到下一行
                    if (CharsManager.TryGetOriginalContinuousPhraseGroup(documentOffset, out var phrase)
                        && phrase.Index == documentOffset)
                    {
                        // The phrase is checked only at its first character, and its length is
                        // clipped to the paragraph end. For example, a paragraph covering 100–119
                        // with a 10-character phrase at 115 measures only 5 characters.
                        var phraseLength = Math.Min(phrase.Length, paragraphStart + paragraphLength - documentOffset);
                        var phraseWidth = GetContinuousPhraseGroupWidth(new PhraseSegment
                        {
                            Index = documentOffset, Length = phraseLength
                        });
                        // The phrase moves to a new line only if it would overflow here but fits
                        // on a fresh line. A longer phrase stays and breaks character by character
                        // below.
                        if (position + phraseWidth > available && phraseWidth <= notFirstRenderInner)
                        {
                            NewLine(i);
                        }
                    }

                    // After the phrase break above, position is 0, so this check cannot add a
                    // second break for the same character.
                    if (position > 0 && position + charWidth > available)
                    {
                        NewLine(i);
                    }
                }

                line.CharVisuals.Add(BuildTextCharVisual(charObject, charGeometryInfo, documentOffset, position));
                position += charWidth;
            }

            // The final line is always added, even when empty, so every paragraph (an empty one
            // included) yields at least one line.
            line.LineProperty.Length = paragraphLength - line.LineProperty.ParagraphOffset;
            lines.Add(line);
            return lines;
        }

        private TextCharVisual BuildTextCharVisual(ICharObject charObject, CharGeometryInfo charGeometryInfo,
            int documentOffset, double position)
        {
            var geometry = charGeometryInfo.Geometry;
            // Empty geometries share Geometry.Empty, and others are cloned so the visual holds its
            // own copy rather than the pool's instance. Characters that are not TextChar are
            // treated as neutral in direction.
            var textCharVisual = new TextCharVisual
            {
                Bounds = GetCharVisualBounds(position, charGeometryInfo.Size),
                TextGeometry = geometry.IsEmpty() ? Geometry.Empty : geometry.Clone(),
                Matrix = geometry.Transform.Value,
                GlyphData = charGeometryInfo.Data,
                Foreground = PropertyManager.GetRenderRunProperty(documentOffset).Foreground,
                Direction = charObject is TextChar textChar
                    ? TextUtilities.GetFlowDirection(textChar)
                    : CharFlowDirection.Neutral
            };
            // The subclass moves the glyph into position for its layout direction after the bounds
            // are set.
            TransformTextChar(position, textCharVisual);
            return textCharVisual;
        }

        /// <summary>
        /// 把一行的字符按方向分块，中性字符跟随两侧相同的方向，否则跟随段落方向
        /// </summary>
        private List<Block> BuildBlocks(List<ICharVisual> charVisuals)
        {
            var paragraphDirection = TargetParagraphProperty.Direction;
            var directions = new FlowDirection?[charVisuals.Count];
            for (var i = 0; i < charVisuals.Count; i++)
            {
                // Neutral characters get null here and are resolved in the next pass.
                directions[i] = charVisuals[i].Direction switch
                {
                    CharFlowDirection.LeftToRight => FlowDirection.LeftToRight,
                    CharFlowDirection.RightToLeft => FlowDirection.RightToLeft,
                    _ => null
                };
            }

            // Each run of neutral characters takes its neighbours' direction when both neighbours
            // exist and agree, and the paragraph direction otherwise. For example, RTL, neutral,
            // neutral, RTL resolves to all RTL. In an LTR paragraph, LTR, neutral, RTL gives the
            // neutral LTR, and a neutral at the line start always takes the paragraph direction.
            for (var i = 0; i < directions.Length; i++)
            {
                if (directions[i] != null)
                {
                    continue;
                }

                var end = i;
                while (end < directions.Length && directions[end] == null)
                {
                    end++;
                }

                var before = i > 0 ? directions[i - 1] : null;
                var after = end < directions.Length ? directions[end] : null;
                var resolved = before != null && before == after ? before.Value : paragraphDirection;
                for (var k = i; k < end; k++)
                {
                    directions[k] = resolved;
                }

                // Skips the run just resolved, and the loop's i++ lands on the first non-neutral
                // character after it.
                i = end - 1;
            }

            var blocks = new List<Block>();
            var start = 0;
            // i runs up to Count so the last block is closed. Each block is a maximal run of one
            // direction. For example, LTR, LTR, RTL gives blocks [0,2) LTR and [2,3) RTL. After
            // the pass above every entry has a value, so .Value cannot fail.
            for (var i = 1; i <= charVisuals.Count; i++)
            {
                if (i == charVisuals.Count || directions[i] != directions[start])
                {
                    blocks.Add(BuildBlock(charVisuals.GetRange(start, i - start), directions[start].Value));
                    start = i;
                }
            }

            return blocks;
        }

        #endregion

        #region 子类的排版步骤

        protected abstract void ArrangeBlocks(List<Block> blocks);

        protected abstract Block BuildBlock(List<ICharVisual> charVisuals, FlowDirection direction);

        protected abstract void FillLineInfosDefaultBounds(List<LineInfo> lines);

        protected abstract void AdaptBaseLine(LineInfo newLineInfo);

        protected abstract void AdaptScript(LineInfo newLineInfo);

        protected abstract void AdaptLogicalCenter(LineInfo lineInfo);

        protected abstract void AdaptLineSpace(LineInfo newLineInfo, bool shouldLineExpand);

        protected abstract void AdaptHorizontalAlignment(LineInfo newLineInfo);

        protected abstract void GenerateUnderline(LineInfo newLineInfo);

        protected abstract void GenerateTextEditorDecoration(List<LineInfo> newLineInfos);

        protected abstract List<LineRenderData> ConvertLineInfoToLineRenderData(List<LineInfo> lines, double renderWidth);

        protected abstract void GenerateTextEffects(List<LineInfo> newLineInfo, List<LineRenderData> lineRenderData);

        protected abstract double GetRenderUsedWidth(LineInfo newLineInfo);

        protected abstract double CurrentGeometryWidth(CharGeometryInfo charGeometryInfo);

        protected abstract double GetContinuousPhraseGroupWidth(PhraseSegment phraseSegment);

        protected abstract double ExtensionalCharWidth(ExtensionalChar extensionalChar);

        protected abstract Rect GetCharVisualBounds(double position, Size size);

        protected abstract Rect GetMongolianCharBounds(double position, Size size);

        protected abstract Rect GetExtensionalCharBounds(double position, ExtensionalChar extensionalChar);

        protected abstract void TransformTextChar(double offset, TextCharVisual textCharVisual);

        /// <summary>
        /// The tuple is, in order: the width for the next line, the last document offset consumed,
        /// the visuals built, and whether a line break must follow. BuildLines reads it in that
        /// order.
        /// </summary>
        protected abstract (double, int, List<ICharVisual>, bool) BuildMongolian(int startOffset,
            double renderWidthInner, double offset, double notFirstRenderInner);

        protected abstract (Geometry textGeometry, TextCharGlyphData textCharGlyphData) BuildMongolianTextGeometry(
            RunProperty runProperty, string text);

        protected abstract Rect GetNormalBoundsInner(LineInfo lineInfo, RunProperty runProp, int index);

        protected virtual UIElement RenderExtensionalChar(ExtensionalChar extensionalChar, RunProperty runProperty)
        {
            return extensionalChar.Render(runProperty);
        }

        internal abstract CaretOffset GetCaretOffsetByParagraphPosition(Point paragraphPosition);

        internal abstract DocumentOffset GetDocumentOffsetByPositionFromRunBounds(Point position);

        internal abstract Rect GetRunBoundsByCaretOffset(CaretOffset caretOffset);

        #endregion

        #region 排版辅助

        /// <summary>
        /// 行可用的宽度，首行减去首行缩进，其它行减去左边距
        /// </summary>
        protected double GetRenderWidthInner(double renderWidth, int documentOffset)
        {
            // Example: renderWidth 400 with a first-line indent of 24 leaves 376 for the first
            // line.
            var indent = documentOffset == ParagraphNode.StartOffset
                ? ParagraphTextBeforeData.FirstLineTextIndent
                : ParagraphTextBeforeData.NotFirstLineTextIndent;
            return renderWidth - indent;
        }

        /// <summary>
        /// 行距：设置了固定值行高时取固定行高超出字高的部分，否则按倍数计算
        /// </summary>
        internal double GetRenderLineSpace(RunProperty runProperty)
        {
            // NaN means no fixed line height. A missing paragraph property is treated the same way
            // and falls back to a spacing multiple of 1.
            var fixedLineSpacing = TargetParagraphProperty?.FixedLineSpacing ?? double.NaN;
            if (!double.IsNaN(fixedLineSpacing))
            {
                // Example: fixed spacing 30 and a default character height of 20 give 10. A fixed
                // value below the character height gives a negative result.
                return fixedLineSpacing - TextHelperInner.BuildDefaultCharSize(runProperty).Height;
            }

            return LineSpaceHelper.CalcRenderLineSpace(runProperty, TargetParagraphProperty?.LineSpacing ?? 1);
        }

        /// <summary>
        /// 段前间距，第一段没有
        /// </summary>
        internal double GetRenderParagraphBefore()
        {
            return ParagraphNode.ParagraphNumber == 1 ? 0 : TargetParagraphProperty.ParagraphBefore;
        }

        /// <summary>
        /// 段后间距，最后一段没有
        /// </summary>
        internal double GetRenderParagraphAfter()
        {
            return ParagraphNode.ParagraphNumber == CharsManager.ParagraphTree.ParagraphCount
                ? 0
                : TargetParagraphProperty.ParagraphAfter;
        }

        /// <summary>
        /// 平移一行的字符及其默认字符范围
        /// </summary>
        protected void TransformCharAndBounds(LineInfo lineInfo, double xOffset, double yOffset)
        {
            // Text visuals have their glyph geometry moved as well as their bounds, and other
            // visuals only move their bounds.
            foreach (var charVisual in lineInfo.CharVisuals)
            {
                if (charVisual is TextCharVisual textCharVisual)
                {
                    TextHelperInner.TransformTextChar(textCharVisual, xOffset, yOffset);
                }

                charVisual.Bounds = TextHelperInner.OffsetRect(charVisual.Bounds, xOffset, yOffset);
            }

            // Default bounds move with the line so later fallbacks to them stay aligned with the
            // moved characters.
            lineInfo.DefaultRunBounds = TextHelperInner.OffsetRect(lineInfo.DefaultRunBounds, xOffset, yOffset);
        }

        /// <summary>
        /// Index i in a line's CharVisuals is read as document offset lineStart + i, so these
        /// helpers rely on exactly one visual per character, in order.
        /// </summary>
        private RunProperty GetRunPropertyInLine(int lineStartOffset, int index) =>
            PropertyManager.GetRunProperty(lineStartOffset + index);

        private int GetLineStartOffset(LineInfo lineInfo) => ParagraphNode.StartOffset + lineInfo.LineProperty.ParagraphOffset;

        /// <summary>
        /// 行内属性相同的文本字符索引，不要求连续
        /// </summary>
        protected List<List<int>> GetSamePropIndexes(LineInfo lineInfo)
        {
            // Groups equal run properties with a linear search over the groups found so far. For
            // example, properties A, B, A give [[0,2],[1]]. Non-text visuals are left out.
            var startOffset = GetLineStartOffset(lineInfo);
            var result = new List<(RunProperty property, List<int> indexes)>();
            for (var i = 0; i < lineInfo.CharVisualsCount; i++)
            {
                if (!(lineInfo.CharVisuals[i] is TextCharVisual))
                {
                    continue;
                }

                var runProperty = GetRunPropertyInLine(startOffset, i);
                var group = result.FirstOrDefault(x => Converter.AreEquals(x.property, runProperty));
                // FirstOrDefault on a tuple list returns a tuple with null indexes when no group
                // matches.
                if (group.indexes == null)
                {
                    result.Add((runProperty, new List<int> { i }));
                }
                else
                {
                    group.indexes.Add(i);
                }
            }

            return result.Select(x => x.indexes).ToList();
        }

        /// <summary>
        /// 行内属性相同的连续字符索引
        /// </summary>
        protected List<List<int>> GetSeriesSamePropIndexes(LineInfo lineInfo)
        {
            var startOffset = GetLineStartOffset(lineInfo);
            return GetSeriesSameScriptPropIndexes(startOffset, Enumerable.Range(0, lineInfo.CharVisualsCount).ToList());
        }

        /// <summary>
        /// 把索引分成属性相同的连续段
        /// </summary>
        protected List<List<int>> GetSeriesSameScriptPropIndexes(int startOffset, List<int> indexes)
        {
            var result = new List<List<int>>();
            RunProperty last = null;
            // Starting at int.MinValue makes the first index open a group. A new group also starts
            // at any gap in the indexes or property change. For example, indexes 0, 1, 3 with one
            // property give [[0,1],[3]].
            var lastIndex = int.MinValue;
            foreach (var index in indexes)
            {
                var runProperty = GetRunPropertyInLine(startOffset, index);
                if (result.Count == 0 || index != lastIndex + 1 || !Converter.AreEquals(last, runProperty))
                {
                    result.Add(new List<int>());
                }

                result[result.Count - 1].Add(index);
                last = runProperty;
                lastIndex = index;
            }

            return result;
        }

        /// <summary>
        /// 上标或下标相同的连续文本字符索引
        /// </summary>
        internal List<List<int>> GetSeriesSameFontVariants(List<ICharVisual> charVisuals, int startOffset)
        {
            var result = new List<List<int>>();
            // Only superscript or subscript text characters are collected. A normal or non-text
            // character in between resets lastVariants, so the next script character opens a new
            // group. For example, sup, sup, normal, sup gives [[0,1],[3]], and sup followed
            // directly by sub gives two groups.
            var lastVariants = FontVariants.Normal;
            for (var i = 0; i < charVisuals.Count; i++)
            {
                var variants = charVisuals[i] is TextCharVisual
                    ? GetRunPropertyInLine(startOffset, i).FontVariants
                    : FontVariants.Normal;
                if (variants != FontVariants.Normal)
                {
                    if (lastVariants != variants)
                    {
                        result.Add(new List<int>());
                    }

                    result[result.Count - 1].Add(i);
                }

                lastVariants = variants;
            }

            return result;
        }

        /// <summary>
        /// 带下划线或超链接且属性相同的连续文本字符段，段的偏移相对行首
        /// </summary>
        protected List<ISegment> GetUnderLineAndArtSamePropIndexes(LineInfo lineInfo, int startOffset)
        {
            var result = new List<ISegment>();
            RunProperty last = null;
            var start = -1;
            // The loop runs one past the end so a segment still open at the last character is
            // closed. Non-text and undecorated characters count as null.
            for (var i = 0; i <= lineInfo.CharVisualsCount; i++)
            {
                RunProperty runProperty = null;
                if (i < lineInfo.CharVisualsCount && lineInfo.CharVisuals[i] is TextCharVisual)
                {
                    // Reads the render run property, unlike the other helpers here, which use
                    // GetRunProperty.
                    runProperty = PropertyManager.GetRenderRunProperty(startOffset + i);
                    if (runProperty.Hyperlink == null && !runProperty.TextDecoration.Any())
                    {
                        runProperty = null;
                    }
                }

                // When start ≥ 0 the previous character had a property, so last is never null
                // here. For example, underlined 0–2, plain 3 and hyperlink 4 give segments (0,3)
                // and (4,1).
                if (start >= 0 && (runProperty == null || !IsSameUnderline(last, runProperty)))
                {
                    result.Add(new SimpleSegment(start, i - start));
                    start = -1;
                }

                if (runProperty != null && start < 0)
                {
                    start = i;
                }

                last = runProperty;
            }

            return result;
        }

        /// <summary>
        /// Two runs stay in one segment only if all seven attributes match. A change of foreground
        /// or effect therefore splits an underline even when the decoration is the same.
        /// </summary>
        private static bool IsSameUnderline(RunProperty first, RunProperty second)
        {
            return Converter.AreEquals(first.Hyperlink, second.Hyperlink)
                   && Converter.AreEquals(first.TextDecoration, second.TextDecoration)
                   && Converter.AreEquals(first.UnderlineBrush, second.UnderlineBrush)
                   && Converter.AreEquals(first.UnderlineDashStyle, second.UnderlineDashStyle)
                   && Converter.AreEquals(first.Foreground, second.Foreground)
                   && first.FontVariants == second.FontVariants
                   && Converter.AreEquals(first.EffectsArgs, second.EffectsArgs);
        }

        /// <summary>
        /// 行内非上下标字符中字号最大的字符索引，没有时取全部字符中字号最大的
        /// </summary>
        internal int GetMaxCharIndexWithoutScript(LineInfo lineInfo)
        {
            var startOffset = GetLineStartOffset(lineInfo);
            // Prefers normal text characters. If there are none, every visual competes, using the
            // font size of its run property.
            var normalIndexes = Enumerable.Range(0, lineInfo.CharVisualsCount)
                .Where(i => lineInfo.CharVisuals[i] is TextCharVisual
                            && GetRunPropertyInLine(startOffset, i).FontVariants == FontVariants.Normal)
                .ToList();
            if (!normalIndexes.Any())
            {
                normalIndexes = Enumerable.Range(0, lineInfo.CharVisualsCount).ToList();
            }

            // An empty line yields index 0.
            return normalIndexes.Any() ? GetCurrentMaxFontSizeRunIndex(normalIndexes, startOffset) : 0;
        }

        /// <summary>
        /// 索引中字号最大的字符索引
        /// </summary>
        internal int GetCurrentMaxFontSizeRunIndex(List<int> indexes, int startOffset)
        {
            // indexes must not be empty, or First throws. The strict comparison below keeps the
            // earliest index on ties.
            var maxIndex = indexes.First();
            var maxFontSize = double.MinValue;
            foreach (var index in indexes)
            {
                var fontSize = GetRunPropertyInLine(startOffset, index).FontSize;
                if (fontSize > maxFontSize)
                {
                    maxFontSize = fontSize;
                    maxIndex = index;
                }
            }

            return maxIndex;
        }

        /// <summary>
        /// index 之前最近的非上下标文本字符，没有时取之后的，都没有时为 -1
        /// </summary>
        protected int GetLastTextCharIndex(LineInfo lineInfo, int index)
        {
            var startOffset = GetLineStartOffset(lineInfo);
            // Unlike GetNormalRunBounds, this also requires a TextChar at the document offset.
            bool IsNormalText(int i) => lineInfo.CharVisuals[i] is TextCharVisual
                                        && CharsManager.GetCharAt(startOffset + i) is TextChar
                                        && GetRunPropertyInLine(startOffset, i).FontVariants == FontVariants.Normal;
            // Searches backwards from just before index, clamped to the line's end, and then
            // forwards. The character at index itself is never returned.
            for (var i = Math.Min(index, lineInfo.CharVisualsCount) - 1; i >= 0; i--)
            {
                if (IsNormalText(i))
                {
                    return i;
                }
            }

            for (var i = index + 1; i < lineInfo.CharVisualsCount; i++)
            {
                if (IsNormalText(i))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// 行内索引处字符的字形范围，放在行的基线上；索引小于 0 时取行的默认字符范围
        /// </summary>
        protected Rect GetNormalBounds(LineInfo lineInfo, int index)
        {
            // The -1 that GetLastTextCharIndex returns when no plain text character exists leads
            // here.
            if (index < 0)
            {
                return lineInfo.DefaultRunBounds;
            }

            var documentOffset = GetLineStartOffset(lineInfo) + index;
            // GetNormalBoundsInner receives the document offset in its index parameter, not the
            // position in the line.
            return GetNormalBoundsInner(lineInfo, PropertyManager.GetRunProperty(documentOffset), documentOffset);
        }

        /// <summary>
        /// 上下标参照的普通字符范围：之前最近的普通字符，没有时取之后的，都没有时取默认字符范围
        /// </summary>
        protected Rect GetNormalRunBounds(int index, LineInfo lineInfo, int startOffset)
        {
            // Returns bounds already laid out in the line rather than recomputing them, and does
            // not check the character type.
            bool IsNormal(int i) => lineInfo.CharVisuals[i] is TextCharVisual
                                    && GetRunPropertyInLine(startOffset, i).FontVariants == FontVariants.Normal;
            for (var i = index - 1; i >= 0; i--)
            {
                if (IsNormal(i))
                {
                    return lineInfo.CharVisuals[i].Bounds;
                }
            }

            for (var i = index + 1; i < lineInfo.CharVisualsCount; i++)
            {
                if (IsNormal(i))
                {
                    return lineInfo.CharVisuals[i].Bounds;
                }
            }

            return lineInfo.DefaultRunBounds;
        }

        #endregion

        #region 查询

        /// <summary>
        /// Returns -1 when the render data is not from this paragraph.
        /// </summary>
        internal int GetLineIndex(LineRenderData lineRenderData) => LineRenderData.IndexOf(lineRenderData);

        /// <summary>
        /// 行首在段落中的偏移
        /// </summary>
        internal int GetParagraphOffset(LineRenderData lineRenderData) =>
            Lines[GetLineIndex(lineRenderData)].LineProperty.ParagraphOffset;

        private int GetLineIndexByParagraphOffset(int paragraphOffset)
        {
            // Returns the first line whose end is past the offset. An offset beyond every line
            // maps to the last line. For example, with lines [0,5) and [5,9), offset 5 gives 1 and
            // offset 12 also gives 1.
            for (var i = 0; i < Lines.Count; i++)
            {
                var lineProperty = Lines[i].LineProperty;
                if (paragraphOffset < lineProperty.ParagraphOffset + lineProperty.Length)
                {
                    return i;
                }
            }

            return Lines.Count - 1;
        }

        /// <summary>
        /// 光标所在的行：光标偏移是光标前的字符，行首的光标属于下一行
        /// </summary>
        internal LineRenderData GetLineRenderDataByCaretOffset(CaretOffset caretOffset)
        {
            var paragraphOffset = caretOffset.Offset - ParagraphNode.StartOffset;
            // A caret at the paragraph start, or before it, belongs to the first line.
            if (caretOffset.IsAtParagraphStart || paragraphOffset < 0)
            {
                return LineRenderData[0];
            }

            if (caretOffset.IsAtLineStart)
            {
                paragraphOffset++;
            }

            return LineRenderData[GetLineIndexByParagraphOffset(Math.Max(0, paragraphOffset))];
        }

        internal LineRenderData GetLineRenderDataByDocumentOffset(DocumentOffset documentOffset)
        {
            // Offsets before the paragraph are clamped to its first line.
            return LineRenderData[GetLineIndexByParagraphOffset(Math.Max(0, documentOffset - ParagraphNode.StartOffset))];
        }

        internal LineProperty GetLinePropertyByDocumentOffset(int documentOffset)
        {
            return Lines[GetLineIndexByParagraphOffset(Math.Max(0, documentOffset - ParagraphNode.StartOffset))].LineProperty;
        }

        /// <summary>
        /// 光标前字符的方向，行首取段落方向
        /// </summary>
        internal FlowDirection GetRunDirectionByCaretOffset(CaretOffset caretOffset)
        {
            var lineRenderData = GetLineRenderDataByCaretOffset(caretOffset);
            var lineIndex = GetLineIndex(lineRenderData);
            // This is the character's position in its line. For example, paragraph offset 7 on a
            // line starting at 5 gives visual 2, which is the character just before the caret.
            var index = caretOffset.Offset - ParagraphNode.StartOffset - Lines[lineIndex].LineProperty.ParagraphOffset;
            if (caretOffset.IsAtParagraphStart || caretOffset.IsAtLineStart || index < 0
                || index >= lineRenderData.CharVisualsCount)
            {
                // With no character before the caret on this line, the caret takes the paragraph
                // direction.
                return TargetParagraphProperty.Direction;
            }

            return lineRenderData.CharVisuals[index].ActualDirection;
        }

        /// <summary>
        /// 光标在段落中沿行方向的横坐标
        /// </summary>
        internal double GetVisualXPositionByCaretOffset(CaretOffset caretOffset)
        {
            var bounds = GetRunBoundsByCaretOffset(caretOffset);
            // After an LTR character the caret sits at its right edge. After an RTL character, or
            // at a paragraph or line start, it sits at the left edge.
            return IsCaretAfterRun(caretOffset) ? bounds.Right : bounds.Left;
        }

        /// <summary>
        /// 竖排时光标在段落中沿行方向的纵坐标
        /// </summary>
        internal double GetVisualYPositionByCaretOffset(CaretOffset caretOffset)
        {
            var bounds = GetRunBoundsByCaretOffset(caretOffset);
            // Uses the same rule as the horizontal case, with top and bottom in place of left and
            // right.
            return IsCaretAfterRun(caretOffset) ? bounds.Bottom : bounds.Top;
        }

        private bool IsCaretAfterRun(CaretOffset caretOffset)
        {
            return !caretOffset.IsAtParagraphStart && !caretOffset.IsAtLineStart
                                                  && GetRunDirectionByCaretOffset(caretOffset) == FlowDirection.LeftToRight;
        }

        /// <summary>
        /// 行在段落中叠放方向的位置
        /// </summary>
        internal double GetLineParagraphYPosition(LineRenderData lineRenderData, LineVisualYPosition position)
        {
            var top = LineRenderData.Take(GetLineIndex(lineRenderData)).Sum(x => x.Height);
            switch (position)
            {
                case LineVisualYPosition.LineTop:
                    return top;
                case LineVisualYPosition.LineBottom:
                    return top + lineRenderData.Height;
                case LineVisualYPosition.LineMiddle:
                    return top + lineRenderData.Height / 2;
                default:
                    throw new ArgumentOutOfRangeException(nameof(position));
            }
        }

        #endregion
    }
}
