/*
 * Lays out a paragraph's characters along horizontal lines and maps screen positions back to
 * document offsets. Characters are grouped into direction blocks, placed side by side, and then
 * shifted vertically for baseline, logical center, super/subscript and line spacing before
 * horizontal alignment is applied. Each line carries shared state on its LineInfo: Baseline,
 * ScriptBaseLines, DefaultRunBounds, RenderLineSpace and UnderLines. The steps depend on each
 * other's output: AdaptScript records script baselines that AdaptLineSpace shifts and
 * GenerateTextEffects reads, and GenerateUnderline fills UnderLines, which GenerateTextEffects and
 * ConvertLineInfoToLineRenderData then read. The hit-testing methods at the end walk the finished
 * LineRenderData heights and character bounds to turn a point into a caret or document offset.
 */
using Sytazo.Windows.Mathematics.Geometries;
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
    /// Implements the ParagraphBase layout hooks for horizontal text: the main axis is X, widths
    /// are the measured extent, and every character or block starts at Y 0 before the vertical
    /// adjustment passes move it.
    /// </summary>
    internal class HorizontalParagraph : ParagraphBase
    {
        internal HorizontalParagraph(CharsManager charsManager, PropertyManager propertyManager,
            ParagraphNode paragraphNode, ITextGeometryRender textGeometryRender)
            : base(charsManager, propertyManager, paragraphNode, textGeometryRender)
        {
        }

        /// <summary>
        /// An empty paragraph produces no decoration. Otherwise each new line gets its own
        /// decoration pass.
        /// </summary>
        protected override void GenerateTextEditorDecoration(List<LineInfo> newLineInfos)
        {
            if (ParagraphNode.Length <= 0)
            {
                return;
            }

            foreach (var lineInfo in newLineInfos)
            {
                GenerateRunTimeTextEditorDecoration(lineInfo);
            }
        }

        private void GenerateRunTimeTextEditorDecoration(LineInfo newLineInfo)
        {
            // A new generator is created for every line, so no generator state carries over from
            // one line to the next.
            AttachedDecorationGenerator generator = new AttachedDecorationGenerator(PropertyManager, ParagraphNode, this);
            generator.GenerateRunTimeTextEditorDecoration(newLineInfo);
        }

        /// <summary>
        /// BuildBlock leaves each block at X 0 with its summed width, so Offset places each block
        /// exactly at the running startLeft. Widths 10, 20 and 30 left to right give X 0, 10 and
        /// 30. For a right-to-left paragraph the loop starts from the last block, so the same
        /// widths give the last block X 0, the middle block X 30 and the first block X 50.
        /// </summary>
        protected override void ArrangeBlocks(List<Block> blocks)
        {
            var paragraphDirection = this.TargetParagraphProperty.Direction;
            double startLeft = 0;
            if (paragraphDirection == FlowDirection.RightToLeft)
            {
                for (int i = blocks.Count - 1; i >= 0; i--)
                {
                    var rect = blocks[i].Bounds;
                    rect.Offset(startLeft, 0);
                    blocks[i].Bounds = rect;
                    startLeft += rect.Width;
                }
            }
            else
            {
                for (int i = 0; i < blocks.Count; i++)
                {
                    var rect = blocks[i].Bounds;
                    rect.Offset(startLeft, 0);
                    blocks[i].Bounds = rect;
                    startLeft += rect.Width;
                }
            }

            // Characters are positioned only after every block has its final Left, because
            // ArrangeChars starts from that value.
            blocks.ForEach(ArrangeChars);
        }

        /// <summary>
        /// Lays characters out edge to edge from the block's left edge, keeping each one's top and
        /// size. In a right-to-left block the loop runs from the last visual, so the last logical
        /// character ends up leftmost.
        /// </summary>
        private void ArrangeChars(Block block)
        {
            double charLeft = block.Bounds.Left;
            var charVisuals = block.CharVisuals;
            if (block.Direction == FlowDirection.RightToLeft)
            {
                for (int i = charVisuals.Count - 1; i >= 0; i--)
                {
                    var rect = charVisuals[i].Bounds;
                    charVisuals[i].Bounds = new Rect(new Point(charLeft, rect.Top), rect.Size);
                    if (charVisuals[i] is TextCharVisual ch)
                    {
                        // charLeft - rect.Left is the distance the cell just moved, so the glyph
                        // geometry is shifted by the same amount as its bounds.
                        TextHelperInner.TransformTextChar(ch, charLeft - rect.Left, 0);
                    }

                    charLeft += rect.Width;
                    // Called after the cell has moved, so the extra ligature shift is applied on
                    // top of the placement shift.
                    HandleLigature(charVisuals[i]);
                }
            }
            else
            {
                for (int i = 0; i < charVisuals.Count; i++)
                {
                    var rect = charVisuals[i].Bounds;
                    charVisuals[i].Bounds = new Rect(new Point(charLeft, rect.Top), rect.Size);
                    if (charVisuals[i] is TextCharVisual ch)
                    {
                        TextHelperInner.TransformTextChar(ch, charLeft - rect.Left, 0);
                    }

                    charLeft += rect.Width;
                }
            }
        }

        /// <summary>
        /// For a right-to-left ligature whose geometry is narrower than its cell, this pushes the
        /// glyph to the cell's right edge. A cell 12 wide holding 8-wide geometry shifts the glyph
        /// right by 4. Null or empty geometry is left untouched.
        /// </summary>
        private static void HandleLigature(ICharVisual visual)
        {
            if (visual is TextCharVisual ligature
                && ligature.IsIsLigature
                && ligature.Direction == CharFlowDirection.RightToLeft
                && ligature.TextGeometry != null
                && !ligature.TextGeometry.IsEmpty())
            {
                var geometryBound = ligature.TextGeometry.Bounds;
                TextHelperInner.TransformTextChar(ligature, ligature.Bounds.Width - geometryBound.Width, 0);
            }
        }

        /// <summary>
        /// The block has zero height and sits at the origin. Its width is the sum of its
        /// characters' widths, and ArrangeBlocks later offsets it into place.
        /// </summary>
        protected override Block BuildBlock(List<ICharVisual> charVisuals, FlowDirection direction)
        {
            Block block = new Block()
            {
                CharVisuals = charVisuals.ToList(),
                Direction = direction
            };
            double draw = charVisuals.Sum(visual => visual.Bounds.Width);
            block.Bounds = new Rect(new Size(draw, 0));
            // ActualDirection is stamped on every visual because the caret hit-testing methods
            // below read it to decide which side of a character the caret belongs on.
            charVisuals.ForEach(visual => visual.ActualDirection = direction);
            return block;
        }

        /// <summary>
        /// The used width is the right edge of the last visual in the list. The line must contain
        /// at least one visual, because Last() throws on an empty list.
        /// </summary>
        protected override double GetRenderUsedWidth(LineInfo newLineInfo)
        {
            return newLineInfo.CharVisuals.Last().Bounds.Right;
        }

        protected override double CurrentGeometryWidth(CharGeometryInfo charGeometryInfo)
        {
            return charGeometryInfo.Size.Width;
        }

        protected override double GetContinuousPhraseGroupWidth(PhraseSegment phraseSegment)
        {
            return CharsManager.GeometryPool.GetRange(phraseSegment.Index, phraseSegment.Length)
                .Sum(x => x.Size.Width);
        }

        protected override double ExtensionalCharWidth(ExtensionalChar extensionalChar)
        {
            return extensionalChar.Size.Width;
        }

        /// <summary>
        /// The position is always on the X axis. Y starts at 0 and is set later by the baseline and
        /// line-space passes.
        /// </summary>
        protected override Rect GetCharVisualBounds(double position, Size size)
        {
            return new Rect(new Point(position, 0), size);
        }

        protected override Rect GetMongolianCharBounds(double position, Size size)
        {
            return GetCharVisualBounds(position, size);
        }

        protected override Rect GetExtensionalCharBounds(double position, ExtensionalChar extensionalChar)
        {
            return new Rect(new Point(position, 0), extensionalChar.Size);
        }

        protected override void TransformTextChar(double offset, TextCharVisual textCharVisual)
        {
            TextHelperInner.TransformTextChar(textCharVisual, offset, 0);
        }

        /// <summary>
        /// Delegates to the shared Mongolian builder, passing false as the final argument for this
        /// horizontal layout.
        /// </summary>
        protected override (double, int, List<ICharVisual>, bool) BuildMongolian(int startOffset,
            double renderWidthInner,
            double offset, double notFirstRenderInner)
        {
            return TextHelperInner.BuildMongolian(CharsManager, PropertyManager, startOffset,
                renderWidthInner, offset, notFirstRenderInner, false);
        }

        /// <summary>
        /// Gives every line a caret-sized default rectangle: 1 wide and as tall as a default
        /// character of the line's first run. The paragraph's first line uses the paragraph default
        /// run property. Any other line uses the run property at its own start offset.
        /// </summary>
        protected override void FillLineInfosDefaultBounds(List<LineInfo> lines)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                RunProperty firstRunProp = null;
                // The comparison is against the paragraph's stored Lines, not the lines argument,
                // so "first" always means the paragraph's first line.
                if (lines[i].Equals(Lines.First()))
                {
                    firstRunProp = TargetParagraphProperty.DefaultRunProperty.Clone();
                }
                else
                {
                    firstRunProp =
                        this.PropertyManager.GetRunProperty(this.ParagraphNode.StartOffset
                                                            + lines[i].LineProperty.ParagraphOffset)
                            .Clone();
                }

                Size charSize = TextHelperInner.BuildDefaultCharGeometry(firstRunProp).Item2;
                lines[i].DefaultRunBounds = new Rect(default, new Size(1, charSize.Height));
            }
        }

        /// <summary>
        /// Turns each laid-out line into render data with heights, outline heights, underline
        /// records and widths. AdaptLineSpace has already put 0.8 of the line space above the text,
        /// so only the remaining 0.2 is added here. With maxBottom 30, minTop 0 and line space 10,
        /// Height is 32.
        /// </summary>
        protected override List<LineRenderData> ConvertLineInfoToLineRenderData(List<LineInfo> lines,
            double renderWidth)
        {
            var result = new List<LineRenderData>();
            for (int i = 0; i < lines.Count; i++)
            {
                LineInfo lineInfo = lines[i];
                var renderLineSpace = lineInfo.RenderLineSpace;

                var renderData = new LineRenderData()
                {
                    SamePropIndexes = lineInfo.SamePropIndexes
                };
                int lineStartOffset = ParagraphNode.StartOffset + lineInfo.LineProperty.ParagraphOffset;

                if (lineInfo.CharVisuals.Any())
                {
                    renderData.CharVisuals = lineInfo.CharVisuals;

                    // Top and bottom come only from normal characters. Outline extents also take
                    // in super/subscript text, so they can reach beyond the main line box.
                    var (minTop, maxBottom, outlineTop, outlineBottom) = GetMinTopAndMaxBottom(lineInfo, lineStartOffset);
                    renderData.Height =
                        (maxBottom - minTop) + renderLineSpace * (1 - 0.8);
                    renderData.OutlineHeight =
                        (outlineBottom - outlineTop) + renderLineSpace * (1 - 0.8);
                    renderData.Top = minTop;
                    renderData.Bottom = maxBottom;
                    renderData.OutlineTop = outlineTop;
                    renderData.OutlineBottom = outlineBottom;
                    renderData.Underlines = lineInfo.UnderLines.Values.SelectMany(t => t).ToList();
                    renderData.AttachedDecorationDataList = lineInfo.AttachedDecorationDataList;
                }
                else
                {
                    // An empty line gets the full line space, except for the first line when
                    // IsFirstLineShrink is set; that case gets only the 0.2 remainder.
                    if (i == 0 && IsFirstLineShrink)
                    {
                        renderData.Height = lineInfo.DefaultRunBounds.Height + renderLineSpace * (1 - 0.8);
                    }
                    else
                    {
                        renderData.Height = lineInfo.DefaultRunBounds.Height + renderLineSpace;
                    }
                }

                // An empty line never sets OutlineHeight, so this leaves it equal to Height.
                // Otherwise the outline box can never be shorter than the line.
                renderData.OutlineHeight = Math.Max(renderData.Height, renderData.OutlineHeight);
                renderData.TextWidth = renderData.CharVisuals.Sum(x => x.Bounds.Width) +
                                       (lineInfo.Equals(lines[0])
                                           ? ParagraphTextBeforeData.FirstLineTextIndent
                                           : ParagraphTextBeforeData.NotFirstLineTextIndent);
                // If the layout width equals MaxWidth within RenderEpsilon, the line is measured
                // by its own text width. Otherwise it takes the full render width.
                renderData.Width = (Math.Abs(InnerTextContext.MaxWidth - renderWidth) < InnerTextContext.RenderEpsilon) ? renderData.TextWidth : renderWidth;

                result.Add(renderData);
            }

            return result;
        }

        /// <summary>
        /// Builds effect panels for each line in two passes. The first pass covers runs of
        /// identical properties. The second covers underline/art groups, adding one panel per
        /// underline record. Script runs use the baseline that AdaptScript recorded for their
        /// font-variant series instead of the line baseline, so the effects follow the raised or
        /// lowered glyphs.
        /// </summary>
        protected override void GenerateTextEffects(List<LineInfo> newLineInfo,
            List<LineRenderData> lineRenderData)
        {
            for (int i = 0; i < lineRenderData.Count; i++)
            {
                int lineStartOffset = ParagraphNode.StartOffset + newLineInfo[i].LineProperty.ParagraphOffset;
                // These indexes are relative to the line's first character. Adding lineStartOffset
                // turns them into document offsets for property lookup.
                var sameRunPropIndexesList = GetSeriesSamePropIndexes(newLineInfo[i]);
                var sameFontVariantsSeries = GetSeriesSameFontVariants(newLineInfo[i].CharVisuals, lineStartOffset);

                foreach (var indexes in sameRunPropIndexesList)
                {
                    var runProperty =
                        PropertyManager.GetRunProperty(lineStartOffset
                                                       + indexes.First());
                    if (runProperty.EffectsArgs.Any())
                    {
                        RenderRunProperty renderRunProperty = runProperty.RenderRunProperty;
                        List<ICharVisual> charVisuals = new List<ICharVisual>(indexes.Count);
                        foreach (var t in indexes)
                        {
                            charVisuals.Add(newLineInfo[i].CharVisuals[t]);
                        }

                        // The panel bounds start at the origin, are as wide as the run's summed
                        // widths, and are as tall as its tallest character.
                        Rect bound = new Rect(new Point(0, 0), new Size(charVisuals.Sum(x => x.Bounds.Width),
                            charVisuals.Max(x => x.Bounds.Height)));
                        double baseline = newLineInfo[i].Baseline;

                        if (renderRunProperty.FontVariants != FontVariants.Normal)
                        {
                            // Finds the font-variant series that contains the run's first index.
                            // Its first index is the key under which a script baseline was stored
                            // in ScriptBaseLines.
                            List<int> sameScriptIndexes = sameFontVariantsSeries
                                .First(x => x.Contains(indexes.First())).ToList();
                            baseline = newLineInfo[i].ScriptBaseLines[sameScriptIndexes.First()];
                        }

                        var panel = TextEffectFactory.CreateTextEffectChar(
                            charVisuals.OfType<TextCharVisual>()
                                .ToList(),
                            renderRunProperty.EffectsArgs, baseline, ArrangingType.Horizontal);
                        lineRenderData[i].EffectCharVisuals.Add(new UiElementCharVisual()
                        {
                            CharView = panel,
                            Bounds = bound
                        });
                    }
                }

                foreach (var indexes in GetUnderLineAndArtSamePropIndexes(newLineInfo[i], lineStartOffset))
                {
                    var runProperty =
                        PropertyManager.GetRunProperty(lineStartOffset
                                                       + indexes.StartOffset);
                    if (runProperty.EffectsArgs.Any())
                    {
                        RenderRunProperty renderRunProperty = runProperty.RenderRunProperty;
                        double baseline = newLineInfo[i].Baseline;

                        if (renderRunProperty.FontVariants != FontVariants.Normal)
                        {
                            List<int> sameScriptIndexes = sameFontVariantsSeries
                                .First(x => x.Contains(indexes.StartOffset)).ToList();
                            baseline = newLineInfo[i].ScriptBaseLines[sameScriptIndexes.First()];
                        }

                        // Reads the underline list that GenerateUnderline stored under this
                        // group's start index.
                        var underLines =
                            newLineInfo[i].UnderLines[indexes.StartOffset];

                        // The effect is applied to every text character of the property run that
                        // contains the group start. Non-text visuals in that run are left out.
                        List<int> sameRunPropIndexes = sameRunPropIndexesList
                            .First(x => x.Contains(indexes.StartOffset)).ToList();

                        List<TextCharVisual> effectCharVisuals = new List<TextCharVisual>();
                        foreach (var index in sameRunPropIndexes)
                        {
                            if (newLineInfo[i].CharVisuals[index] is TextCharVisual ch)
                            {
                                effectCharVisuals.Add(ch);
                            }
                        }

                        foreach (var underline in underLines)
                        {
                            // Each panel spans the underline's horizontal extent, but takes its
                            // top and height from the first text character of the run.
                            var bound = new Rect(
                                new Point(underline.UnderlineBounds.X, effectCharVisuals.First().Bounds.Top),
                                new Size(underline.UnderlineBounds.Width, effectCharVisuals.First().Bounds.Height));
                            var panel =
                                TextEffectFactory.CreateEffectChar(effectCharVisuals,
                                    renderRunProperty.EffectsArgs,
                                    DrawType.Underline, underline, baseline, ArrangingType.Horizontal);
                            lineRenderData[i].EffectCharVisuals.Add(new UiElementCharVisual()
                            {
                                CharView = panel,
                                Bounds = bound
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Aligns every normal run on one line baseline. The baseline comes from the run property
        /// at the index returned by GetMaxCharIndexWithoutScript. Each run's glyphs and bounds move
        /// down by the line baseline minus the run's own default baseline: with a line baseline of
        /// 20 and a run baseline of 12, the run drops by 8. Script runs are skipped here and placed
        /// by AdaptScript.
        /// </summary>
        protected override void AdaptBaseLine(LineInfo newLineInfo)
        {
            var lineStartOffset = ParagraphNode.StartOffset + newLineInfo.LineProperty.ParagraphOffset;
            var maxCharIncludeScriptIndex = GetMaxCharIndexWithoutScript(newLineInfo);
            var charBaseline = TextHelperInner.BuildDefaultCharBaseline(
                PropertyManager.GetRunProperty(
                    lineStartOffset
                    + maxCharIncludeScriptIndex));
            newLineInfo.Baseline = charBaseline;
            var samePropIndexes = GetSamePropIndexes(newLineInfo);
            // The groups are stored on the line so that ConvertLineInfoToLineRenderData can copy
            // them into the render data.
            newLineInfo.SamePropIndexes = samePropIndexes;
            foreach (var indexes in samePropIndexes)
            {
                var runProperty =
                    PropertyManager.GetRunProperty(
                        indexes.First() + lineStartOffset);

                if (runProperty.FontVariants == FontVariants.Normal)
                {
                    var runPropBaseline = TextHelperInner.BuildDefaultCharBaseline(runProperty);
                    var offset = charBaseline - runPropBaseline;
                    foreach (var index in indexes)
                    {
                        // The cast requires every character in a normal-variant group to be a
                        // TextCharVisual; any other visual type throws here.
                        var ch = (TextCharVisual) newLineInfo.CharVisuals[index];
                        TextHelperInner.TransformTextChar(ch, 0, offset);
                        ch.Bounds = TextHelperInner.OffsetRect(ch.Bounds, 0, offset);
                    }
                }
            }

            // The default caret rectangle gets the same baseline correction so that an empty-line
            // caret lines up with text. As in FillLineInfosDefaultBounds, the first line uses the
            // paragraph default run property.
            var defaultRunBaseline = TextHelperInner.BuildDefaultCharBaseline(
                newLineInfo.Equals(Lines.First())
                    ? TargetParagraphProperty.DefaultRunProperty
                    : PropertyManager.GetRunProperty(lineStartOffset).Clone());
            newLineInfo.DefaultRunBounds =
                TextHelperInner.OffsetRect(newLineInfo.DefaultRunBounds, 0,
                    charBaseline - defaultRunBaseline);
        }

        /// <summary>
        /// Moves each extension visual vertically by the difference between the center of its
        /// reference character's normal bounds and its own LogicalCenter.Y. The reference is the
        /// text character found by GetLastTextCharIndex. A normal center Y of 15 and a logical
        /// center Y of 10 shift the visual down by 5.
        /// </summary>
        protected override void AdaptLogicalCenter(LineInfo lineInfo)
        {
            // Adjust extension character based on real character logical center
            for (int index = 0; index < lineInfo.CharVisualsCount; index++)
            {
                if (!(lineInfo.CharVisuals[index] is ExtensionCharVisual charVisual)) continue;
                int referenceIndex = GetLastTextCharIndex(lineInfo, index);
                var normalBounds = GetNormalBounds(lineInfo, referenceIndex);
                var height = normalBounds.Center().Y - charVisual.LogicalCenter.Y;
                charVisual.Bounds = TextHelperInner.OffsetRect(charVisual.Bounds, 0, height);
            }
        }

        /// <summary>
        /// Positions super- and subscript characters relative to the bounds of the first run in
        /// each font-variant series, as returned by GetNormalRunBounds. A superscript baseline sits
        /// one third of that reference height below its top; a subscript is placed from a half-size
        /// geometry of the series' first run at two thirds of the reference height. Each script
        /// series records its target baseline once, under its first index, for the effect pass.
        /// </summary>
        protected override void AdaptScript(LineInfo newLineInfo)
        {
            int startOffset = ParagraphNode.StartOffset + newLineInfo.LineProperty.ParagraphOffset;
            foreach (var runIndexes in GetSeriesSameFontVariants(newLineInfo.CharVisuals, startOffset))
            {
                var firstNormalRunBounds = GetNormalRunBounds(runIndexes.First(), newLineInfo, startOffset);
                foreach (var scriptIndexes in GetSeriesSameScriptPropIndexes(startOffset, runIndexes))
                {
                    foreach (var index in scriptIndexes)
                    {
                        var runProperty =
                            PropertyManager.GetRunProperty(index + startOffset)
                                .Clone();
                        // The font size is halved so the baseline is measured at the reduced
                        // script size.
                        runProperty.FontSize = runProperty.FontSize / 2;
                        double offset;
                        double charBaseline = TextHelperInner.BuildDefaultCharBaseline(runProperty);
                        if (Converter.AreEquals(runProperty.FontVariants, FontVariants.Superscript))
                        {
                            double superScriptSpace =
                                firstNormalRunBounds.Height / 3;
                            // With reference top 0 and height 30, the superscript target baseline
                            // is 10. A half-size character baseline of 6 then gives an offset of
                            // 4.
                            offset = firstNormalRunBounds.Top + superScriptSpace - charBaseline;
                            if (!newLineInfo.ScriptBaseLines.ContainsKey(scriptIndexes.First()))
                            {
                                newLineInfo.ScriptBaseLines.Add(scriptIndexes.First(),
                                    firstNormalRunBounds.Top + superScriptSpace);
                            }
                        }
                        else
                        {
                            var normalRunProperty =
                                PropertyManager.GetRunProperty(runIndexes.First() + startOffset)
                                    .Clone();
                            normalRunProperty.FontSize = normalRunProperty.FontSize / 2;
                            var (scriptGeometry, _) = TextHelperInner.BuildDefaultCharGeometry(normalRunProperty);
                            var normalBaselineBottom = scriptGeometry.Bounds.Bottom;
                            double subScriptSpace =
                                firstNormalRunBounds.Height * 2 / 3;
                            // With half-size geometry top 2 and bottom 14, reference top 0 and
                            // height 30, the target baseline is 14 + 0 + 20 - 2 = 32. The offset
                            // is 32 minus the character's own baseline.
                            offset = normalBaselineBottom - charBaseline + firstNormalRunBounds.Top +
                                     subScriptSpace - scriptGeometry.Bounds.Top;
                            if (!newLineInfo.ScriptBaseLines.ContainsKey(scriptIndexes.First()))
                            {
                                newLineInfo.ScriptBaseLines.Add(scriptIndexes.First(),
                                    normalBaselineBottom + firstNormalRunBounds.Top +
                                    subScriptSpace - scriptGeometry.Bounds.Top);
                            }
                        }

                        var tc = (TextCharVisual) newLineInfo.CharVisuals[index];
                        TextHelperInner.TransformTextChar(tc, 0, offset);
                        tc.Bounds = TextHelperInner.OffsetRect(tc.Bounds, 0, offset);
                    }
                }
            }
        }

        /// <summary>
        /// Pushes the whole line down so that no normal character sits above Y 0. When
        /// shouldLineExpand is set, it also adds 0.8 of the line space taken from the largest-font
        /// run. A normal top of -3 with line space 10 gives a shift of 3 + 8 = 11. The baseline and
        /// every script baseline move by the same amount, so later passes that read them stay in
        /// step with the glyphs.
        /// </summary>
        protected override void AdaptLineSpace(LineInfo newLineInfo, bool shouldLineExpand)
        {
            // minTop starts at 0, so only characters that stick out above 0 produce a shift.
            double minTop = 0;
            int startOffset = ParagraphNode.StartOffset + newLineInfo.LineProperty.ParagraphOffset;
            double maxFontSize = 0;

            // An empty line skips the loop and keeps the paragraph default property. Otherwise
            // this starting value is replaced in the loop by each run whose font size exceeds all
            // earlier ones.
            RunProperty lineProp =
                newLineInfo.CharVisuals.Any()
                    ? PropertyManager.GetRunProperty(startOffset)
                    : TargetParagraphProperty.DefaultRunProperty;
            for (int i = 0; i < newLineInfo.CharVisualsCount; i++)
            {
                var runProperty =
                    PropertyManager.GetRunProperty(startOffset + i);
                if (runProperty.FontVariants == FontVariants.Normal)
                {
                    double charTop = newLineInfo.CharVisuals[i].Bounds.Top;
                    if (minTop > charTop)
                    {
                        minTop = charTop;
                    }
                }

                if (runProperty.FontSize > maxFontSize)
                {
                    lineProp = runProperty;
                    maxFontSize = runProperty.FontSize;
                }
            }

            var theMaxLineSpace = GetRenderLineSpace(lineProp);
            newLineInfo.RenderLineSpace = theMaxLineSpace;
            double yOffset = 0;
            if (newLineInfo.CharVisuals.Any() && minTop < 0)
            {
                yOffset = -minTop;
            }

            if (shouldLineExpand)
            {
                yOffset += theMaxLineSpace * 0.8;
            }

            newLineInfo.Baseline += yOffset;
            // The dictionary is rebuilt with every stored script baseline moved by yOffset.
            newLineInfo.ScriptBaseLines = newLineInfo.ScriptBaseLines.ToDictionary(x => x.Key,
                y => y.Value + yOffset);
            
            TransformCharAndBounds(newLineInfo, 0, yOffset);
        }

        /// <summary>
        /// Shifts the whole line horizontally within the inner render width. Center moves it by
        /// half the leftover space and Right by all of it: inner width 100 with content right edge
        /// 60 gives 20 or 40. An empty line measures its content by its default rectangle's width.
        /// A negative distance, from content wider than the inner width, shifts the line left.
        /// </summary>
        protected override void AdaptHorizontalAlignment(LineInfo newLineInfo)
        {
            var right = newLineInfo.CharVisuals.Any()
                ? newLineInfo.CharVisuals.Max(visual => visual.Bounds.Right)
                : newLineInfo.DefaultRunBounds.Width;
            var renderWidthInner = GetRenderWidthInner(LastRenderWidth,
                newLineInfo.LineProperty.ParagraphOffset + ParagraphNode.StartOffset);
            double distance = 0;
            switch (TargetParagraphProperty.TextAlignment)
            {
                case TextAlignment.Center:
                    distance = (renderWidthInner - right) / 2;
                    goto case TextAlignment.Left;
                case TextAlignment.Right:
                    distance = renderWidthInner - right;
                    goto case TextAlignment.Left;
                case TextAlignment.Justify:
                    // Justify spreads characters in place and then falls through to Left with
                    // distance still 0, so no further shift is applied.
                    HandleJustify(newLineInfo);
                    goto case TextAlignment.Left;
                case TextAlignment.Left:
                    if (Math.Abs(distance) > 1e-5)
                    {
                        TransformCharAndBounds(newLineInfo, distance, 0);
                    }
                    break;
                default:
                    // Any alignment value other than the four handled here throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Builds underline and decoration rectangles for each underline/art group whose run is a
        /// hyperlink or carries text decorations. The list for a group is stored in UnderLines
        /// under the group's start index. Thickness and vertical position come from a reference
        /// character rather than each run. Normal runs use the character at the index from
        /// GetMaxCharIndexWithoutScript. Script runs use the largest-font character of their script
        /// series, at half font size.
        /// </summary>
        protected override void GenerateUnderline(LineInfo newLineInfo)
        {
            var lineStartOffset = ParagraphNode.StartOffset + newLineInfo.LineProperty.ParagraphOffset;
            var maxCharIncludeScriptIndex = GetMaxCharIndexWithoutScript(newLineInfo);
            var lastRunProp =
                PropertyManager.GetRunProperty(lineStartOffset
                                               + maxCharIncludeScriptIndex);
            List<ICharVisual> charVisuals = newLineInfo.CharVisuals;
            var sameFontVariantsSeries = GetSeriesSameFontVariants(charVisuals, lineStartOffset);

            foreach (var runIndexes in GetUnderLineAndArtSamePropIndexes(newLineInfo, lineStartOffset))
            {
                int indexFirst = runIndexes.StartOffset;
                var renderRunProp =
                    PropertyManager.GetRenderRunProperty(lineStartOffset + indexFirst);
                bool isHyperlink = renderRunProp.Hyperlink != null;

                if (isHyperlink || renderRunProp.TextDecoration.Any())
                {
                    double maxRunFontSize;
                    int lastIndex;

                    if (renderRunProp.FontVariants == FontVariants.Normal)
                    {
                        maxRunFontSize = lastRunProp.FontSize;
                        lastIndex = maxCharIncludeScriptIndex;
                    }
                    else
                    {
                        var sameScriptIndexes = sameFontVariantsSeries
                            .First(x => x.Contains(indexFirst))
                            .ToList();
                        lastIndex = GetCurrentMaxFontSizeRunIndex(sameScriptIndexes, lineStartOffset);
                        maxRunFontSize =
                            PropertyManager.GetRunProperty(lastIndex + lineStartOffset)
                                .FontSize / 2;
                    }

                    var underlineHeight = maxRunFontSize * InnerTextContext.UnderlineHeightRatio;
                    // The rectangle starts at the first character's X and is as wide as the
                    // group's summed widths.
                    var underlineWidth = charVisuals.GetRange(indexFirst, runIndexes.Length).Sum(x => x.Bounds.Width);
                    var firstCharVisualBounds = charVisuals[indexFirst].Bounds;
                    var lastCharVisualBounds = charVisuals[lastIndex].Bounds;

                    System.Windows.Media.Brush brush = renderRunProp.UnderlineBrush ?? renderRunProp.Foreground;

                    List<UnderlineRenderData> underlineRenderDataList =
                        new List<UnderlineRenderData>(renderRunProp.TextDecoration.Count + (isHyperlink ? 1 : 0));
                    newLineInfo.UnderLines.Add(indexFirst, underlineRenderDataList);

                    void addUnderline(TextDecorationLocation location,
                            System.Windows.Media.Brush foreground)
                    {
                        double underlineStart = firstCharVisualBounds.X;
                        double top;
                        if (location == TextDecorationLocation.Underline)
                        {
                            // The underline sits one eighth of the font size above the reference
                            // character's bottom; for font size 16 that is 2 units above.
                            top = lastCharVisualBounds.Bottom - maxRunFontSize * 0.125;
                        }
                        else if (location == TextDecorationLocation.Strikethrough)
                        {
                            // A strikethrough is centered on the reference character's vertical
                            // middle, offset by half the line thickness.
                            top = lastCharVisualBounds.Top + lastCharVisualBounds.Height * 0.5 -
                                  underlineHeight * 0.5;
                        }
                        else
                        {
                            // Any other location is placed at the reference character's bottom
                            // edge.
                            top = lastCharVisualBounds.Bottom;
                        }
                        var renderRect = new Rect(new Point(underlineStart, top),
                            new Size(underlineWidth, underlineHeight));
                        underlineRenderDataList.Add(new UnderlineRenderData() {
                            Foreground = (Sytazo.Storage.Standard.Brush) foreground,
                            UnderlineBounds = renderRect,
                            DashStyle = renderRunProp.UnderlineDashStyle
                        });
                    }

                    // A hyperlink always gets an underline, drawn with the underline brush or else
                    // the foreground.
                    if (isHyperlink)
                    {
                        addUnderline(TextDecorationLocation.Underline, brush);
                    }

                    foreach (var textDecoration in renderRunProp.TextDecoration.OfType<TextDecoration>())
                    {
                        // When an underline was already added for a hyperlink, an explicit
                        // Underline decoration is skipped, so only one line is drawn.
                        if (isHyperlink && textDecoration.Location ==
                                TextDecorationLocation.Underline)
                        {
                            continue;
                        }

                        // A decoration's own pen brush takes priority over the run's underline or
                        // foreground brush.
                        System.Windows.Media.Brush tdBrush = textDecoration.Pen?.Brush ?? brush;
                        addUnderline(textDecoration.Location, tdBrush);
                    }
                }
            }
        }

        protected override (Geometry, TextCharGlyphData) BuildMongolianTextGeometry(RunProperty runProperty,
            string text)
        {
            // Only the geometry and glyph data are kept; the bounds from the render call are
            // dropped.
            var (geometry, bound, charInformation) = TextGeometryRender.BuildTextGeometry(runProperty, text);
            return (geometry, charInformation);
        }

        /// <summary>
        /// Measures the line's vertical extent in two sets. Script text characters go into the
        /// outline extents; every other visual goes into the main extents.
        /// </summary>
        private (double minTop, double maxBottom, double outlineTop, double outlineBottom) GetMinTopAndMaxBottom(
            LineInfo lineInfo,
            int startOffset)
        {
            double minTop = 0;
            double maxBottom = 0;
            double outlineTop = 0;
            double outlineBottom = 0;
            var rects = new List<Rect>();
            int outlineCount = 0;
            for (int i = 0; i < lineInfo.CharVisualsCount; i++)
            {
                var runProperty = PropertyManager.GetRunProperty(startOffset + i);
                var rect = lineInfo.CharVisuals[i].Bounds;

                if (runProperty.FontVariants != FontVariants.Normal
                    && lineInfo.CharVisuals[i] is TextCharVisual)
                {
                    outlineTop = Math.Min(outlineTop, rect.Top);
                    outlineBottom = Math.Max(outlineBottom, rect.Bottom);
                    outlineCount++;
                }
                else
                {
                    rects.Add(rect);
                }
            }

            // If every visual is script text, the default caret rectangle is added so the main
            // extents still describe a line.
            if (outlineCount == lineInfo.CharVisualsCount)
            {
                rects.Add(lineInfo.DefaultRunBounds);
            }

            if (rects.Any())
            {
                minTop = rects.Min(item => item.Top);
                // The two clamps leave minTop at 0. This matches AdaptLineSpace, which has already
                // shifted normal characters so that none sits above 0.
                minTop = Math.Min(0, minTop);
                maxBottom = rects.Max(x => x.Bottom);
            }

            if (minTop < 0)
            {
                minTop = 0;
            }

            // The outline extents are widened to include the main extents, so the outline box
            // always contains the line box.
            outlineTop = Math.Min(outlineTop, minTop);
            outlineBottom = Math.Max(outlineBottom, maxBottom);

            return (minTop, maxBottom, outlineTop, outlineBottom);
        }

        /// <summary>
        /// The leftover space is the inner render width minus the summed character widths. Lines
        /// containing Mongolian text spread that space between Mongolian runs; other lines spread
        /// it between characters.
        /// </summary>
        private void HandleJustify(LineInfo newLineInfo)
        {
            var space = GetRenderWidthInner(LastRenderWidth,
                            newLineInfo.LineProperty.ParagraphOffset + ParagraphNode.StartOffset)
                        - newLineInfo.CharVisuals.Sum(x => x.Bounds.Width);
            var lineStartOffset = ParagraphNode.StartOffset + newLineInfo.LineProperty.ParagraphOffset;
            if (TextHelperInner.IsContainMongolian(CharsManager, lineStartOffset,
                lineStartOffset + newLineInfo.LineProperty.Length))
            {
                HandleMongolianJustify(newLineInfo, space);
            }
            else
            {
                HandleNormalJustify(newLineInfo, space);
            }
        }


        /// <summary>
        /// Runs only when there is positive leftover space and at least two characters. The gap
        /// step is the space divided by the character count minus one. Character i moves by i ×
        /// step, and every character except the last widens by one step, so the bounds stay
        /// contiguous. Space 9 over 4 characters gives step 3 and shifts of 0, 3, 6 and 9.
        /// </summary>
        private void HandleNormalJustify(LineInfo newLineInfo, double space)
        {
            if (space > 1e-5 && newLineInfo.CharVisualsCount > 1)
            {
                var step = space / (newLineInfo.CharVisualsCount - 1);
                for (int i = 0; i < newLineInfo.CharVisualsCount; i++)
                {
                    var charVisual = newLineInfo.CharVisuals[i];
                    if (charVisual is TextCharVisual textCharVisual)
                    {
                        TextHelperInner.TransformTextChar(textCharVisual, i * step, 0);
                    }

                    var rect = charVisual.Bounds;
                    var size = new Size(rect.Width + ((i == newLineInfo.CharVisualsCount - 1) ? 0 : step), rect.Height);
                    var point = new Point(rect.X + i * step, rect.Y);
                    charVisual.Bounds = new Rect(point, size);
                }
            }
        }

        /// <summary>
        /// Divides the space by the number of Mongolian runs minus one. GetMongolianIndex tells
        /// each character which step multiple it shifts by, and shouldStep says whether its bounds
        /// widen to cover the gap after it.
        /// </summary>
        private void HandleMongolianJustify(LineInfo newLineInfo, double space)
        {
            int lineStartOffset = ParagraphNode.StartOffset + newLineInfo.LineProperty.ParagraphOffset;
            List<Tuple<int, int>> mongolianRunIndexes =
                TextHelperInner.HandleMongolianLine(CharsManager, lineStartOffset,
                    newLineInfo.LineProperty.Length);

            if (space > 1e-5 && mongolianRunIndexes.Count > 1)
            {
                var step = space / (mongolianRunIndexes.Count - 1);

                for (int i = 0; i < newLineInfo.CharVisualsCount; i++)
                {
                    (int horizontalIndex, bool shouldStep) =
                        TextHelperInner.GetMongolianIndex(i, mongolianRunIndexes);
                    var charVisual = newLineInfo.CharVisuals[i];
                    if (charVisual is TextCharVisual textCharVisual)
                    {
                        TextHelperInner.TransformTextChar(textCharVisual, horizontalIndex * step, 0);
                    }

                    var rect = charVisual.Bounds;
                    var size = new Size(rect.Width + ((i == newLineInfo.CharVisualsCount - 1 || !shouldStep) ? 0 : step),
                        rect.Height);
                    var point = new Point(rect.X + horizontalIndex * step, rect.Y);
                    charVisual.Bounds = new Rect(point, size);
                }
            }
        }

        /// <summary>
        /// Subtracts line heights in order until one is taller than what remains. With heights 20
        /// and 20, Y 25 becomes 5 after the first line and lands in the second. A negative Y maps
        /// to the first line, and a Y past the end maps to the last.
        /// </summary>
        private (LineRenderData targetLineRenderData, LineProperty lineProperty) GetLineDataByParagraphYOffset(
            double yOffset)
        {
            if (yOffset < 0)
            {
                return (LineRenderData[0], Lines[0].LineProperty);
            }

            double temp = yOffset;
            for (int i = 0; i < this.LineRenderData.Count; i++)
            {
                var lineData = this.LineRenderData[i];
                if (lineData.Height > temp)
                {
                    return (lineData, Lines[i].LineProperty);
                }

                temp -= lineData.Height;
            }

            return (LineRenderData.Last(), this.Lines.Last().LineProperty);
        }

        /// <summary>
        /// Returns the index of the character the caret should sit after; -1 means before the first
        /// character. Inside a left-to-right character, the left half gives i - 1 and the right
        /// half gives i; right-to-left reverses this. With cells [0,10] and [10,20], X 13 falls in
        /// the second cell left of its center 15 and returns 0.
        /// </summary>
        private int GetLineOffsetByParagraphXPosition(double xOffset, LineRenderData lineRenderData)
        {
            if (!lineRenderData.CharVisuals.Any())
            {
                return -1;
            }

            int minRightIndex = 0, maxRightIndex = 0;
            // minRight tracks the largest right edge and maxLeft the smallest left edge, used when
            // X falls outside every character.
            double minRight = double.NegativeInfinity, maxLeft = double.PositiveInfinity;

            for (int i = 0; i < lineRenderData.CharVisualsCount; i++)
            {
                var charVisual = lineRenderData.CharVisuals[i];
                var r = charVisual.Bounds;
                if (r.Left <= xOffset && xOffset <= r.Right)
                {
                    return charVisual.ActualDirection == FlowDirection.LeftToRight
                        ? xOffset < r.Center().X ? i - 1 : i
                        : xOffset < r.Center().X ? i : i - 1;
                }
                if (r.Right > minRight)
                {
                    minRight = r.Right;
                    minRightIndex = i;
                }
                if (r.Left < maxLeft)
                {
                    maxLeft = r.Left;
                    maxRightIndex = i;
                }
            }

            // Past the rightmost edge, the caret goes after that character if it is left-to-right,
            // or before it otherwise.
            if (xOffset > minRight)
            {
                return lineRenderData.CharVisuals[minRightIndex].ActualDirection == FlowDirection.LeftToRight
                    ? minRightIndex
                    : minRightIndex - 1;
            }

            // Before the leftmost edge, the caret goes before that character if it is
            // left-to-right, or after it otherwise.
            if (xOffset < maxLeft)
            {
                return lineRenderData.CharVisuals[maxRightIndex].ActualDirection == FlowDirection.LeftToRight
                    ? maxRightIndex - 1
                    : maxRightIndex;
            }

            throw new InvalidOperationException();
        }

        /// <summary>
        /// Builds the character's geometry with the given run property and moves it down by the
        /// line baseline minus that property's default baseline. The result is where the
        /// character's glyph sits on the line's baseline.
        /// </summary>
        protected override Rect GetNormalBoundsInner(LineInfo lineInfo, RunProperty runProp, int index)
        {
            var baseline = TextHelperInner.BuildDefaultCharBaseline(runProp);
                var distance = lineInfo.Baseline - baseline;
                
                var (geometry, _, _) = TextGeometryRender.BuildCharGeometry(runProp, CharsManager.GetCharAt(index));

                return TextHelperInner.OffsetRect(geometry.Bounds, 0, distance);
        }

        /// <summary>
        /// The returned offset is paragraph start plus line offset plus the index from
        /// GetLineOffsetByParagraphXPosition. An index of -1 marks the caret as at line start. For
        /// paragraph start 100, line offset 0 and index -1, the offset is 99, one before the
        /// paragraph start, which flags IsAtParagraphStart.
        /// </summary>
        internal override CaretOffset GetCaretOffsetByParagraphPosition(Point paragraphPosition)
        {
            var (lineData, lineProperty) = GetLineDataByParagraphYOffset(paragraphPosition.Y);
            var textIndentDistance = lineData.Equals(this.LineRenderData.First())
                ? ParagraphTextBeforeData.FirstLineTextIndent
                : ParagraphTextBeforeData.NotFirstLineTextIndent;
            // The line's text indent is removed first, because character bounds are measured
            // without it.
            var offset = GetLineOffsetByParagraphXPosition(paragraphPosition.X - textIndentDistance, lineData);
            var caretOffset = new CaretOffset()
            {
                Offset = ParagraphNode.StartOffset + lineProperty.ParagraphOffset + offset,
                IsAtLineStart = offset == -1
            };
            caretOffset.IsAtParagraphStart = caretOffset.Offset == ParagraphNode.StartOffset - 1;
            return caretOffset;
        }

        /// <summary>
        /// Returns the document offset of the character whose span [X, Right) contains the point.
        /// DefaultDocumentOffset is returned for an empty paragraph, a point above or below the
        /// paragraph, an empty line, or a point outside the line's indent-adjusted horizontal
        /// range.
        /// </summary>
        internal override DocumentOffset GetDocumentOffsetByPositionFromRunBounds(Point position)
        {
            if (ParagraphNode.Length == 0)
            {
                return DocumentOffset.DefaultDocumentOffset;
            }

            // The point is converted to paragraph coordinates by removing VisualTop.
            Point newPosition = new Point(position.X, position.Y - VisualTop);
            if (newPosition.Y < 0 || newPosition.Y > VisualHeight)
            {
                // Outside paragraph box
                return DocumentOffset.DefaultDocumentOffset;
            }

            var (targetLineRenderData, lineProperty) = GetLineDataByParagraphYOffset(newPosition.Y);
            if (targetLineRenderData.CharVisuals.Count == 0)
            {
                return DocumentOffset.DefaultDocumentOffset;
            }

            var point = newPosition.X - (targetLineRenderData.Equals(this.LineRenderData[0])
                ? this.ParagraphTextBeforeData.FirstLineTextIndent
                : this.ParagraphTextBeforeData.NotFirstLineTextIndent);
            if (point < 0 || point > targetLineRenderData.CharVisuals.Last().Bounds.Right)
            {
                // Outside line box
                return DocumentOffset.DefaultDocumentOffset;
            }

            for (int index = 0; index < targetLineRenderData.CharVisualsCount; index++)
            {
                var charVisual = targetLineRenderData.CharVisuals[index];
                if (charVisual.Bounds.X <= point
                    && charVisual.Bounds.Right > point)
                {
                    return ParagraphNode.StartOffset + lineProperty.ParagraphOffset + index;
                }
            }

            return DocumentOffset.DefaultDocumentOffset;
        }

        /// <summary>
        /// Returns the caret rectangle for an offset. topSpace holds the horizontal start: the line
        /// indent plus the first visual's left edge, or its right edge when that visual is
        /// right-to-left. An empty line uses the default rectangle's X instead. Paragraph start and
        /// line start use the line's default rectangle; any other offset uses the bounds of the
        /// character at that position.
        /// </summary>
        internal override Rect GetRunBoundsByCaretOffset(CaretOffset caretOffset)
        {
            int targetOffset = caretOffset.Offset - this.ParagraphNode.StartOffset;
            var lineData = GetLineRenderDataByCaretOffset(caretOffset);
            int lineIndex = GetLineIndex(lineData);
            var lineIndent = lineIndex == 0
                ? this.ParagraphTextBeforeData.FirstLineTextIndent
                : this.ParagraphTextBeforeData.NotFirstLineTextIndent;
            var topSpace = lineIndent;
            if (lineData.CharVisuals.Count > 0)
            {
                var firstDrawing = lineData.CharVisuals[0];

                var firstDrawingBounds = firstDrawing.Bounds;
                topSpace += firstDrawing.ActualDirection == FlowDirection.LeftToRight
                    ? firstDrawingBounds.Left
                    : firstDrawingBounds.Right;
            }
            else
            {
                topSpace += Lines[lineIndex].DefaultRunBounds.X;
            }

            if (caretOffset.IsAtParagraphStart)
            {
                var defaultBounds = Lines[lineIndex].DefaultRunBounds;
                return new Rect(topSpace, defaultBounds.Y, defaultBounds.Width, defaultBounds.Height);
            }

            // The line's vertical position is the sum of the heights of all lines above it. The
            // paragraph-start branch returns before this is computed.
            var lineVerticalOffset = this.LineRenderData.Take(lineIndex).Sum(x => x.Height);
            if (caretOffset.IsAtLineStart)
            {
                var defaultBounds = Lines[lineIndex].DefaultRunBounds;
                return new Rect(topSpace, defaultBounds.Y + lineVerticalOffset, defaultBounds.Width,
                    defaultBounds.Height);
            }

            // The caret's paragraph offset minus the line's paragraph offset gives the character
            // index within the line. For caret 105, paragraph start 100 and line offset 3, this is
            // index 2, the third character.
            int runOffset = targetOffset - Lines[lineIndex].LineProperty.ParagraphOffset;
            return TextHelperInner.OffsetRect(lineData.CharVisuals[runOffset].Bounds, lineIndent,
                lineVerticalOffset);
        }
    }
}
