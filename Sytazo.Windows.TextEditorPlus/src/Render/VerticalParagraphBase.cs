/*
 * Lays out one paragraph of vertical text by overriding the layout hooks of ParagraphBase. Lengths
 * along a line come from glyph heights and use the Y axis, while baseline, script, line-space and
 * cross-line shifts use the X axis. The per-line adapt steps move each glyph transform and its
 * Bounds together, so drawing and hit-testing stay in step. GenerateUnderline stores decoration
 * rectangles in LineInfo.UnderLines, keyed by a range's first index, and GenerateTextEffects reads
 * those entries back, so it relies on GenerateUnderline having run for the same line.
 * ConvertLineInfoToLineRenderData then produces LineRenderData, whose Height is a line's thickness
 * along X; the hit-test methods walk those heights along X to pick a line and walk char bounds
 * along Y to pick a char.
 */
using Sytazo.ComponentModel;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Extensions;
using Sytazo.Windows.TextEditorPlus.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Windows.TextEditorPlus.Render
{
    /// <summary>
    /// Vertical specialization of ParagraphBase; it keeps no fields of its own and works only
    /// through the base members and the managers passed to the constructor.
    /// </summary>
    internal class VerticalParagraphBase : ParagraphBase
    {
        /// <summary>
        /// All four dependencies are handed unchanged to the base constructor.
        /// </summary>
        internal VerticalParagraphBase(CharsManager charsManager, PropertyManager propertyManager, ParagraphNode paragraphNode, ITextGeometryRender textGeometryRender) : base(charsManager, propertyManager, paragraphNode, textGeometryRender)
        {
        }

        /// <summary>
        /// Gives every line placeholder bounds taken from the default char geometry of the run that
        /// applies to it, so a line without chars still has a thickness.
        /// </summary>
        protected override void FillLineInfosDefaultBounds(List<LineInfo> lines)
        {
            for (var index = 0; index < lines.Count; index++)
            {
                RunProperty runProperty = null;
                // The first line is found by comparing against the paragraph's stored Lines
                // collection, not against the passed list; that line uses the paragraph's default
                // run property, and every other line uses the run at its own first document
                // offset.
                if (lines[index].Equals(Lines.First()))
                {
                    runProperty = TargetParagraphProperty.DefaultRunProperty.Clone();
                }
                else
                {
                    runProperty = PropertyManager.GetRunProperty(ParagraphNode.StartOffset + lines[index].LineProperty.ParagraphOffset).Clone();
                }
                // Item2 of the tuple is the size of the default char geometry for that run.
                Size size = TextHelperInner.BuildDefaultCharGeometry(runProperty).Item2;
                // The glyph height becomes the rect width because the line's thickness runs along
                // X here; the height of 1 is only a minimal extent along the line. A size of 16x20
                // gives Rect(0, 0, 20, 1).
                lines[index].DefaultRunBounds = new Rect(new Point(), new Size(size.Height, 1));
            }
        }

        /// <summary>
        /// Builds one LineRenderData for each LineInfo, in the same order. Height holds the X
        /// thickness of the line including line space, and TextWidth holds the Y length of the text
        /// plus the indent.
        /// </summary>
        protected override List<LineRenderData> ConvertLineInfoToLineRenderData(List<LineInfo> lines, double renderWidth)
        {
            List<LineRenderData> lineRenderDatas = new List<LineRenderData>();
            for (int i = 0; i < lines.Count; i++)
            {
                LineInfo newLineInfo = lines[i];
                double renderLineSpace = newLineInfo.RenderLineSpace;

                LineRenderData lineRenderData = new LineRenderData
                {
                    SamePropIndexes = newLineInfo.SamePropIndexes
                };

                // Document offset of the line's first char, which GetMaxTopAndMinBottom needs in
                // order to look up run properties by char index.
                int startOffset = ParagraphNode.StartOffset + newLineInfo.LineProperty.ParagraphOffset;
                if (newLineInfo.CharVisuals.Any())
                {
                    lineRenderData.CharVisuals = newLineInfo.CharVisuals;
                    // The first pair is the X extent of normal chars, and the second pair also
                    // takes in superscript and subscript chars.
                    var (maxTop, maxBottom, minTop, minBottom) = GetMaxTopAndMinBottom(newLineInfo, startOffset);
                    // Only 0.8 of the line space is added to a line that has chars. With maxTop 0,
                    // maxBottom 20 and a line space of 10, Height is 20 - 0 + 8 = 28.
                    lineRenderData.Height = maxBottom - maxTop + renderLineSpace * 0.8;
                    lineRenderData.OutlineHeight = minBottom - minTop + renderLineSpace * 0.8;
                    // The X extents are stored crosswise: Top takes the right edge (maxBottom) and
                    // Bottom takes the left edge (maxTop), and the outline pair below follows the
                    // same pattern.
                    lineRenderData.Top = maxBottom;
                    lineRenderData.Bottom = maxTop;
                    lineRenderData.OutlineTop = minBottom;
                    lineRenderData.OutlineBottom = minTop;
                    lineRenderData.Underlines = newLineInfo.UnderLines.Values.SelectMany(t => t).ToList();
                }
                else
                {
                    // An empty line takes its thickness from DefaultRunBounds.Width. Only a shrunk
                    // first line gets 0.8 of the line space; every other empty line gets the full
                    // space, so a width of 20 with a space of 10 gives 28 or 30.
                    if (i == 0 && IsFirstLineShrink)
                    {
                        lineRenderData.Height = newLineInfo.DefaultRunBounds.Width + renderLineSpace * 0.8;
                    }
                    else
                    {
                        lineRenderData.Height = newLineInfo.DefaultRunBounds.Width + renderLineSpace;
                    }
                }

                // OutlineHeight is never smaller than Height; empty lines never set it above, so
                // for them it is raised to Height.
                lineRenderData.OutlineHeight = Math.Max(lineRenderData.OutlineHeight, lineRenderData.Height);
                // Along a vertical line each char's length is its Bounds.Height, so the sum of
                // those heights plus the first-line or later-line indent gives the text length.
                lineRenderData.TextWidth = lineRenderData.CharVisuals.Sum(x => x.Bounds.Height) + (newLineInfo.Equals(lines[0]) ? ParagraphTextBeforeData.FirstLineTextIndent : ParagraphTextBeforeData.NotFirstLineTextIndent);
                // When renderWidth equals InnerTextContext.MaxWidth within RenderEpsilon, the
                // layout width is treated as unbounded and the line is only as long as its text;
                // otherwise it spans the full render width.
                lineRenderData.Width = Math.Abs(InnerTextContext.MaxWidth - renderWidth) < InnerTextContext.RenderEpsilon ? lineRenderData.TextWidth : renderWidth;
                lineRenderDatas.Add(lineRenderData);
            }

            return lineRenderDatas;
        }

        /// <summary>
        /// Makes text-effect elements in two passes per line and appends them to the
        /// EffectCharVisuals of the LineRenderData at the same index, so both lists must line up
        /// one to one. The first pass makes one element per same-property run whose run has
        /// EffectsArgs; the second makes one element per underline rectangle of ranges that have
        /// effects.
        /// </summary>
        protected override void GenerateTextEffects(List<LineInfo> newLineInfo, List<LineRenderData> lineRenderData)
        {
            for (var i = 0; i < lineRenderData.Count; i++)
            {
                var startOffset = ParagraphNode.StartOffset + newLineInfo[i].LineProperty.ParagraphOffset;
                // Groups of char indexes that share run properties, and groups that share a font
                // variant; the second set is used to find script baselines.
                var samePropIndexes = GetSeriesSamePropIndexes(newLineInfo[i]);
                var sameFontVariants = GetSeriesSameFontVariants(newLineInfo[i].CharVisuals, startOffset);
                foreach (var indexes in samePropIndexes)
                {
                    var runProperty = PropertyManager.GetRunProperty(startOffset + indexes.First());

                    if (runProperty.EffectsArgs.Any())
                    {
                        var renderRunProperty = runProperty.RenderRunProperty;
                        var chars = new List<ICharVisual>();
                        // Visuals are collected only when the run's first char is a TextChar;
                        // otherwise chars stays empty.
                        if (CharsManager.GetCharAt(startOffset + indexes.First()) is TextChar)
                        {
                            foreach (var index in indexes)
                            {
                                chars.Add(newLineInfo[i].CharVisuals[index]);
                            }
                        }

                        // The effect covers the widest char across the line and the summed char
                        // heights along it, with its origin at (0, 0).
                        var rect = new Rect(new Point(0, 0), new Size(chars.Max(x => x.Bounds.Width), chars.Sum(x => x.Bounds.Height)));

                        double baseLine = newLineInfo[i].Baseline;

                        // Superscript and subscript runs take the baseline that AdaptScript
                        // recorded in ScriptBaseLines under the first index of the font-variant
                        // series that contains this run.
                        if (renderRunProperty.FontVariants != FontVariants.Normal)
                        {
                            var charVisualSeries = sameFontVariants.First(x => x.Contains(indexes.First())).ToList();

                            baseLine = newLineInfo[i].ScriptBaseLines[charVisualSeries.First()];
                        }

                        var uiElement = TextEffectFactory.CreateTextEffectChar(chars.OfType<TextCharVisual>().ToList(), renderRunProperty.EffectsArgs, baseLine, ArrangingType.Vertical);

                        var uiElementCharVisual = new UiElementCharVisual
                        {
                            CharView = uiElement,
                            Bounds = rect
                        };
                        lineRenderData[i].EffectCharVisuals.Add(uiElementCharVisual);
                    }
                }

                // Second pass: each range from GetUnderLineAndArtSamePropIndexes has a StartOffset
                // and a Length measured within the line.
                foreach (var indexes in GetUnderLineAndArtSamePropIndexes(newLineInfo[i], startOffset))
                {
                    var runProperty = PropertyManager.GetRunProperty(startOffset + indexes.StartOffset);

                    if (runProperty.EffectsArgs.Any())
                    {
                        var renderRunProperty = runProperty.RenderRunProperty;

                        double baseLine = newLineInfo[i].Baseline;

                        if (renderRunProperty.FontVariants != FontVariants.Normal)
                        {
                            var series = sameFontVariants.First(x => x.Contains(indexes.StartOffset)).ToList();

                            baseLine = newLineInfo[i].ScriptBaseLines[series.First()];
                        }

                        // Read by the same key GenerateUnderline used when it added the list, so
                        // this lookup expects that entry to exist.
                        var underlineRenderDatas = newLineInfo[i].UnderLines[indexes.StartOffset];

                        // Takes the text chars of the same-property group that contains the range
                        // start; visuals of other kinds in that group are skipped.
                        var samePropCharIndexs = samePropIndexes.First(x => x.Contains(indexes.StartOffset)).ToList();
                        var textCharVisuals = new List<TextCharVisual>();
                        foreach (var index in samePropCharIndexs)
                        {
                            if (newLineInfo[i].CharVisuals[index] is TextCharVisual textCharVisual)
                            {
                                textCharVisuals.Add(textCharVisual);
                            }
                        }

                        foreach (var item in underlineRenderDatas)
                        {
                            // Each rect takes the underline's X and width across the line, and the
                            // first text char's top and height along the line.
                            var rect = new Rect(new Point(item.UnderlineBounds.X, textCharVisuals.First().Bounds.Top), new Size(item.UnderlineBounds.Width, textCharVisuals.First().Bounds.Height));

                            var uiElement = TextEffectFactory.CreateEffectChar(textCharVisuals, renderRunProperty.EffectsArgs, DrawType.Underline, item, baseLine,ArrangingType.Vertical);

                            var uiElementCharVisual = new UiElementCharVisual
                            {
                                CharView = uiElement,
                                Bounds = rect
                            };
                            lineRenderData[i].EffectCharVisuals.Add(uiElementCharVisual);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The used length of a line is the bottom edge of its last char visual, because chars are
        /// stacked along Y.
        /// </summary>
        protected override double GetRenderUsedWidth(LineInfo newLineInfo)
        {
            return newLineInfo.CharVisuals.Last().Bounds.Bottom;
        }

        /// <summary>
        /// Along a vertical line a glyph's advance is its height, so measurement uses Size.Height
        /// wherever horizontal layout would use width.
        /// </summary>
        protected override double CurrentGeometryWidth(CharGeometryInfo charGeometryInfo)
        {
            return charGeometryInfo.Size.Height;
        }

        protected override double GetContinuousPhraseGroupWidth(PhraseSegment phraseSegment)
        {
            // A phrase is measured as one unit by adding up the heights of its pooled geometries
            // across the phrase's index range.
            return CharsManager.GeometryPool.GetRange(phraseSegment.Index, phraseSegment.Length).Sum(x => x.Size.Height);
        }

        protected override double ExtensionalCharWidth(ExtensionalChar extensionalChar)
        {
            // Same rule as for text glyphs: the extent along the line is the height.
            return extensionalChar.Size.Height;
        }

        /// <summary>
        /// The char is placed at X 0 and Y = position; its position across the line is set later by
        /// the adapt steps.
        /// </summary>
        protected override Rect GetCharVisualBounds(double position, Size size)
        {
            return new(new Point(0, position), size);
        }

        /// <summary>
        /// A Mongolian glyph lies sideways in a vertical line, so its width and height are swapped;
        /// a 10x30 size becomes a 30x10 rect at (0, position).
        /// </summary>
        protected override Rect GetMongolianCharBounds(double position, Size size)
        {
            return GetCharVisualBounds(position, new Size(size.Height, size.Width));
        }
        protected override Rect GetExtensionalCharBounds(double position, ExtensionalChar extensionalChar)
        {
            // Uses the char's current Size as it is; RenderExtensionalChar swaps that Size for
            // chars that need rotation.
            return new Rect(new Point(0, position), extensionalChar.Size);
        }

        protected override void TransformTextChar(double offset, TextCharVisual textCharVisual)
        {
            // Moves the glyph only along Y, which is the direction of the line.
            TextHelperInner.TransformTextChar(textCharVisual, 0, offset);
        }

        /// <summary>
        /// Runs only when DebuggingProperties.IsDebug is set and the paragraph is not empty; it
        /// visits every char of every line and throws NotSupportedException as soon as any run has
        /// a non-empty TextEditorDecorationCollection. Outside debug mode it returns at once
        /// without checking.
        /// </summary>
        protected override void GenerateTextEditorDecoration(List<LineInfo> newLineInfos)
        {
            if (!DebuggingProperties.IsDebug)
            {
                return;
            }
            if (ParagraphNode.Length <= 0)
            {
                return;
            }
            var start = ParagraphNode.StartOffset;

            foreach (var newLineInfo in newLineInfos)
            {
                var startOffset = start + newLineInfo.LineProperty.ParagraphOffset;

                for (var index = 0; index < newLineInfo.CharVisualsCount; index++)
                {
                    var runProperty = PropertyManager.GetRunProperty(startOffset + index);

                    var decorations = runProperty.RunTimeAttachedRunPropertyCollection.GetProperty<TextEditorDecorationCollection>();
                    if (decorations is { Count: > 0 })
                    {
                        throw new NotSupportedException("现在还不支持竖排文本的装饰");
                    }
                }
            }
        }

        protected override UIElement RenderExtensionalChar(ExtensionalChar extensionalChar, RunProperty runProperty)
        {
            // The base builds the element; only chars flagged IsNeedRotationUnderVertical get the
            // extra transform below.
            var dependencyObject = base.RenderExtensionalChar(extensionalChar, runProperty);

            //交换行和列，给出的Foreground Geometry是横着的，改成竖着的
            if (extensionalChar.IsNeedRotationUnderVertical)
            {
                // The Size is swapped first, so the translation below uses the new width, which is
                // the old height; this also changes the char's Size as later layout sees it.
                extensionalChar.Size = new Size(extensionalChar.Size.Height, extensionalChar.Size.Width);

                // Transform group children are applied in order: rotating 90 degrees about the
                // origin maps (x, y) to (-y, x), and the translation then moves the result back
                // into view. A 30x10 shape first covers X -10..0 and Y 0..30, and the shift by the
                // new width of 10 brings it to X 0..10.
                var transformGroup = new TransformGroup();

                var rotateTransform = new RotateTransform(90);

                transformGroup.Children.Add(rotateTransform);

                var translateTransform = new TranslateTransform(extensionalChar.Size.Width, 0);

                transformGroup.Children.Add(translateTransform);

                dependencyObject.RenderTransform = transformGroup;
            }

            return dependencyObject;
        }

        /// <summary>
        /// Mongolian runs are built by the shared helper; this override supplies only the
        /// paragraph's char and property managers and fixes the last argument to true.
        /// </summary>
        protected override (double, int, List<ICharVisual>, bool) BuildMongolian(int startOffset, double renderWidthInner, double offset, double notFirstRenderInner)
        {
            return TextHelperInner.BuildMongolian(CharsManager, PropertyManager, startOffset, renderWidthInner, offset, notFirstRenderInner, true);
        }

        /// <summary>
        /// Sets the line baseline to the left edge of the rotated default geometry of the run at
        /// the largest non-script char. Each normal-variant group is then shifted along X so its
        /// own default geometry's left edge meets that baseline; script groups are left for
        /// AdaptScript. With a baseline of 4 and a group left edge of 2, that group moves 2 to the
        /// right.
        /// </summary>
        protected override void AdaptBaseLine(LineInfo newLineInfo)
        {
            var startOffset = ParagraphNode.StartOffset + newLineInfo.LineProperty.ParagraphOffset;

            //处理baseline
            var maxCharIndex = GetMaxCharIndexWithoutScript(newLineInfo);

            var (textGeometry, size) = TextHelperInner.BuildDefaultCharGeometry(PropertyManager.GetRunProperty(startOffset + maxCharIndex));

            // The baseline is an X coordinate here, so the geometry is rotated 90 degrees before
            // its left edge is read.
            textGeometry = textGeometry.CorrectToVerticalGeometry(size, true, 90);

            var baseLine = textGeometry.Bounds.Left;

            newLineInfo.Baseline = baseLine;

            // Stored on the line so that ConvertLineInfoToLineRenderData can copy it into the
            // render data.
            var samePropIndexes = GetSamePropIndexes(newLineInfo);

            newLineInfo.SamePropIndexes = samePropIndexes;

            foreach (var list in samePropIndexes)
            {
                var runProperty = PropertyManager.GetRunProperty(list.First() + startOffset);
                if (runProperty.FontVariants == FontVariants.Normal)
                {
                    var (sameUnityTextGeometry, size1) = TextHelperInner.BuildDefaultCharGeometry(runProperty);

                    sameUnityTextGeometry = sameUnityTextGeometry.CorrectToVerticalGeometry(size1, true, 90);

                    var target = baseLine - sameUnityTextGeometry.Bounds.Left;
                    foreach (var item in list)
                    {
                        // Each visual in a normal group is moved as a TextCharVisual; the glyph
                        // transform and the bounds shift by the same amount.
                        var visual = (TextCharVisual)newLineInfo.CharVisuals[item];

                        TextHelperInner.TransformTextChar(visual, target, 0);

                        visual.Bounds = TextHelperInner.OffsetRect(visual.Bounds, target, 0);
                    }
                }
            }

            //处理默认网格
            var runProperty1 = newLineInfo.Equals(Lines.First()) ? TargetParagraphProperty.DefaultRunProperty : PropertyManager.GetRunProperty(startOffset).Clone();

            // The placeholder bounds follow the same choice of run as FillLineInfosDefaultBounds
            // and are shifted so their default geometry also sits on the baseline.
            var (textGeometry1, size2) = TextHelperInner.BuildDefaultCharGeometry(runProperty1);

            textGeometry1 = textGeometry1.CorrectToVerticalGeometry(size2, true, 90);
            newLineInfo.DefaultRunBounds = TextHelperInner.OffsetRect(newLineInfo.DefaultRunBounds, baseLine - textGeometry1.Bounds.Left, 0);
        }


        /// <summary>
        /// 处理竖向行内ArtChar和TextChar左右偏移
        /// </summary>
        /// <param name="lineInfo"></param>
        protected override void AdaptLogicalCenter(LineInfo lineInfo)
        {
            // Each ExtensionCharVisual is shifted along X so its LogicalCenter.Y meets the X
            // center of the normal bounds of the text char found by GetLastTextCharIndex; a text
            // center of 12 and a logical center of 8 shift it 4 to the right.
            for (int i = 0; i < lineInfo.CharVisualsCount; i++)
            {
                if (lineInfo.CharVisuals[i] is ExtensionCharVisual artCharVisual)
                {
                    var lastTextIndex = GetLastTextCharIndex(lineInfo, i);

                    var offsetX = GetNormalBounds(lineInfo, lastTextIndex).Center().X - artCharVisual.LogicalCenter.Y;

                    artCharVisual.Bounds = TextHelperInner.OffsetRect(artCharVisual.Bounds, offsetX, 0);
                }
            }
        }

        /// <summary>
        /// Places superscript and subscript chars across the line. For each series with the same
        /// font variant, the reference is the normal run bounds of the series' first char, each
        /// char is measured at half its font size, and the first index of each same-property group
        /// records its baseline in ScriptBaseLines for later use by GenerateTextEffects.
        /// </summary>
        protected override void AdaptScript(LineInfo newLineInfo)
        {
            var startOffset = ParagraphNode.StartOffset + newLineInfo.LineProperty.ParagraphOffset;
            foreach (var charVisualSeries in GetSeriesSameFontVariants(newLineInfo.CharVisuals, startOffset))
            {
                var runBounds = GetNormalRunBounds(charVisualSeries.First(), newLineInfo, startOffset);

                var samePropOffsetIndexes = GetSeriesSameScriptPropIndexes(startOffset, charVisualSeries);
                foreach (var indexes in samePropOffsetIndexes)
                {
                    foreach (var i in indexes)
                    {
                        var runProperty = PropertyManager.GetRunProperty(i + startOffset).Clone();
                        // Scripts are measured at half size, the same /2 that GenerateUnderline
                        // applies to script font sizes.
                        runProperty.FontSize = runProperty.FontSize / 2;
                        var (textGeometry, size) = TextHelperInner.BuildDefaultCharGeometry(runProperty);

                        textGeometry = textGeometry.CorrectToVerticalGeometry(size, true, 90);

                        var baseLine = textGeometry.Bounds.Left;
                        double target;
                        //上标取参考字符的左上角时需要考虑上标的高度比下标高度矮时，会挡住参考字符
                        if (Converter.AreEquals(runProperty.FontVariants, FontVariants.Superscript))
                        {
                            //缩放后偏移到参考字符的上边，近似于缩放后宽度是原始的2/3，烫平在参考宽的2/3
                            var newBaseLine = runBounds.Width / 3 * 2;
                            // Target is the new baseline (relative to the reference left edge)
                            // minus this glyph's own baseline offset, plus the reference left
                            // edge. With Width 18 and Left 0, newBaseLine is 12, and a glyph
                            // baseline of 3 gives a target of 9.
                            target = newBaseLine - baseLine + runBounds.Left;

                            //增加才能生效
                            if (!newLineInfo.ScriptBaseLines.ContainsKey(indexes.First()))
                            {
                                // Only the first entry per group is kept; the stored value is
                                // relative to runBounds.Left and does not include it.
                                newLineInfo.ScriptBaseLines.Add(indexes.First(), newBaseLine);
                            }
                        }
                        else
                        {
                            //下标需参考字符的左下角
                            var newRunProperty = PropertyManager.GetRunProperty(charVisualSeries.First() + startOffset).Clone();

                            newRunProperty.FontSize = newRunProperty.FontSize / 2;

                            var (referenceGeometry, referenceSize) = TextHelperInner.BuildDefaultCharGeometry(newRunProperty);
                            referenceGeometry = referenceGeometry.CorrectToVerticalGeometry(referenceSize, true, 90);

                            var referenceTop = referenceGeometry.Bounds.Left;

                            var targetTop = (runBounds.Width / 3);
                            // The run property of the series' first char, halved, gives the
                            // reference geometry. With Width 18 (targetTop 6), referenceTop 2,
                            // Right 10, baseLine 2 and Left 0, the target is 2 - 2 + 6 - 10 + 0 =
                            // -4, and the recorded baseline is 2 + 6 - 10 = -2.
                            target = referenceTop - baseLine + targetTop - referenceGeometry.Bounds.Right + runBounds.Left;

                            //增加才能生效
                            if (!newLineInfo.ScriptBaseLines.ContainsKey(indexes.First()))
                            {
                                newLineInfo.ScriptBaseLines.Add(indexes.First(), referenceTop + targetTop - referenceGeometry.Bounds.Right);
                            }

                        }

                        TextCharVisual charVisual = (TextCharVisual)newLineInfo.CharVisuals[i];

                        // Glyph and bounds move by the same X target so the two stay in step.
                        TextHelperInner.TransformTextChar(charVisual, target, 0);

                        charVisual.Bounds = TextHelperInner.OffsetRect(charVisual.Bounds, target, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Picks the line space from the run with the largest font size, then shifts the whole line
        /// along X. That shift is enough to bring any normal char with a negative right edge back
        /// to 0, plus 0.2 of the line space when the line expands. With minRightX -3, a line space
        /// of 10 and expansion on, the target is 3 + 2 = 5.
        /// </summary>
        protected override void AdaptLineSpace(LineInfo newLineInfo, bool shouldLineExpand)
        {
            // Starts at 0, so only negative right edges of normal chars are recorded.
            double minRightX = 0;

            var startOffset = ParagraphNode.StartOffset + newLineInfo.LineProperty.ParagraphOffset;

            double maxFontSize = 0;
            // A line without chars uses the paragraph's default run property for its spacing.
            var runProperty = newLineInfo.CharVisuals.Any() ? PropertyManager.GetRunProperty(startOffset) : TargetParagraphProperty.DefaultRunProperty;

            for (var index = 0; index < newLineInfo.CharVisualsCount; index++)
            {
                var existRenderRunProperty = PropertyManager.GetRunProperty(startOffset + index);

                if (existRenderRunProperty.FontVariants == FontVariants.Normal)
                {
                    if (minRightX > newLineInfo.CharVisuals[index].Bounds.Right)
                    {
                        minRightX = newLineInfo.CharVisuals[index].Bounds.Right;
                    }
                }

                if (existRenderRunProperty.FontSize > maxFontSize)
                {
                    runProperty = existRenderRunProperty;
                    maxFontSize = existRenderRunProperty.FontSize;
                }
            }

            var lineSpace = GetRenderLineSpace(runProperty);

            newLineInfo.RenderLineSpace = lineSpace;

            double target = 0;

            if (newLineInfo.CharVisuals.Any() && minRightX < 0)
            {
                target = -minRightX;
            }

            if (shouldLineExpand)
            {
                // 1 - 0.8 is the share of line space left over by the 0.8 that
                // ConvertLineInfoToLineRenderData adds to Height.
                target += lineSpace * (1 - 0.8);
            }

            newLineInfo.Baseline += target;
            // A new dictionary is built so that every recorded script baseline moves with the line
            // by the same target.
            newLineInfo.ScriptBaseLines = newLineInfo.ScriptBaseLines.ToDictionary(x => x.Key, y => y.Value + target);

            // The shift goes to the base helper as its first offset, with the second offset at 0.
            TransformCharAndBounds(newLineInfo, target, 0);
        }

        /// <summary>
        /// Horizontal alignment acts along Y here, because that is the direction of a vertical
        /// line. The text length is the largest char bottom, or DefaultRunBounds.Height for an
        /// empty line; with a render width of 100 and a length of 60, Center shifts by 20 and Right
        /// by 40.
        /// </summary>
        protected override void AdaptHorizontalAlignment(LineInfo newLineInfo)
        {
            var maxRightOrDefaultBounds = newLineInfo.CharVisuals.Any() ? newLineInfo.CharVisuals.Max(visual => visual.Bounds.Bottom) : newLineInfo.DefaultRunBounds.Height;

            var renderWidth = GetRenderWidthInner(LastRenderWidth, newLineInfo.LineProperty.ParagraphOffset + ParagraphNode.StartOffset);
            double startOffset = 0;
            switch (TargetParagraphProperty.TextAlignment)
            {
                case TextAlignment.Center:
                    startOffset = (renderWidth - maxRightOrDefaultBounds) / 2;
                    break;
                case TextAlignment.Right:
                    startOffset = renderWidth - maxRightOrDefaultBounds;
                    break;
                case TextAlignment.Left:
                    break;
                case TextAlignment.Justify:
                    // Justify spreads the chars inside the line instead, so startOffset stays 0
                    // and the block shift below does nothing.
                    HandleJustify(newLineInfo);
                    break;
                default:
                    // Any TextAlignment value other than the four handled cases throws.
                    throw new ArgumentOutOfRangeException();
            }

            // Applies the alignment shift as the second offset, with the first offset at 0.
            TransformCharAndBounds(newLineInfo, 0, startOffset);
        }

        /// <summary>
        /// 竖排下划线生成
        /// </summary>
        /// <param name="newLineInfo"></param>
        protected override void GenerateUnderline(LineInfo newLineInfo)
        {
            // For each underline or art range whose run has a hyperlink or text decorations, this
            // adds a list of vertical bar rects to UnderLines, keyed by the range start. A bar's X
            // comes from a reference char and the decoration kind; its Y and length come from the
            // range's first char and the summed char heights.
            var startOffset = ParagraphNode.StartOffset + newLineInfo.LineProperty.ParagraphOffset;
            //获取非上下标字符最大对应的index
            var maxCharIndex = GetMaxCharIndexWithoutScript(newLineInfo);
            //获取相应的runProperty
            var runProperty = PropertyManager.GetRunProperty(startOffset + maxCharIndex);
            //获取上下标相同类型字符
            var sameFontVariants = GetSeriesSameFontVariants(newLineInfo.CharVisuals, startOffset);

            foreach (var indexes in GetUnderLineAndArtSamePropIndexes(newLineInfo, startOffset))
            {
                var indexFirst = indexes.StartOffset;
                var renderRunProperty = PropertyManager.GetRenderRunProperty(startOffset + indexFirst);

                //根据FontVariants来获取用于生成边线高度基准的字体大小
                var hasUnderline = renderRunProperty.Hyperlink != null;
                var hasTextDecoration = renderRunProperty.TextDecoration.Any();
                if (!hasUnderline && !hasTextDecoration)
                {
                    continue;
                }

                double maxRunFontSize;
                int maxFontSizeRunIndex;
                if (renderRunProperty.FontVariants == FontVariants.Normal)
                {
                    // Normal runs all use the largest non-script char of the line as the
                    // reference, so their bars share one X position and thickness.
                    maxRunFontSize = runProperty.FontSize;
                    maxFontSizeRunIndex = maxCharIndex;
                }
                else
                {
                    var charVisualsSeries = sameFontVariants.First(x => x.Contains(indexFirst)).ToList();

                    //获取指定上下标字符集合的最大字号对应的index
                    maxFontSizeRunIndex = GetCurrentMaxFontSizeRunIndex(charVisualsSeries, startOffset);

                    // Script runs use half the largest font size within their own font-variant
                    // series.
                    maxRunFontSize = PropertyManager.GetRunProperty(maxFontSizeRunIndex + startOffset).FontSize / 2;
                }

                //根据最大字号对应的runProperty，计算出横线宽度
                var underlineWidth = maxRunFontSize * InnerTextContext.UnderlineHeightRatio;

                //获取下划线高度，为整个下划线的char高度总和
                var underlineHeight = newLineInfo.CharVisuals.GetRange(indexFirst, indexes.Length).Sum(x => x.Bounds.Height);
                //获取第一个charVisual
                var firstCharVisual = newLineInfo.CharVisuals[indexFirst];
                // Despite its name, this is the reference char at maxFontSizeRunIndex rather than
                // the last char of the range; only its X extents are used.
                var lastCharVisual = newLineInfo.CharVisuals[maxFontSizeRunIndex];
                var firstCharVisualBounds = firstCharVisual.Bounds;
                var lastCharVisualBounds = lastCharVisual.Bounds;

                //下划线
                var brush = renderRunProperty.UnderlineBrush ?? renderRunProperty.Foreground;

                System.Windows.Media.Brush foreground = brush;

                // Capacity is one entry per decoration, plus one more for the hyperlink underline.
                var underlineRenderDataList = new List<UnderlineRenderData>(renderRunProperty.TextDecoration.Count + (hasUnderline ? 1 : 0));

                // The local function captures foreground as a variable, so each call stores
                // whichever brush was assigned just before it.
                void DrawTextDecorationLine(TextDecorationLocation location)
                {
                    double leftX;
                    switch (location)
                    {
                        case TextDecorationLocation.Underline:
                            // An underline sits 1/8 of the font size to the right of the
                            // reference's left edge. A strikethrough is centered: with left 0,
                            // width 20 and thickness 2 it starts at 9. Every other location uses
                            // the left edge.
                            leftX = lastCharVisualBounds.Left + maxRunFontSize / 8;
                            break;
                        case TextDecorationLocation.Strikethrough:
                            leftX = lastCharVisualBounds.Left + (lastCharVisualBounds.Width / 2) - (underlineWidth / 2);
                            break;
                        default:
                            leftX = lastCharVisualBounds.Left;
                            break;
                    }

                    var rect = new Rect(new Point(leftX, firstCharVisualBounds.Y), new Size(underlineWidth, underlineHeight));

                    var underlineRenderData = new UnderlineRenderData
                    {
                        Foreground = foreground,
                        UnderlineBounds = rect
                    };
                    underlineRenderDataList.Add(underlineRenderData);
                }

                // The list is added before it is filled by the calls below; Dictionary.Add
                // requires each range start to appear only once per line.
                newLineInfo.UnderLines.Add(indexFirst, underlineRenderDataList);

                if (hasUnderline)
                {
                    DrawTextDecorationLine(TextDecorationLocation.Underline);
                }

                foreach (TextDecoration textDecoration in renderRunProperty.TextDecoration.OfType<TextDecoration>())
                {
                    // When a hyperlink has already drawn an underline, an explicit underline
                    // decoration is skipped so the line is not drawn twice.
                    if (hasUnderline && textDecoration.Location == TextDecorationLocation.Underline)
                    {
                        continue;
                    }

                    // A decoration's pen brush takes precedence; otherwise the UnderlineBrush, or
                    // the Foreground when that is null, is used.
                    foreground = textDecoration.Pen?.Brush ?? brush;
                    DrawTextDecorationLine(textDecoration.Location);
                }
            }
        }

        protected override (Geometry textGeometry, TextCharGlyphData textCharGlyphData) BuildMongolianTextGeometry(RunProperty runProperty, string text)
        {
            // The glyph is rotated with the same 90 degree vertical correction used for the other
            // glyphs in this class.
            var (textGeometry, size, textCharGlyphData) = TextGeometryRender.BuildTextGeometry(runProperty, text);
            return (textGeometry.CorrectToVerticalGeometry(size, true, 90), textCharGlyphData);
        }


        /// <summary>
        /// The space to share out is the line's available length minus the summed char heights. A
        /// line that contains Mongolian is spread by ranges, and any other line is spread char by
        /// char.
        /// </summary>
        protected void HandleJustify(LineInfo newLineInfo)
        {
            //获取差值
            var space = GetRenderWidthInner(LastRenderWidth, newLineInfo.LineProperty.ParagraphOffset + ParagraphNode.StartOffset) - newLineInfo.CharVisuals.Sum(x => x.Bounds.Height);

            var startOffset = ParagraphNode.StartOffset + newLineInfo.LineProperty.ParagraphOffset;

            if (TextHelperInner.IsContainMongolian(CharsManager, startOffset, startOffset + newLineInfo.LineProperty.Length))
            {
                HandleMongolianJustify(newLineInfo, space);
                return;
            }

            HandleNormalJustify(newLineInfo, space);
        }

        /// <summary>
        /// Spreads space into count - 1 equal gaps: char j moves down by j gaps and its bounds grow
        /// by one gap, except for the last char, so the bounds tile without holes. With a space of
        /// 12 over 4 chars the gap is 4 and char 2 moves by 8. Lines with one char, or with a space
        /// of 1e-5 or less, are left unchanged.
        /// </summary>
        private void HandleNormalJustify(LineInfo newLineInfo, double space)
        {
            //间距占有空间大于精度值并且不只一个元素
            if (space > 1e-5 && newLineInfo.CharVisualsCount > 1)
            {
                var adapterSpace = space / (newLineInfo.CharVisualsCount - 1);
                for (var j = 0; j < newLineInfo.CharVisualsCount; j++)
                {
                    if (newLineInfo.CharVisuals[j] is TextCharVisual textCharVisual)
                    {
                        TextHelperInner.TransformTextChar(textCharVisual, 0, j * adapterSpace);
                    }

                    var size = new Size(newLineInfo.CharVisuals[j].Bounds.Size.Width, newLineInfo.CharVisuals[j].Bounds.Size.Height + (j == newLineInfo.CharVisualsCount - 1 ? 0 : adapterSpace));
                    var position = new Point(newLineInfo.CharVisuals[j].Bounds.X, newLineInfo.CharVisuals[j].Bounds.Y + j * adapterSpace);
                    newLineInfo.CharVisuals[j].Bounds = new Rect(position, size);
                }
            }
        }

        private void HandleMongolianJustify(LineInfo newLineInfo, double space)
        {
            var startOffset = ParagraphNode.StartOffset + newLineInfo.LineProperty.ParagraphOffset;
            // The number of gaps comes from the ranges returned for this line, not from the number
            // of chars.
            var tupleRanges = TextHelperInner.HandleMongolianLine(CharsManager, startOffset, newLineInfo.LineProperty.Length);

            if (space > 1e-5 && tupleRanges.Count > 1)
            {
                var adapterSpace = space / (tupleRanges.Count - 1);
                for (var j = 0; j < newLineInfo.CharVisualsCount; j++)
                {
                    // Each char moves by its range index times the gap; its bounds grow only when
                    // the returned flag is true and it is not the last char.
                    var (calcIndex, isTrue) = TextHelperInner.GetMongolianIndex(j, tupleRanges);
                    if (newLineInfo.CharVisuals[j] is TextCharVisual textCharVisual)
                    {
                        TextHelperInner.TransformTextChar(textCharVisual, 0, calcIndex * adapterSpace);
                    }

                    //蒙文之间行间距
                    var size = new Size(newLineInfo.CharVisuals[j].Bounds.Width, newLineInfo.CharVisuals[j].Bounds.Height + ((j == newLineInfo.CharVisualsCount - 1 || !isTrue) ? 0 : adapterSpace));
                    var position = new Point(newLineInfo.CharVisuals[j].Bounds.X, newLineInfo.CharVisuals[j].Bounds.Y + calcIndex * adapterSpace);
                    newLineInfo.CharVisuals[j].Bounds = new Rect(position, size);
                }
            }
        }

        /// <summary>
        /// Despite the vertical names, all four values are X extents. Script text chars count only
        /// toward the min pair, and every other visual goes into the rectangle list. If every
        /// visual is a script char, the placeholder bounds are added so the line keeps a thickness.
        /// </summary>
        private (double maxTop, double maxBottom, double minTop, double minBottom) GetMaxTopAndMinBottom(LineInfo lineInfo, int startOffset)
        {
            double maxTop = 0;
            double maxBottom = 0;
            double minTop = 0;
            double minBottom = 0;

            var rectangles = new List<Rect>();
            var baseLineMongolianCount = 0;

            for (var i = 0; i < lineInfo.CharVisualsCount; i++)
            {
                var runPropertyInner = PropertyManager.GetRunProperty(startOffset + i);
                var bounds = lineInfo.CharVisuals[i].Bounds;

                if (runPropertyInner.FontVariants != FontVariants.Normal && lineInfo.CharVisuals[i] is TextCharVisual)
                {
                    // minBottom and minTop start at 0, so the outline always includes X 0.
                    minBottom = Math.Max(minBottom, bounds.Right);
                    minTop = Math.Min(minTop, bounds.Left);
                    baseLineMongolianCount++;
                }
                else
                {
                    rectangles.Add(bounds);
                }
            }

            if (baseLineMongolianCount == lineInfo.CharVisualsCount)
            {
                rectangles.Add(lineInfo.DefaultRunBounds);
            }

            if (rectangles.Any())
            {
                // Math.Min(0, ...) followed by the clamp below leaves maxTop at 0 in every case,
                // so the line extent is measured from X 0.
                maxTop = rectangles.Min(item => item.Left);
                maxTop = Math.Min(0, maxTop);
                maxBottom = rectangles.Max(x => x.Right);
            }

            if (maxTop < 0)
            {
                maxTop = 0;
            }

            // The outline pair is widened to cover the normal pair. With normal chars ending at
            // right 20 and a superscript at -2..24, the result is (0, 20, -2, 24).
            minBottom = Math.Max(minBottom, maxBottom);
            minTop = Math.Min(minTop, maxTop);

            return (maxTop, maxBottom, minTop, minBottom);
        }

        /// <summary>
        /// Gives the bounds a char of runProp would have at the line's baseline: its rotated glyph
        /// bounds shifted by the baseline minus the default geometry's left edge.
        /// </summary>
        protected override Rect GetNormalBoundsInner(LineInfo lineInfo, RunProperty runProp, int index)
        {
            var (textGeometry, size) = TextHelperInner.BuildDefaultCharGeometry(runProp);
            textGeometry = textGeometry.CorrectToVerticalGeometry(size, true, 90);
            //横排baseline是top，竖排baseline是left
            var baseLine = lineInfo.Baseline;
            var target = baseLine - textGeometry.Bounds.Left;
            var (textGeometry1, size1, _) = TextGeometryRender.BuildCharGeometry(runProp, CharsManager.GetCharAt(index));
            var correctGeometry = textGeometry1.CorrectToVerticalGeometry(size1, true, 90);

            return TextHelperInner.OffsetRect(correctGeometry.Bounds, target, 0);
        }
        /// <summary>
        /// Stacks blocks along Y by adding up their heights; a RightToLeft paragraph starts from
        /// the last block. With heights 10, 20 and 30 in RightToLeft, block 2 goes to Y 0, block 1
        /// to 30 and block 0 to 50.
        /// </summary>
        protected override void ArrangeBlocks(List<Block> blocks)
        {
            var flowDirection = TargetParagraphProperty.Direction;
            double offset = 0;
            if (flowDirection == FlowDirection.RightToLeft)
            {
                for (int i = blocks.Count - 1; i >= 0; i--)
                {
                    var block = blocks[i];
                    var bounds = block.Bounds;
                    // Rect is a value type, so the copy is offset and then written back.
                    bounds.Offset(0, offset);
                    block.Bounds = bounds;
                    offset += bounds.Height;
                }
            }
            else
            {
                for (int i = 0; i < blocks.Count; i++)
                {
                    var block = blocks[i];
                    var bounds = block.Bounds;
                    bounds.Offset(0, offset);
                    block.Bounds = bounds;
                    offset += bounds.Height;
                }
            }

            // Chars are placed only after every block has its final top.
            blocks.ForEach(ArrangeChars);

        }

        /// <summary>
        /// Places a block's chars one after another from the block top, in reverse order for a
        /// RightToLeft block. Each glyph moves by the difference between its new top and its old
        /// top.
        /// </summary>
        private void ArrangeChars(Block block)
        {
            var position = block.Bounds.Top;
            var charVisuals = block.CharVisuals;

            var flowDirection = block.Direction;
            if (flowDirection == FlowDirection.RightToLeft)
            {
                for (int i = charVisuals.Count - 1; i >= 0; i--)
                {
                    var bounds = charVisuals[i].Bounds;
                    charVisuals[i].Bounds = new Rect(new Point(bounds.Left, position), bounds.Size);

                    if (charVisuals[i] is TextCharVisual textCharVisual)
                    {
                        TextHelperInner.TransformTextChar(textCharVisual, 0, position - bounds.Top);
                    }

                    position += bounds.Height;

                    // Only the RightToLeft path adjusts ligatures.
                    HandleLigature(charVisuals[i]);
                }
            }
            else
            {
                for (int i = 0; i < charVisuals.Count; i++)
                {
                    var bounds = charVisuals[i].Bounds;
                    charVisuals[i].Bounds = new Rect(new Point(bounds.Left, position), bounds.Size);

                    if (charVisuals[i] is TextCharVisual textCharVisual)
                    {
                        TextHelperInner.TransformTextChar(textCharVisual, 0, position - bounds.Top);
                    }

                    position += bounds.Height;
                }
            }
        }

        /// <summary>
        /// For a non-empty RightToLeft ligature glyph, moves the glyph down so its bottom meets the
        /// bounds bottom; bounds of 30 and a geometry of 18 shift it by 12.
        /// </summary>
        private void HandleLigature(ICharVisual visual)
        {
            if (visual is TextCharVisual textCharVisual && textCharVisual.IsIsLigature && textCharVisual.Direction == CharFlowDirection.RightToLeft && textCharVisual.TextGeometry != null && !textCharVisual.TextGeometry.IsEmpty())
            {
                double height = textCharVisual.TextGeometry.Bounds.Height;
                TextHelperInner.TransformTextChar(textCharVisual, 0, textCharVisual.Bounds.Height - height);
            }
        }

        protected override Block BuildBlock(List<ICharVisual> charVisuals, FlowDirection direction)
        {
            // The block gets its own copy of the list but shares the visual objects, whose
            // ActualDirection is set below.
            Block block = new Block { CharVisuals = charVisuals.ToList(), Direction = direction };
            var height = charVisuals.Sum(visual => visual.Bounds.Height);
            // Zero width at the origin with the summed height; ArrangeBlocks sets the final
            // position.
            block.Bounds = new Rect(new Size(0, height));

            charVisuals.ForEach(visual => visual.ActualDirection = direction);

            return block;
        }

        /// <summary>
        /// Maps a point to a document offset. X minus VisualTop selects the line, because lines are
        /// stacked along X; Y minus the line indent selects the char. Empty paragraphs and points
        /// outside these ranges return the default offset.
        /// </summary>
        internal override DocumentOffset GetDocumentOffsetByPositionFromRunBounds(Point position)
        {
            if (ParagraphNode.Length == 0)
            {
                return DocumentOffset.DefaultDocumentOffset;
            }
            var xOffset = position.X - VisualTop;
            var yOffset = position.Y;

            if (xOffset < 0 || xOffset > VisualHeight)
            {
                return DocumentOffset.DefaultDocumentOffset;
            }

            var (lineRenderData, lineProperty) = GetLineDataByParagraphXOffset(xOffset);

            // The indent is removed because char bounds are measured along the line without it.
            yOffset -= lineRenderData.Equals(LineRenderData[0]) ? ParagraphTextBeforeData.FirstLineTextIndent : ParagraphTextBeforeData.NotFirstLineTextIndent;

            if (yOffset < 0 || yOffset > lineRenderData.CharVisuals.Last().Bounds.Bottom)
            {
                return DocumentOffset.DefaultDocumentOffset;
            }

            for (int i = 0; i < lineRenderData.CharVisualsCount; i++)
            {
                var charVisual = lineRenderData.CharVisuals[i];
                // The interval is half-open, so a point on an edge shared by two chars goes to the
                // later char.
                if (charVisual.Bounds.Y <= yOffset)
                {
                    if (charVisual.Bounds.Bottom > yOffset)
                    {
                        return (DocumentOffset)(ParagraphNode.StartOffset + lineProperty.ParagraphOffset + i);
                    }
                }
            }

            return DocumentOffset.DefaultDocumentOffset;
        }

        internal override Rect GetRunBoundsByCaretOffset(CaretOffset caretOffset)
        {
            throw new NotSupportedException("暂时不支持在竖排文本相对于文档的光标偏移量获取字符相对于段落的bounds方法");
        }

        internal override CaretOffset GetCaretOffsetByParagraphPosition(Point paragraphPosition)
        {
            // Caret offsets here name the char the caret follows, so -1 means before the first
            // char of the line. With a paragraph start of 100, the first line and -1, Offset is
            // 99, and both IsAtLineStart and IsAtParagraphStart are true.
            var (lineRenderData, lineProperty) = GetLineDataByParagraphXOffset(paragraphPosition.X);

            var margin = lineRenderData.Equals(LineRenderData.First()) ? ParagraphTextBeforeData.FirstLineTextIndent : ParagraphTextBeforeData.NotFirstLineTextIndent;
            var offset = GetLineOffsetByParagraphYPosition(paragraphPosition.Y - margin, lineRenderData);
            var result = new CaretOffset
            {
                Offset = ParagraphNode.StartOffset + lineProperty.ParagraphOffset + offset,
                IsAtLineStart = offset == -1,
            };
            result.IsAtParagraphStart = result.Offset == ParagraphNode.StartOffset - 1;
            return result;
        }

        /// <summary>
        /// Returns the index of the char the caret should follow, or -1 for an empty line. Inside a
        /// LeftToRight char, the upper half gives the index before it and the lower half gives the
        /// char itself; a RightToLeft char reverses this. A char at Y 30..40 gives 2 for Y 33 and 3
        /// for Y 37.
        /// </summary>
        private int GetLineOffsetByParagraphYPosition(double yOffset, LineRenderData lineRenderData)
        {
            if (!lineRenderData.CharVisuals.Any())
            {
                return -1;
            }

            int minTopCharIndex = 0;
            int maxBottomCharIndex = 0;
            double maxBottom = double.NegativeInfinity;
            double minTop = double.PositiveInfinity;

            for (var charIndex = 0; charIndex < lineRenderData.CharVisualsCount; charIndex++)
            {
                var charVisual = lineRenderData.CharVisuals[charIndex];
                var bounds = charVisual.Bounds;

                if (yOffset >= bounds.Top && yOffset <= bounds.Bottom)
                {
                    if (charVisual.ActualDirection == FlowDirection.LeftToRight)
                    {
                        return yOffset < bounds.Center().Y ? charIndex - 1 : charIndex;
                    }

                    return yOffset < bounds.Center().Y ? charIndex : charIndex - 1;
                }

                if (bounds.Bottom > maxBottom)
                {
                    maxBottom = bounds.Bottom;
                    maxBottomCharIndex = charIndex;
                }

                if (bounds.Top < minTop)
                {
                    minTop = bounds.Top;
                    minTopCharIndex = charIndex;
                }
            }

            // Beyond the ends of the line, the extreme char's direction decides which side of it
            // the caret takes.
            if (yOffset > maxBottom)
            {
                return lineRenderData.CharVisuals[maxBottomCharIndex].ActualDirection != FlowDirection.LeftToRight ? maxBottomCharIndex - 1 : maxBottomCharIndex;
            }

            if (yOffset < minTop)
            {
                return lineRenderData.CharVisuals[minTopCharIndex].ActualDirection != FlowDirection.LeftToRight ? minTopCharIndex : minTopCharIndex - 1;
            }

            // Reached when Y lies inside the outer range without falling in any char's bounds.
            throw new InvalidOperationException();
        }

        private (LineRenderData lineRenderData, LineProperty lineInfo) GetLineDataByParagraphXOffset(double xOffset)
        {
            if (xOffset < 0)
            {
                return (LineRenderData[0], Lines[0].LineProperty);
            }
            var currentOffset = xOffset;

            for (var i = 0; i < LineRenderData.Count; i++)
            {
                var item = LineRenderData[i];
                if (item.Height > currentOffset)
                {
                    return (item, Lines[i].LineProperty);
                }

                currentOffset -= item.Height;
            }

            return (LineRenderData.Last(), Lines.Last().LineProperty);
        }
    }
}
