/*
 * Builds the editor's character geometry and turns per-line character bounds into document
 * coordinates, along with indent, segment, paste, save and newline helpers. Geometry requests go
 * from BuildCharGeometry or BuildTextGeometry into TextGeometry. That class either lays the text
 * out fresh or reuses an outline stored for the same text and font settings. CorrectToVerticalChar
 * and CorrectToHorizontalChar then rotate or recentre the outlines in place. Selection bounds come
 * from GetRunBoundsBySegmentFromParagraph, which maps each line through the horizontal, vertical
 * or Mongolian mapping chosen by paragraph type. BuildMongolian combines BuildTextLines,
 * BuildTextGeometry and CorrectToVerticalGeometry to place one run of joined characters at a time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.TextFormatting;
using Sytazo.Mathematics;
using Tuple = System.Tuple;

// ReSharper disable once CheckNamespace
namespace Sytazo.Windows.TextEditorPlus.Utils {
    /// <summary>
    /// All helpers are static. The only shared state is the TextFormatter below, the geometry cache
    /// and its UsingCache switch in TextGeometry, and the public marker spacing table. All of these
    /// live for the whole process.
    /// </summary>
    internal static class TextHelperInner {
        /// <summary>
        /// One TextFormatter is created once and reused by every BuildTextLines call, including the
        /// extra measuring layouts that BuildMongolian performs.
        /// </summary>
        private static readonly TextFormatter Formatter = TextFormatter.Create();

        /// <summary>
        /// BuildTextGeometry is the entry point. When UsingCache is true it routes through
        /// GetOrBuildTextGeometry, so repeated text with the same font settings reuses the outline
        /// stored the first time.
        /// </summary>
        public static class TextGeometry {
            /// <summary>
            /// Keyed by the exact text string. Each list holds one entry per distinct combination
            /// of font style, size, name and weight seen for that text. Entries are only ever added
            /// here, never removed.
            /// </summary>
            private static readonly Dictionary<string, List<TextGeometryCache>> GeometryCaches =
                new Dictionary<string, List<TextGeometryCache>>();

            /// <summary>
            /// Read on every BuildTextGeometry call. GetOrBuildTextGeometry and
            /// BuildDefaultCharGeometry consult the cache whatever this flag holds, and turning it
            /// off leaves stored entries in place.
            /// </summary>
            public static bool UsingCache { get; set; }

            /// <summary>
            /// A hit needs equal FontStyle, FontName and FontWeight, plus a FontSize within
            /// TextContext.Epsilon. A run at 12 matches an entry at 12 plus a difference smaller
            /// than that epsilon. On a miss the list for this text is created first if absent, so
            /// the new entry always has a list to join.
            /// </summary>
            internal static Render.TextGeometryRenderResult GetOrBuildTextGeometry(Document.RunProperty runProperty,
                string text) {
                if (GeometryCaches.TryGetValue(text, out var textCache)) {
                    // The first matching entry wins. Its geometry is cloned so callers can rotate
                    // or translate the result, as CorrectToVerticalChar does, without moving the
                    // stored outline. Size and Data are handed back as stored.
                    foreach (var item in textCache)
                        if (item.FontStyle.Equals(runProperty.FontStyle)
                            && Nearly.Equals(item.FontSize, runProperty.FontSize, TextContext.Epsilon)
                            && runProperty.FontName.UserFontName.Equals(item.FontName)
                            && runProperty.FontWeight.Equals(item.FontWeight)) return (item.Geometry.Clone(), item.Size, item.Data);
                }
                else {
                    textCache = new List<TextGeometryCache>();
                    // Registered before building, so the entry added below lands in the same list
                    // that the next lookup for this text will scan.
                    GeometryCaches[text] = textCache;
                }

                // The cache keeps a clone while the caller receives the original. Later transforms
                // on the returned geometry therefore never reach the stored copy.
                var newGeometryRenderResult = BuildGeometry(runProperty, text);
                newGeometryRenderResult.Deconstruct(out var geometry, out var size, out var data);
                textCache.Add(new TextGeometryCache(text, size, runProperty.FontSize, runProperty.FontStyle,
                    runProperty.FontName.UserFontName, geometry.Clone(), runProperty.FontWeight) {
                    Data = data
                });
                return (geometry, size, data);
            }

            /// <summary>
            /// Returns the same triple of outline, size and optional glyph data on both paths; only
            /// the reuse of earlier work differs.
            /// </summary>
            internal static Render.TextGeometryRenderResult BuildTextGeometry(Document.RunProperty runProperty, string text) {
                return !UsingCache
                    ? BuildGeometry(runProperty, text)
                    : GetOrBuildTextGeometry(runProperty, text);
            }

            /// <summary>
            /// Has two paths. A single plain character with known glyph info gets a glyph run and a
            /// placeholder rectangle. Everything else gets a full FormattedText outline with null
            /// glyph data.
            /// </summary>
            private static Render.TextGeometryRenderResult
                BuildGeometry(Document.RunProperty runProperty, string text) {
                // FontStretches is fixed to Normal. Only the font family, style and weight from
                // the run property vary the typeface, and the same typeface feeds both the glyph
                // lookup and the fallback layout.
                var typeface = new Typeface(runProperty.FontName.GetRenderingFontFamily(), runProperty.FontStyle,
                    runProperty.FontWeight, FontStretches.Normal);

                #region [字符渲染优化]

                /*当前已知文本长度等于1且不是换行符的文本渲染优化*/
                if (!TextUtilities.IsLigature(text) && text.Length == 1 && text[0] != '\r' && text[0] != '\n' &&
                    text[0] != '\t' && Glyph.GlyphRunCreator.TryGetGlyphInfo(typeface, text[0], out var glyphInfo)) {
                    // In the glyph path the returned geometry is only the glyph run's bounding
                    // rectangle, moved down by the font's baseline. The character's real shape
                    // travels in the GlyphRun stored in this data object.
                    var geData = new Render.TextCharGlyphData() {
                        FontSize = runProperty.FontSize,
                        GlyphInfo = glyphInfo
                    };

                    var glyphRun = Glyph.GlyphRunCreator.BuildSingleGlyphRun(glyphInfo,
                        runProperty.FontSize);
                    geData.GlyphRun = glyphRun;
                    var bounds = Glyph.GlyphExtension.GetBounds(glyphRun);
                    // Empty bounds fall through to the FormattedText path below instead of
                    // returning an empty rectangle, so such a character still gets an outline and
                    // a measured size.
                    if (!bounds.IsEmpty) {
                        var rec = new RectangleGeometry(bounds);
                        rec.Transform = new TranslateTransform(0,
                            Glyph.GlyphExtension.GetBaseline(runProperty.FontName, runProperty.FontSize));
                        var glyphSize = Glyph.GlyphExtension.GetSize(glyphRun,
                            runProperty.FontName.GetRenderingFontFamily().LineSpacing);
                        return (rec, glyphSize, geData);
                    }
                }
                #endregion

                // Reached for longer text, ligature text, CR, LF, tab, characters without glyph
                // info, or glyphs with empty bounds. Culture and left-to-right flow are fixed. The
                // brush is transparent because only the outline and metrics are used.
                var formattedText = new FormattedText(
                    text,
                    CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, runProperty.FontSize,
                    Brushes.Transparent);

                // The outline is built with the layout origin at (0,0), so its coordinates are
                // relative to the top-left of the text's line box, not to its ink.
                var geometry = formattedText.BuildGeometry(new Point());

                // The width includes trailing whitespace, so a run of spaces still advances by its
                // full width. The height is FormattedText's line height.
                var size = new Size(
                    formattedText.WidthIncludingTrailingWhitespace,
                    formattedText.Height);
                return (geometry, size, null);
            }

            /// <summary>
            /// Uses TextContext.TextCharacterSizeBuilderProvider when one is set. Otherwise it
            /// falls back to a width equal to the font size and a height scaled by a fixed factor;
            /// for example, fontSize 12 gives 12 wide by about 13.69 high.
            /// </summary>
            private static Size GetTextSize(string text, string fontFamily, FontStyle fontStyle, FontWeight fontWeight,
                double fontSize) {
                return TextContext.TextCharacterSizeBuilderProvider?.GetTextSize(text, fontFamily, fontStyle,
                           fontWeight, fontSize) ??
                       new Size(fontSize, fontSize * 1.14066666666667);
            }
        }

        /// <summary>
        /// Holds one cached variant of a given text. The constructor rejects null text, font name
        /// or geometry with ArgumentNullException, and every property except Data is fixed once
        /// built.
        /// </summary>
        private class TextGeometryCache {
            public TextGeometryCache([Diagnostics.Annotations.NotNull] string text, Size size, double fontSize,
                FontStyle fontStyle, [Diagnostics.Annotations.NotNull] string fontFamily,
                [Diagnostics.Annotations.NotNull] Geometry geometry, FontWeight fontWeight) {
                Text = text ?? throw new ArgumentNullException(nameof(text));
                Size = size;
                FontSize = fontSize;
                FontStyle = fontStyle;
                FontName = fontFamily ?? throw new ArgumentNullException(nameof(fontFamily));
                Geometry = geometry ?? throw new ArgumentNullException(nameof(geometry));
                FontWeight = fontWeight;
            }

            public FontWeight FontWeight { get; }
            public Size Size { get; }
            public double FontSize { get; }
            public FontStyle FontStyle { get; }

            [Diagnostics.Annotations.NotNull]
            public string FontName { get; }

            [Diagnostics.Annotations.NotNull]
            public string Text { get; }

            [Diagnostics.Annotations.NotNull]
            public Geometry Geometry { get; }

            /// <summary>
            /// Set through the initializer in GetOrBuildTextGeometry. It is null for entries that
            /// came from the FormattedText path.
            /// </summary>
            public Render.TextCharGlyphData Data { get; set; }
        }

        /// <summary>
        /// Picks the matching GetPosition call for mouse, drag and stylus arguments, relative to
        /// element. Any other RoutedEventArgs yields (0,0), the same value as a real position at
        /// the element's origin.
        /// </summary>
        internal static Point CorrectPosition(this RoutedEventArgs e, UIElement element) {
            var position = new Point();
            switch (e) {
                case MouseEventArgs mouseEventArgs:
                    position = mouseEventArgs.GetPosition(element);
                    break;
                case DragEventArgs dragEventArgs:
                    position = dragEventArgs.GetPosition(element);
                    break;
                case StylusEventArgs stylusEventArgs:
                    position = stylusEventArgs.GetPosition(element);
                    break;
            }

            return position;
        }

        /// <summary>
        /// Returns (TextIndentSize, TextMarginLeft) from the paragraph's Indent and MarginLeft and
        /// the given markerWidth. Examples: Indent -20, MarginLeft 30, markerWidth 15 gives (30,
        /// 10). Indent 10, MarginLeft 30, markerWidth 15 gives (45, 30). Indent -20, MarginLeft 30
        /// with no marker gives (10, 0). Without a non-empty marker, TextMarginLeft stays 0.
        /// </summary>
        internal static (double TextIndentSize, double TextMarginLeft) CalculateIndent(
            Document.ParagraphProperty paragraphProperty, double markerWidth = 0) {
            var isNegative = paragraphProperty.Indent < 0;
            var textIndentSize = 0.0;
            var textMarginLeft = 0.0;
            // True only when a marker property exists and IsEmpty() returns false. In that case
            // the result reserves at least markerWidth and also sets TextMarginLeft.
            var isMarkerEmpty = paragraphProperty.MarkerProperty != null
                                && !paragraphProperty.MarkerProperty.IsEmpty();
            var model = Math.Abs(paragraphProperty.Indent);

            var originMarginLeft = paragraphProperty.MarginLeft;
            if (isNegative) {
                // Floored at 0. MarginLeft 10 with Indent -20 gives 0 rather than -10, so the
                // value below never starts left of zero.
                var tmpInnerMarginLeft = originMarginLeft - model;
                if (tmpInnerMarginLeft < 0)
                    tmpInnerMarginLeft = 0;
                if (isMarkerEmpty) {
                    // The larger of the indent magnitude and the marker width wins. Indent -10
                    // with markerWidth 15 and MarginLeft 30 gives 20 + 15 = 35.
                    if (model > markerWidth)
                        textIndentSize = model + tmpInnerMarginLeft;
                    else
                        textIndentSize = tmpInnerMarginLeft + markerWidth;

                    textMarginLeft = tmpInnerMarginLeft;
                }
                else
                    textIndentSize = tmpInnerMarginLeft;
            }
            else {
                if (isMarkerEmpty) {
                    // Same rule for a positive indent, measured from the untouched MarginLeft.
                    // Indent 20 with markerWidth 15 and MarginLeft 30 gives 50.
                    if (model < markerWidth)
                        textIndentSize = originMarginLeft + markerWidth;
                    else
                        textIndentSize = originMarginLeft + model;

                    textMarginLeft = originMarginLeft;
                }
                else
                    textIndentSize = originMarginLeft + model;
            }

            return (textIndentSize, textMarginLeft);
        }

        /// <summary>
        /// The drawing context must be closed before the visual holds the drawing. With a null pen
        /// only the fill is drawn.
        /// </summary>
        internal static DrawingVisual CreateDrawingVisual(Geometry geometry, Brush brush) {
            var visual = new DrawingVisual();
            var context = visual.RenderOpen();
            context.DrawGeometry(brush, null, geometry);
            context.Close();
            return visual;
        }

        /// <summary>
        /// Wraps the single char visual in a one-element array for the batch drawing extension,
        /// then closes the context as above.
        /// </summary>
        internal static DrawingVisual CreateDrawingVisual(Render.TextCharVisual textCharVisual, Brush brush) {
            var visual = new DrawingVisual();
            var context = visual.RenderOpen();

            Glyph.GlyphDrawingContextExtension.DrawingTextCharVisuals(context,
                new[] {textCharVisual}, brush);

            context.Close();
            return visual;
        }

        /// <summary>
        /// Measures a fixed "1" through GetOrBuildTextGeometry directly. Every call after the first
        /// with the same font settings reuses the stored entry. The glyph data part of the result
        /// is discarded.
        /// </summary>
        internal static
            (Geometry textGeometryResult, Size textSizeResult) BuildDefaultCharGeometry(
                Document.RunProperty runProperty) {
            Size textSizeResult;

            const string defaultTextChar = "1";

            var (textGeometryResult, size, _) =
                TextGeometry.GetOrBuildTextGeometry(runProperty, defaultTextChar);
            textSizeResult = size;

            return (textGeometryResult, textSizeResult);
        }

        /// <summary>
        /// Measured with InnerTextContext.DefaultTextChar rather than the "1" used above, and never
        /// cached. Each call creates a new typeface and FormattedText.
        /// </summary>
        internal static double BuildDefaultCharBaseline(Document.RunProperty runProperty) {
            var typeface = new Typeface(
                runProperty.FontName.GetRenderingFontFamily(),
                runProperty.FontStyle,
                runProperty.FontWeight,
                FontStretches.Normal);
            var formattedText = new FormattedText(
                InnerTextContext.DefaultTextChar.ToText(),
                CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, runProperty.FontSize,
                Brushes.Transparent);
            return formattedText.Baseline;
        }

        /// <summary>
        /// Sized the same way as BuildGeometry's fallback: the width includes trailing whitespace
        /// and the height is the FormattedText line height.
        /// </summary>
        internal static Size BuildDefaultCharSize(Document.RunProperty runProperty) {
            var typeface = new Typeface(
                runProperty.FontName.GetRenderingFontFamily(),
                runProperty.FontStyle,
                runProperty.FontWeight,
                FontStretches.Normal);
            var formattedText = new FormattedText(
                InnerTextContext.DefaultTextChar.ToText(),
                CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, runProperty.FontSize,
                Brushes.Transparent);
            return new Size(formattedText.WidthIncludingTrailingWhitespace, formattedText.Height);
        }

        /// <summary>
        /// Only Document.TextChar is accepted. Any other ICharObject, an ExtensionalChar for
        /// example, throws ArgumentException before any geometry work.
        /// </summary>
        internal static (Geometry, Size, Render.TextCharGlyphData GlyphData) BuildCharGeometry(
            Document.RunProperty runProperty, Document.ICharObject textChar) {
            if (!(textChar is Document.TextChar))
                throw new ArgumentException("Only TextChar Could be Build Geometry");

            return BuildTextGeometry(runProperty, textChar.ToText());
        }

        internal static (Geometry textGeometryResult, Size textSizeResult, Render.TextCharGlyphData GlyphData)
            BuildTextGeometry(Document.RunProperty runProperty, string text) {
            return TextGeometry.BuildTextGeometry(runProperty, text);
        }

        /// <summary>
        /// Rotates the geometry in place about the centre of size, 90 degrees by default, then
        /// shifts it by (h/2 - w/2, -(h/2 - w/2)). For a 10 wide, 20 high box the shift is (5, -5).
        /// A quarter turn about (5, 10) spans x -5..15 and y 5..15, and that shift brings it back
        /// to 0..20 by 0..10. With isNeedRotated false only the shift runs. The same instance is
        /// returned.
        /// </summary>
        internal static Geometry CorrectToVerticalGeometry(this Geometry geometry, Size size, bool isNeedRotated = true,
            double angle = 90) {
            if (isNeedRotated)
                GeometryTransformHelper.TransformRotate(geometry, angle, size.Width / 2, size.Height / 2);
            GeometryTransformHelper.TransformTranslate(geometry, size.Height / 2 - size.Width / 2,
                -(size.Height / 2 - size.Width / 2));

            return geometry;
        }

        /// <summary>
        /// Turns -90 degrees about the centre of the given size and uses the same shift formula.
        /// When fed the swapped 20 by 10 size stored after CorrectToVerticalChar, the shift is (-5,
        /// 5), which undoes the earlier (5, -5).
        /// </summary>
        internal static Geometry CorrectToHorizontalGeometry(Geometry geometry, Size size) {
            GeometryTransformHelper.TransformRotate(geometry, -90, size.Width / 2, size.Height / 2);
            GeometryTransformHelper.TransformTranslate(geometry, size.Height / 2 - size.Width / 2,
                -(size.Height / 2 - size.Width / 2));

            return geometry;
        }

        /// <summary>
        /// Walks chars by index, so charGeometriesInfos must hold at least CharCount entries, in
        /// the same order as the chars manager. Infos and extensional chars are changed in place.
        /// </summary>
        internal static void CorrectToVerticalChar(Document.CharsManager charsManager,
            List<CharGeometryInfo> charGeometriesInfos) {
            for (var i = 0; i < charsManager.CharCount; i++) {
                var charObject = charsManager.GetCharAt(i);
                if (charObject is Document.TextChar textChar) {
                    var info = charGeometriesInfos[i];

                    // Dirty 的原本就是矫正好的
                    if (info.IsDirty)
                        continue;

                    // Ligature 的本身就是竖版的
                    if (TextUtilities.IsLigature(textChar.ToText()))
                        continue;

                    // Both branches swap Size, so every text char that is neither dirty nor a
                    // ligature ends with its width and height exchanged. Only chars flagged by
                    // NeedRotation have their outline turned.
                    if (TextUtilities.NeedRotation(textChar.ToText())) {
                        info.Geometry = CorrectToVerticalGeometry(info.Geometry, info.Size);
                        info.Size = new Size(info.Size.Height, info.Size.Width);
                    }
                    else {
                        // Upright chars are not turned. After the size swap their ink is centred
                        // in the new box. Example: Size 10x20 becomes 20x10; with ink left 1,
                        // width 8, top 3, height 14, the shift is ((20-8)/2 - 1, (10-14)/2 - 3) =
                        // (5, -5).
                        info.Size = new Size(info.Size.Height, info.Size.Width);
                        var currentBounds = info.Geometry.Bounds;
                        var temLeft = (info.Size.Width - currentBounds.Width) / 2 -
                                      info.Geometry.Bounds.Left;
                        var tmpTop = (info.Size.Height - currentBounds.Height) / 2 - currentBounds.Top;
                        GeometryTransformHelper.TransformTranslate(info.Geometry, temLeft, tmpTop);
                    }
                }
                else if (charObject is Extensions.ExtensionalChar extensionalChar) {
                    // Extensional chars carry their own size. Only those flagged for rotation have
                    // width and height swapped, and nothing else about them changes here.
                    if (extensionalChar.IsNeedRotationUnderVertical)
                        extensionalChar.Size = new Size(extensionalChar.Size.Height,
                            extensionalChar.Size.Width);
                }
            }
        }

        /// <summary>
        /// Uses the same index pairing as CorrectToVerticalChar. Unlike that method it does not
        /// skip entries whose IsDirty is set.
        /// </summary>
        internal static void CorrectToHorizontalChar(Document.CharsManager charsManager,
            List<CharGeometryInfo> charGeometriesInfos) {
            for (var i = 0; i < charsManager.CharCount; i++) {
                var charObject = charsManager.GetCharAt(i);

                if (charObject is Document.TextChar textChar) {
                    var info = charGeometriesInfos[i];

                    // Ligature 的本身就是竖版的
                    if (TextUtilities.IsLigature(textChar.ToText()))
                        continue;

                    if (TextUtilities.NeedRotation(textChar.ToText())) {
                        info.Geometry = CorrectToHorizontalGeometry(info.Geometry, info.Size);
                        info.Size = new Size(info.Size.Height, info.Size.Width);
                    }
                    else {
                        // Upright chars are moved so the top-left of their current bounds lands on
                        // the top-left of the stored HorizontalBounds.
                        info.Size = new Size(info.Size.Height, info.Size.Width);
                        var currentBounds = info.Geometry.Bounds;
                        var temLeft = info.HorizontalBounds.X - currentBounds.X;
                        var temTop = info.HorizontalBounds.Y - currentBounds.Y;
                        GeometryTransformHelper.TransformTranslate(info.Geometry, temLeft, temTop);
                    }
                }
                else if (charObject is Extensions.ExtensionalChar extensionalChar) {
                    if (extensionalChar.IsNeedRotationUnderVertical)
                        extensionalChar.Size = new Size(extensionalChar.Size.Height,
                            extensionalChar.Size.Width);
                }
            }
        }

        /// <summary>
        /// Post-multiplies, so the translation applies after whatever transform the visual already
        /// holds. Example: an existing offset of (2,3) with offsets (10,0) becomes (12,3).
        /// </summary>
        internal static void TransformTextChar(this Render.TextCharVisual textCharVisual, double xOffset,
            double yOffset) {
            var matrix = new Matrix(1, 0, 0, 1, xOffset, yOffset); // X 轴和 Y 轴平移的值
            textCharVisual.Matrix *= matrix;
        }

        internal static Geometry BuildSelectionGeometry(Document.DocumentManager documentManager,
            Render.RenderManager renderManager) {
            // Nonzero fill makes overlapping rectangles fill as one union instead of cancelling
            // each other out.
            var geometryGroup = new GeometryGroup {FillRule = FillRule.Nonzero};

            // An empty selection returns the empty group without asking the render manager for any
            // bounds.
            if (documentManager.Selection.IsEmpty)
                return geometryGroup;
            // The render manager's rectangles for the selection are merged by OptimizeRects before
            // each one becomes a child geometry.
            TextEditorHelper.OptimizeRects(renderManager.GetBoundsBySegment(documentManager.Selection.ToSegment()))
                .ForEach(x => { geometryGroup.Children.Add(new RectangleGeometry(x)); });
            return geometryGroup;
        }

        /// <summary>
        /// Maps the part of segment inside this paragraph to one document-space Rect per char. A
        /// segment that misses the paragraph returns an empty list, and isLastParagraph is not
        /// read.
        /// </summary>
        internal static List<Rect> GetRunBoundsBySegmentFromParagraph(Render.ParagraphBase paragraph,
            Document.ISegment segment, double renderWidth, bool isLastParagraph = false) {
            var result = new List<Rect>();

            // Intersect works on FrontOffset and BehindOffset, so the result is a plain start and
            // length in document offsets.
            var intersectSegment = paragraph.ParagraphNode.Intersect(segment);
            // 不相交
            if (intersectSegment.Equals(Document.SimpleSegment.Invalid))
                return result;

            // Counts char visuals collected so far, so list positions line up with offsets
            // relative to the paragraph start.
            var currentIndex = 0;
            var collectRunBounds = new List<Rect>();
            // 遍历可见行
            for (var renderLineIndex = 0; renderLineIndex < paragraph.LineRenderData.Count; renderLineIndex++) {
                // Collection stops once lines cover everything up to the end of the intersection.
                // Example: paragraph at document offset 100 with intersection start 105 and length
                // 3 collects until 8 chars are covered.
                if (currentIndex < intersectSegment.StartOffset - paragraph.ParagraphNode.StartOffset +
                    intersectSegment.Length) {
                    // For a line whose ParagraphOffset lies beyond the running count, one
                    // Rect.Empty per visual is added so later indexes still match char positions.
                    if (currentIndex < paragraph.Lines[renderLineIndex].LineProperty.ParagraphOffset) {
                        for (var i = 0; i < paragraph.LineRenderData[renderLineIndex].CharVisualsCount; i++)
                            collectRunBounds.Add(Rect.Empty);
                    }
                    else {
                        var bounds =
                            GetLineRunBoundsToDocument(paragraph, renderLineIndex, renderWidth);
                        collectRunBounds.AddRange(bounds);
                    }

                    currentIndex += paragraph.LineRenderData[renderLineIndex].CharVisualsCount;
                }
                else
                    break;
            }

            // Slices the intersection out of the collected bounds. In the example above, elements
            // 5 through 7 are returned. GetRange throws if the lines collected do not reach that
            // far.
            result.AddRange(collectRunBounds.GetRange(
                intersectSegment.StartOffset - paragraph.ParagraphNode.StartOffset,
                intersectSegment.Length));
            return result;
        }

        /// <summary>
        /// Chooses the mapping by paragraph subclass. The Select is lazy, so the mapping runs only
        /// when the caller's AddRange enumerates it. Any other paragraph type throws
        /// ArgumentException.
        /// </summary>
        private static IEnumerable<Rect> GetLineRunBoundsToDocument(Render.ParagraphBase paragraph, int lineIndex,
            double renderWidth) {
            var charVisuals = paragraph.LineRenderData[lineIndex].CharVisuals;
            switch (paragraph) {
                case Render.HorizontalParagraph _:
                    return charVisuals
                        .Select(x => CorrectHorizontalParagraphRunBoundsToDocument(paragraph, x.Bounds, lineIndex));
                case Render.VerticalParagraph _:
                    return charVisuals.Select(x =>
                        CorrectVerticalParagraphRunBoundsToDocument(paragraph, x.Bounds, lineIndex, renderWidth));
                case Render.MongolianParagraph _:
                    return charVisuals.Select(x =>
                        CorrectMogolianParagraphRunBoundsToDocument(paragraph, x.Bounds, lineIndex));
            }

            throw new ArgumentException();
        }

        /// <summary>
        /// Maps the rect after the paragraph's last char into document space for the given
        /// arrangement.
        /// </summary>
        internal static Rect CreateTailRect(Document.ArrangingType arrangingType, Render.ParagraphBase paragraph,
            double renderWidth) {
            var renderLineIndex = paragraph.LineRenderData.Count - 1;
            // When the last line has no char visuals, the line's DefaultRunBounds stands in.
            // LineRenderData and Lines must be non-empty, since Last throws on an empty sequence.
            var runBounds = paragraph.LineRenderData.Last().CharVisuals.Any()
            ? paragraph.LineRenderData.Last().CharVisuals.Last().Bounds
            : paragraph.Lines.Last().DefaultRunBounds;

            switch (arrangingType) {
                case Document.ArrangingType.Horizontal:
                    return CorrectHorizontalParagraphRunBoundsToDocument(paragraph, runBounds,
                        renderLineIndex);

                case Document.ArrangingType.Vertical:
                    return CorrectVerticalParagraphRunBoundsToDocument(paragraph, runBounds, renderLineIndex,
                        renderWidth);

                case Document.ArrangingType.Mongolian:
                    return CorrectMogolianParagraphRunBoundsToDocument(paragraph, runBounds, renderLineIndex);
                default:
                    throw new ArgumentOutOfRangeException(nameof(arrangingType),
                        "the text arrangingtype is wrong");
            }
        }

        /// <summary>
        /// Lines stack downward. Heights of earlier lines add to y, and x gets the first-line or
        /// later-line indent. The rect spans the whole line height, not just the char's ink.
        /// </summary>
        internal static Rect CorrectHorizontalParagraphRunBoundsToDocument(Render.ParagraphBase paragraph,
            Rect runBounds, int lineIndex) {
            var yOffset = 0.0;
            var renderParagraphBefore = paragraph.GetRenderParagraphBefore();
            var renderParagraphAfter = paragraph.GetRenderParagraphAfter();
            for (var i = 0; i < lineIndex; i++)
                yOffset += paragraph.LineRenderData[i].Height;

            double xCorrect;
            if (lineIndex == 0)
                xCorrect = paragraph.ParagraphTextBeforeData.FirstLineTextIndent;
            else
                xCorrect = paragraph.ParagraphTextBeforeData.NotFirstLineTextIndent;
            var paragraphRunBoundsRect = new Rect(
                runBounds.X + xCorrect,
                paragraph.VisualTop + yOffset + renderParagraphBefore,
                runBounds.Width, paragraph.LineRenderData[lineIndex].Height);
            if (lineIndex == 0)
                paragraphRunBoundsRect = new Rect(paragraphRunBoundsRect.X, paragraphRunBoundsRect.Y - renderParagraphBefore,
                    paragraphRunBoundsRect.Width, paragraphRunBoundsRect.Height + renderParagraphBefore);
            if (lineIndex == paragraph.LineRenderData.Count - 1)
                paragraphRunBoundsRect = new Rect(paragraphRunBoundsRect.X, paragraphRunBoundsRect.Y,
                    paragraphRunBoundsRect.Width, paragraphRunBoundsRect.Height + renderParagraphAfter);
            return paragraphRunBoundsRect;
        }

        /// <summary>
        /// Lines become columns laid out from right to left. The sum includes the current line, so
        /// x lands on that column's left edge.
        /// </summary>
        internal static Rect CorrectVerticalParagraphRunBoundsToDocument(Render.ParagraphBase paragraph,
            Rect runBounds, int lineIndex, double renderWidth) {
            var xOffset = 0.0;
            var renderParagraphBefore = paragraph.GetRenderParagraphBefore();
            var renderParagraphAfter = paragraph.GetRenderParagraphAfter();
            var rightMarginLeft = renderWidth - paragraph.VisualTop;
            for (var i = 0; i <= lineIndex; i++)
                xOffset += paragraph.LineRenderData[i].Height;

            double yCorrect;
            if (lineIndex == 0)
                yCorrect = paragraph.ParagraphTextBeforeData.FirstLineTextIndent;
            else
                yCorrect = paragraph.ParagraphTextBeforeData.NotFirstLineTextIndent;
            var paragraphRunBoundsRect = new Rect(
                rightMarginLeft - xOffset,
                runBounds.Y + yCorrect,
                paragraph.LineRenderData[lineIndex].Height, runBounds.Height);

            // The first column widens to the right by the space before. The last column moves left
            // and widens by the space after.
            if (lineIndex == 0)
                paragraphRunBoundsRect = new Rect(paragraphRunBoundsRect.X, paragraphRunBoundsRect.Y,
                    paragraphRunBoundsRect.Width + renderParagraphBefore, paragraphRunBoundsRect.Height);
            if (lineIndex == paragraph.LineRenderData.Count - 1)
                paragraphRunBoundsRect = new Rect(paragraphRunBoundsRect.X - renderParagraphAfter,
                    paragraphRunBoundsRect.Y,
                    paragraphRunBoundsRect.Width + renderParagraphAfter, paragraphRunBoundsRect.Height);
            return paragraphRunBoundsRect;
        }

        internal static Rect CorrectMogolianParagraphRunBoundsToDocument(Render.ParagraphBase paragraph,
            Rect runBounds,
            int lineIndex) {
            var xOffset = 0.0;
            var renderParagraphBefore = paragraph.GetRenderParagraphBefore();
            var renderParagraphAfter = paragraph.GetRenderParagraphAfter();

            for (var i = 0; i < lineIndex; i++)
                xOffset += paragraph.LineRenderData[i].Height;

            double yCorrect;
            if (lineIndex == 0)
                yCorrect = paragraph.ParagraphTextBeforeData.FirstLineTextIndent;
            else
                yCorrect = paragraph.ParagraphTextBeforeData.NotFirstLineTextIndent;
            var paragraphRunBoundsRect = new Rect(
                paragraph.VisualTop + xOffset,
                runBounds.Y + yCorrect,
                paragraph.LineRenderData[lineIndex].Height, runBounds.Height);

            // The first column extends left by the space before. The last column extends right by
            // the space after.
            if (lineIndex == 0)
                paragraphRunBoundsRect = new Rect(paragraphRunBoundsRect.X - renderParagraphBefore,
                    paragraphRunBoundsRect.Y,
                    paragraphRunBoundsRect.Width + renderParagraphBefore, paragraphRunBoundsRect.Height);
            if (lineIndex == paragraph.LineRenderData.Count - 1)
                paragraphRunBoundsRect = new Rect(paragraphRunBoundsRect.X, paragraphRunBoundsRect.Y,
                    paragraphRunBoundsRect.Width + renderParagraphAfter, paragraphRunBoundsRect.Height);
            return paragraphRunBoundsRect;
        }

        /// <summary>
        /// Accepts drags that come from an editor text area or carry a "TextEditor" entry, then
        /// falls back to a fixed list of standard formats.
        /// </summary>
        internal static bool IsEditorSupport(DragEventArgs dataObject) {
            // EditorControl 之间拖拽.
            if (dataObject.Data.GetData("source") is Editing.TextArea)
                return true;

            if (dataObject.Data.GetData("TextEditor") != null)
                return true;

            // Matches rich text, plain string, text, Unicode text, file drop and two bitmap
            // formats. Data offering none of these is refused.
            var format = dataObject.Data.GetFormats();
            if (format.Contains(DataFormats.Rtf) ||
                format.Contains(DataFormats.StringFormat) ||
                format.Contains(DataFormats.Text) ||
                format.Contains(DataFormats.UnicodeText) ||
                format.Contains(DataFormats.FileDrop) ||
                format.Contains(DataFormats.Bitmap) ||
                format.Contains(DataFormats.Dib))
                return true;

            return false;
        }

        /// <summary>
        /// Builds explicit integer lists for both [FrontOffset, BehindOffset) ranges and intersects
        /// them. Enumerable.Intersect keeps the first list's order, so First is the lowest shared
        /// offset.
        /// </summary>
        internal static Document.ISegment Intersect(this Document.ISegment segment0, Document.ISegment segment1) {
            var list0 = new List<int>();
            var list1 = new List<int>();
            for (var i = segment0.FrontOffset; i < segment0.BehindOffset; i++)
                list0.Add(i);
            for (var i = segment1.FrontOffset; i < segment1.BehindOffset; i++)
                list1.Add(i);

            var intersectList = list0.Intersect(list1).ToList();
            // Example: [2,6) and [4,10) share 4 and 5, giving a segment with start 4 and length 2.
            // Disjoint or empty ranges give SimpleSegment.Invalid.
            if (intersectList.Count != 0)
                return new Document.SimpleSegment(intersectList.First(), intersectList.Count);
            return Document.SimpleSegment.Invalid;
        }

        /// <summary>
        /// Returns false only when the two ranges lie strictly apart. Touching ends count as
        /// overlapping, so 0..5 and 5..8 return true. A null argument throws.
        /// </summary>
        internal static bool IsSegmentInvalid(this Document.ISegment segment0, Document.ISegment segment1) {
            if (segment0 == null || segment1 == null)
                throw new ArgumentNullException("segment0 and segment1 can not be null");
            if (segment0.StartOffset > segment1.EndOffset || segment0.EndOffset < segment1.StartOffset)
                return false;
            return true;
        }

        /// <summary>
        /// Spans from the smallest FrontOffset to the largest BehindOffset, including any gaps.
        /// [2,4) and [8,10) give start 2 and length 8. An empty list throws from Min.
        /// </summary>
        internal static Document.ISegment Union(List<Document.ISegment> segments) {
            var startOffset = segments.Min(x => x.FrontOffset);
            var endOffset = segments.Max(x => x.BehindOffset);
            return new Document.SimpleSegment(startOffset, endOffset - startOffset);
        }

        /// <summary>
        /// Returns a shifted copy. Rect is a struct, so the caller's value stays where it was.
        /// </summary>
        internal static Rect OffsetRect(this Rect rect1, double xOffset, double yOffset) {
            return new Rect(new Point(rect1.X + xOffset, rect1.Y + yOffset), rect1.Size);
        }

        /// <summary>
        /// Returns zero-based indexes of every paragraph from the one holding FrontOffset to the
        /// one holding BehindOffset, inclusive. Paragraphs numbered 3 to 5 give 2, 3 and 4, or 3
        /// and 4 when the first is excluded.
        /// </summary>
        internal static List<int> GetParagraphIndexBySegment(Document.CharsManager charsManager,
            Document.ISegment segment, bool includeFirstParagraph = true) {
            var result = new List<int>();
            var startParagraphNode =
                charsManager.ParagraphTree.GetParagraphNodeByDocumentOffset(segment.FrontOffset);
            var endParagraphNode = charsManager.ParagraphTree.GetParagraphNodeByDocumentOffset(segment.BehindOffset);
            var startIndex = startParagraphNode.ParagraphNumber - 1;
            var endIndex = endParagraphNode.ParagraphNumber - 1;
            // 如果startoffset刚好为segmentFrontOffset，且endoffset都为行首时。if endParagraphIndex - startIndex == 2。
            // 但是此时 backward将endnode指向了下一个。
            if (segment.FrontOffset == startParagraphNode.StartOffset)
                includeFirstParagraph = true;
            // When includeFirstParagraph is false the first paragraph is dropped, unless
            // FrontOffset sat exactly on that paragraph's start, which forced it back in above.
            for (var i = includeFirstParagraph ? startIndex : startIndex + 1; i <= endIndex; i++) result.Add(i);
            return result;
        }

        /// <summary>
        /// Returns a width that keeps the pixel aspect ratio at the given height but is never below
        /// that height. 200x100 px at height 50 gives 100, while 20x100 px gives 10, raised to 50.
        /// A zero pixel height returns height. The bitmap is loaded from path on every call.
        /// </summary>
        internal static double GetImageWidthWithExtractHeight(string path, double height) {
            var image = new BitmapImage(new Uri(path));
            if (image.PixelHeight == 0) return height;
            var scale = height / image.PixelHeight;
            return Math.Max(image.PixelWidth * scale, height);
        }

        internal static int PasteText(Editing.TextArea textArea, DataObjectAdapter dataObject, bool isRichText) {
            var documentManager = textArea.DocumentManager;
            // With nothing selected, the edit targets a zero-length segment at caret offset plus
            // one, so the paste inserts without replacing anything.
            var segment = documentManager.Selection.IsEmpty
                ? new Document.SimpleSegment(documentManager.CaretInfo.CurrentCaretOffset.Offset + 1, 0)
                : documentManager.Selection.ToSegment();
            if (isRichText) {
                var richTextProperty =
                    DataObjectHelper.DigRichDataInner(dataObject, documentManager.IsExtCharEditSupported,
                        documentManager.PropertyManager.CurrentRunProperty);
                // Rich data that carries run properties replaces the segment with formatting.
                // Without them, only the bare char objects are inserted. Both rich paths return
                // the char object count, while plain text returns 0.
                if (richTextProperty.RunProperties.Any()) {
                    documentManager.ReplaceSelectionWithRichTextProperty(segment, richTextProperty);
                    return richTextProperty.CharObjects.Count;
                }

                documentManager.EditChars(segment, richTextProperty.CharObjects);
                return richTextProperty.CharObjects.Count;
            }

            var text = DataObjectHelper.DigPlainData(dataObject);
            documentManager.EditChar(segment, text);
            return 0;
        }

        /// <summary>
        /// paragraphIndex is zero-based and the tree lookup is one-based. The whole paragraph, 0 up
        /// to TotalLength, is saved.
        /// </summary>
        internal static Storage.ParagraphSaveInfo GetParagraphSaveInfo(Document.DocumentManager documentManager,
            int paragraphIndex) {
            var pNode = documentManager.CharsManager.ParagraphTree.GetParagraphNodeByNumber(paragraphIndex + 1);
            return GetParagraphSaveInfo(documentManager, paragraphIndex, 0, pNode.TotalLength);
        }

        /// <summary>
        /// Converts a slice of one paragraph into a save record. startOffset and totalLength are
        /// both relative to the paragraph start, and totalLength is an exclusive end rather than a
        /// count.
        /// </summary>
        internal static Storage.ParagraphSaveInfo GetParagraphSaveInfo(Document.DocumentManager documentManager,
            int paragraphIndex,
            int startOffset, int totalLength) {
            var pNode =
                documentManager.CharsManager.ParagraphTree.GetParagraphNodeByNumber(paragraphIndex + 1);
            var paragraphProperty = documentManager.PropertyManager.GetParagraphProperty(paragraphIndex);
            var startIndex = pNode.StartOffset;
            var paragraphSaveInfo = Converter.ToParagraphSaveInfo(paragraphProperty);
            // Each pass emits one run: either a merged stretch of text chars or a single
            // extensional char.
            for (var k = startOffset; k < totalLength; k++) {
                var runProperty = documentManager.PropertyManager.GetRunProperty(startIndex + k);

                var runSaveInfo = Converter.ToRunSaveInfo(runProperty);
                if (documentManager.CharsManager.Chars[startIndex + k] is Document.TextChar) {
                    // Merges following TextChars whose run property Equals this one. Example:
                    // three equal chars at k = 0 make acc hold 3, k jumps to 2, and the loop's k++
                    // resumes at 3.
                    var acc = new List<Document.ICharObject> {
                        documentManager.CharsManager.Chars[startIndex + k]
                    };
                    //内层循环，为了聚合，需要  内层循环的字符是文本字符，且属性为当前段落的属性 内层循环从当前位置的下一个
                    for (var i = k + 1; i < totalLength; i++) {
                        var charObject = documentManager.CharsManager.Chars[startIndex + i];
                        //内层循环的字符是文本字符
                        if (!(charObject is Document.TextChar))
                            break;
                        var collectRunProperty = documentManager.PropertyManager.GetRunProperty(startIndex + i);
                        //内层循环的字符是文本字符属性为当前段落的属性
                        if (!runProperty.Equals(collectRunProperty))
                            break;
                        //满足条件则将地址添加到索引中
                        acc.Add(charObject);
                    }

                    //acc对应的索引的字符，其属性是一样的。此时生成runProperty，加入已有的paragraphSaveInfo.textRuns
                    k = acc.Count - 1 + k;
                    var text = new StringBuilder();
                    acc.ForEach(x => { text.Append(x.ToText()); });
                    runSaveInfo.Text = text.ToString();
                }
                else {
                    // Anything that is not a TextChar is cast to ExtensionalChar. Any other
                    // ICharObject type would throw InvalidCastException here.
                    var extensionalChar =
                        (Extensions.ExtensionalChar) documentManager.CharsManager
                            .Chars[startIndex + k];
                    var saveInfo = extensionalChar.GetSaveInfo();
                    // In non-horizontal documents, rotation-flagged extensional chars get a saved
                    // size whose width is the saved height and whose height is the char's current
                    // Size.Width.
                    if (documentManager.ArrangingType != Document.ArrangingType.Horizontal &&
                        extensionalChar.IsNeedRotationUnderVertical)
                        //当是竖版时，需要将字符顺时针旋转90度，修改size
                        saveInfo.Size = new Sytazo.Storage.Standard.Size {
                            Width = saveInfo.Size.Height,
                            Height = extensionalChar.Size.Width
                        };

                    runSaveInfo.Extensions.Add(saveInfo);
                }

                paragraphSaveInfo.TextRuns.Add(runSaveInfo);
            }

            // The sign picks the type: negative gives IndentChar, zero or positive gives
            // FirstLineChar. Only the magnitude is stored, so -24 is saved as IndentChar with 24.
            var indentValue = paragraphSaveInfo.Indent;
            if (indentValue < 0)
                paragraphSaveInfo.IndentType = Storage.IndentType.IndentChar;
            else
                paragraphSaveInfo.IndentType = Storage.IndentType.FirstLineChar;

            // A non-empty marker with AutoNumber has its saved Char cleared to string.Empty. A
            // marker that exists but is empty forces the saved indent to 0, while the type chosen
            // above stays.
            if (paragraphProperty.MarkerProperty != null) {
                if (!paragraphProperty.MarkerProperty.IsEmpty()
                    && paragraphProperty.MarkerProperty.AutoNumber != null)
                    paragraphSaveInfo.TextMarkerSaveInfo.Char = string.Empty;

                if (paragraphProperty.MarkerProperty.IsEmpty())
                    indentValue = 0;
            }

            paragraphSaveInfo.Indent = Math.Abs(indentValue);
            return paragraphSaveInfo;
        }

        /// <summary>
        /// Returns the index just past the run of ligature TextChars that follows currentIndex. It
        /// stops at endIndex or at the first other char, and never returns less than currentIndex +
        /// 1.
        /// </summary>
        internal static int GetNextNotMongolianCharDocumentIndexInParagraph(Document.CharsManager charsManager,
            int currentIndex, int endIndex) {
            var nextIndex = currentIndex + 1;
            for (var i = currentIndex + 1; i < endIndex; i++) {
                var charObject = charsManager.GetCharAt(i);
                // Example: currentIndex 10, ligatures at 11 and 12 and a plain char at 13 return
                // 13. A non-ligature at 11 returns 11.
                if (charObject is Document.TextChar t && TextUtilities.IsLigature(t.ToText()))
                    nextIndex = i + 1;
                else
                    break;
            }

            return nextIndex;
        }

        internal static Document.CaretOffset UpdateCaretOffsetIsAtParagraphStart(
            Document.DocumentManager documentManager, Document.CaretOffset caretOffset) {
            // Copies all three fields first, so the caller's caret offset is never changed.
            var result = new Document.CaretOffset {
                Offset = caretOffset.Offset,
                IsAtParagraphStart = caretOffset.IsAtParagraphStart,
                IsAtLineStart = caretOffset.IsAtLineStart
            };
            /*
             * 如果且仅当新增段落时
             * 	加1代表焦点在pNodeOffset+1，如果pNodeOffset+1能找到StartOffset的话，则判定焦点为为段首。
             * 	之所以将caretIndex设定为段首,而非简单的将IsAtParagraphStart设定为true,是为了兼容之后的GetCaretPosition()
             * 	加一减一的操作
             * 	当前设定方法为IsAtParagraphStart为真时减一得到当前段落结尾，为假时加一获得首段下标
             */
            if (documentManager.CharsManager.ParagraphTree.Any(x => x.StartOffset == caretOffset.Offset + 1))
                result.IsAtParagraphStart = true;

            return result;
        }

        /// <summary>
        /// An empty selection returns false before any hit test, so no caret offset is computed.
        /// </summary>
        internal static bool IsHittingSelection(Editing.TextArea textArea, Point point) {
            if (textArea.DocumentManager.Selection.IsEmpty)
                return false;
            var offset = textArea.RenderManager.GetCaretOffsetByPosition(point);
            return IsHittingSelection(textArea, offset);
        }

        /// <summary>
        /// Both selection ends are inclusive, so a caret just before or just after the selection
        /// counts as a hit. A selection from 5 to 9 hits offsets 5 through 9.
        /// </summary>
        internal static bool IsHittingSelection(Editing.TextArea textArea, Document.CaretOffset offset) {
            var selection = textArea.DocumentManager.Selection;

            if (selection.IsEmpty)
                return false;

            return selection.FrontOffset.Offset <= offset.Offset && selection.BehindOffset.Offset >= offset.Offset;
        }

        /// <summary>
        /// Computes the scale from this visual to device pixels. It transforms to the visual-tree
        /// root, then from root to device when a presentation source is attached. A 1.5 device
        /// scale with no layout transform gives 1.5 by 1.5.
        /// </summary>
        internal static Size GetScalingRatioToDevice(Visual visual) {
            var rootVisual = VisualRoot(visual);
            // The cast requires the transform to the root to be a MatrixTransform.
            var result = ((MatrixTransform) visual.TransformToAncestor(rootVisual)).Value;
            var compositionTarget = PresentationSource.FromVisual(visual)?.CompositionTarget;
            if (compositionTarget != null)
                result.Append(compositionTarget.TransformToDevice);

            // Measures where the x unit vector lands and rotates back by that angle. Transforming
            // a unit rect then leaves only the axis scales, instead of a rotated bounding box.
            var vector = new Vector(1, 0); //X轴单位向量
            var vector2 = result.Transform(vector);
            var angle = Vector.AngleBetween(vector, vector2);
            result.Rotate(-angle);

            var rect = new Rect(new Size(1, 1));
            rect.Transform(result);
            return rect.Size;
        }

        /// <summary>
        /// Climbs VisualTreeHelper parents to the topmost Visual, skipping parents that are not
        /// Visuals. A visual with no parent is its own root.
        /// </summary>
        private static Visual VisualRoot(Visual visual) {
            Visual root = visual;
            DependencyObject parent = VisualTreeHelper.GetParent(visual);
            while (parent != null) {
                if (parent is Visual visualParent) root = visualParent;
                parent = VisualTreeHelper.GetParent(parent);
            }

            return root;
        }

        /// <summary>
        /// Editors that size to content by width, or by width and height, always return true.
        /// Otherwise the minimum document width plus a fixed margin is compared with EditorWidth in
        /// horizontal layout and with EditorHeight in the others. Equality counts as not enough.
        /// </summary>
        internal static bool IsWidthEnoughToIndent(Editing.TextArea textArea) {
            if (textArea.DocumentManager.SizeToContent == SizeToContent.Width ||
                textArea.DocumentManager.SizeToContent == SizeToContent.WidthAndHeight)
                return true;
            var docMinWidth =
                textArea.RenderManager.CalculateDocumentMinWidth() + 33.599999999999994;
            if (textArea.DocumentManager.ArrangingType == Document.ArrangingType.Horizontal)
                return textArea.DocumentManager.EditorWidth > docMinWidth;

            return textArea.DocumentManager.EditorHeight > docMinWidth;
        }

        /// <summary>
        /// True as soon as any selected paragraph is at level 8 or above, even if others are lower.
        /// </summary>
        internal static bool IsMaxIndent(Editing.TextArea textArea) {
            var indexes = GetParagraphSelectedIndexes(textArea);
            return indexes.Any(x =>
                textArea.DocumentManager.PropertyManager.GetParagraphProperty(x).IndentLevel >= 8);
        }

        /// <summary>
        /// True as soon as any selected paragraph is at level 0 or below.
        /// </summary>
        internal static bool IsMinIndent(Editing.TextArea textArea) {
            var indexes = GetParagraphSelectedIndexes(textArea);
            return indexes.Any(x =>
                textArea.DocumentManager.PropertyManager.GetParagraphProperty(x).IndentLevel <= 0);
        }

        /// <summary>
        /// Takes the document manager's paragraph selection segment, always including the first
        /// paragraph.
        /// </summary>
        private static List<int> GetParagraphSelectedIndexes(Editing.TextArea textArea) {
            var selectedSegment = textArea.DocumentManager.GetParagraphSelectedSegment();
            return GetParagraphIndexBySegment(textArea.DocumentManager.CharsManager, selectedSegment, true);
        }

        /// <summary>
        /// Lays text out into TextLines at renderWidth with the shared Formatter. Each line's break
        /// state is passed into the next call so wrapping continues where the last line stopped.
        /// </summary>
        internal static List<TextLine> BuildTextLines(string text, Document.RunProperty runProperty,
            Document.ParagraphProperty paragraphProperty, double renderWidth) {
            Document.RunProperty newRunProperty;
            // The run property is cloned only when its FontVariants is not Normal, so the caller's
            // object is never modified.
            if (runProperty.FontVariants == FontVariants.Normal)
                newRunProperty = runProperty;
            else {
                newRunProperty = runProperty.Clone();
                newRunProperty.FontVariants = FontVariants.Normal;
            }

            var tmpTextSource = new MongolianTextSource {
                Text = text,
                FontRendering = new MongolianTextRunProperties(newRunProperty)
            };

            // The paragraph's DefaultRunProperty is cloned with FontVariants Normal; the caller's
            // paragraph property is left unchanged.
            var newParagraphProperty = paragraphProperty.DefaultRunProperty.Clone();
            newParagraphProperty.FontVariants = FontVariants.Normal;
            var tmpTextParagraphProperties = new MongolianTextLineProperties {
                SetDefaultTextRunProperties = new MongolianTextRunProperties(newParagraphProperty)
            };

            var lines = new List<TextLine>();
            TextLineBreak lastLineBreak = null;
            // Advances by each line's Length. Because the condition is i <= text.Length, an empty
            // string still gets one FormatLine call.
            for (var i = 0; i <= text.Length;) {
                var tmpLine = Formatter.FormatLine(tmpTextSource, i, renderWidth,
                    tmpTextParagraphProperties, lastLineBreak);
                i += tmpLine.Length;
                lines.Add(tmpLine);
                lastLineBreak = tmpLine.GetTextLineBreak();
            }

            return lines;
        }

        /// <summary>
        /// Lays out one run of joined characters starting at startOffset. It returns the width for
        /// the next line, the offset of the last char consumed, the visuals made, and whether the
        /// run wraps. Wrapping also swaps RenderWidth to notFirstRenderInner. With isNeedRotation
        /// the outlines are turned upright-to-vertical, and visuals advance along y instead of x.
        /// </summary>
        internal static (double RenderWidth, int StartOffset, List<Render.ICharVisual> CharVisuals,
            bool IsNeedWrap) BuildMongolian(Document.CharsManager charsManager,
                Document.PropertyManager propertyManager, int startOffset,
                double renderWidth, double offset, double notFirstRenderInner, bool isNeedRotation = false) {
            var charVisuals = new List<Render.ICharVisual>();
            var isNeedWrap = false;
            var paragraphNode = charsManager.ParagraphTree.GetParagraphNodeByDocumentOffset(startOffset);
            // The text is the char at startOffset plus any ligature chars after it in the
            // paragraph. Ligatures at 11 and 12 after startOffset 10 give three chars.
            var nextNonMogolianCharDocumentIndex =
                GetNextNotMongolianCharDocumentIndexInParagraph(charsManager, startOffset, paragraphNode.EndOffset);
            var textBuilder = new StringBuilder();
            for (var j = startOffset; j < nextNonMogolianCharDocumentIndex; j++)
                textBuilder.Append(charsManager.GetCharAt(j).ToText());

            var text = textBuilder.ToString();

            // The stricter fit check below runs only when the context flag is on and the text is
            // Mongolian.
            var useMongolianV2 = TextContext.ShouldUseMongolianV2LayoutAlgorithm
                                 && TextUtilities.IsMongolian(text);

            var actualWidth = renderWidth - offset;
            var paragraphProperty = propertyManager.GetParagraphProperty(paragraphNode.ParagraphNumber - 1);
            var runProperty = propertyManager.GetRenderRunProperty(startOffset);
            // Laid out in the width left on the line, renderWidth minus offset, kept at least 1 so
            // the formatter never gets zero or a negative width.
            var lines = BuildTextLines(text, runProperty, paragraphProperty, Math.Max(actualWidth, 1));
            // Both positions start at the current offset along the flow direction: x for
            // horizontal flow, y for rotated flow.
            var visualLeft = isNeedRotation ? 0 : offset;
            var visualTop = isNeedRotation ? offset : 0;

            if (useMongolianV2)
            {
                // Fitting at full renderWidth but not in the remaining width returns startOffset -
                // 1 with the wrap flag set and no visuals. In that case renderWidth is left
                // unchanged.
                var allLine = BuildTextLines(text, runProperty, paragraphProperty, renderWidth);
                if (lines.Count > 1
                    && allLine.Count == 1)
                {
                    // 这种现象说明文本无论如何也放不下，要到下一行。
                    return (renderWidth, startOffset - 1, charVisuals, true);
                }
            }

            // 说明文本内容是一行的2倍，而且已经换行了且offset=0
            if (lines.Count > textBuilder.Length / 2) {
                // Reached when lines exceed half the char count under integer division: 3 chars
                // with 2 lines qualify, and a 1-char text always does. Only the first char is then
                // measured, unconstrained at MaxWidth.
                text = textBuilder.ToString(0, 1);
                var firstCharBounds = BuildTextLines(text, runProperty, paragraphProperty, InnerTextContext.MaxWidth).First()
                    .GetTextBounds(0, 1).Where(y => y.TextRunBounds != null)
                    .SelectMany(x => x.TextRunBounds).ToList().Select(x => x.Rectangle).ToList().First();

                // If even the first char does not fit, the run wraps. With offset > 0, startOffset
                // steps back one and no visual is made. At offset 0 the first char is placed alone
                // anyway.
                if (renderWidth - offset < firstCharBounds.Width) {
                    renderWidth = notFirstRenderInner;
                    isNeedWrap = true;

                    if (offset > 0)
                        startOffset--;
                    else {
                        var charVisualSize = isNeedRotation
                            ? new Size(firstCharBounds.Size.Height,
                                firstCharBounds.Size.Width)
                            : firstCharBounds.Size;
                        // Only the first char is built here, and no glyph data is attached to this
                        // visual.
                        var (geometry, size, _) =
                            BuildTextGeometry(runProperty, text);
                        if (isNeedRotation)
                            geometry = CorrectToVerticalGeometry(geometry, size);

                        // Right-to-left ligature text flows top to bottom. Everything else flows
                        // bottom to top.
                        var direction = TextUtilities.IsRightToLeftLigature(text)
                            ? Render.CharFlowDirection.TopToBottom
                            : Render.CharFlowDirection.BottomToTop;
                        var charVisual = new Render.TextCharVisual {
                            Bounds = new Rect(new Point(visualLeft, visualTop),
                                charVisualSize),
                            Foreground = runProperty.Foreground,
                            TextGeometry = geometry,
                            Matrix = geometry.Transform.Value,
                            Direction = direction,
                            IsIsLigature = true
                        };
                        // Matrix starts as the outline's own transform, then the translation is
                        // appended to move the visual to its position.
                        charVisual.TransformTextChar(visualLeft, visualTop);
                        charVisuals.Add(charVisual);
                    }

                    return (renderWidth, startOffset, charVisuals, isNeedWrap);
                }
            }


            // With several lines, only the first line's text is kept, minus its newline chars. It
            // is re-laid out at MaxWidth so its run bounds come from an unwrapped line.
            var firstLine = lines.First();
            if (lines.Count > 1) {
                text = textBuilder.ToString(0, firstLine.Length - firstLine.NewlineLength);
                firstLine = BuildTextLines(text, runProperty, paragraphProperty, InnerTextContext.MaxWidth).First();
            }

            // One outline covers the whole kept text and goes on the first visual only. Each later
            // run bound gets an empty geometry and an identity matrix, and only reserves space.
            var (geometry0, size0, data) =
                BuildTextGeometry(runProperty, text);
            if (isNeedRotation)
                geometry0 = CorrectToVerticalGeometry(geometry0, size0);
            var runBounds = firstLine.GetTextBounds(0, firstLine.Length).Where(y => y.TextRunBounds != null)
                .SelectMany(x => x.TextRunBounds).ToList().Select(x => x.Rectangle).ToList();

            var cDirection = TextUtilities.IsRightToLeftLigature(text)
                ? Render.CharFlowDirection.TopToBottom
                : Render.CharFlowDirection.BottomToTop;
            // Positions advance by each run's width, along y when rotated and along x otherwise.
            for (var runIndex = 0; runIndex < runBounds.Count; runIndex++) {
                var charVisualSize = isNeedRotation
                    ? new Size(runBounds[runIndex].Size.Height,
                        runBounds[runIndex].Size.Width)
                    : runBounds[runIndex].Size;
                var charVisual = new Render.TextCharVisual {
                    Bounds = new Rect(new Point(visualLeft, visualTop),
                        charVisualSize),
                    Foreground = runProperty.Foreground,
                    TextGeometry = (runIndex == 0
                        ? geometry0
                        : Geometry.Empty),
                    Matrix = (runIndex == 0
                        ? geometry0.Transform.Value
                        : Matrix.Identity),
                    GlyphData = data,
                    Direction = cDirection,
                    IsIsLigature = true
                };
                charVisual.TransformTextChar(visualLeft, visualTop);
                charVisuals.Add(charVisual);
                if (isNeedRotation)
                    visualTop += runBounds[runIndex].Size.Width;
                else
                    visualLeft += runBounds[runIndex].Size.Width;
            }

            // Text that needed more than one line marks the run as wrapping and switches the
            // returned width.
            if (lines.Count > 1) {
                renderWidth = notFirstRenderInner;
                isNeedWrap = true;
            }

            // Points at the last char consumed: three chars from offset 10 return 12.
            startOffset += text.Length - 1;
            return (renderWidth, startOffset, charVisuals, isNeedWrap);
        }

        /// <summary>
        /// Returns true at the first ligature char in [startOffset, endOffset). An empty range
        /// gives false.
        /// </summary>
        internal static bool IsContainMongolian(Document.CharsManager charsManager, int startOffset, int endOffset) {
            var isContainMongolian = false;
            for (var i = startOffset; i < endOffset; i++)
                if (TextUtilities.IsLigature(charsManager.GetCharAt(i).ToText())) {
                    isContainMongolian = true;
                    break;
                }
            return isContainMongolian;
        }

        /// <summary>
        /// Splits a line into groups relative to start. Each maximal run of ligature chars is one
        /// (start, count) pair, and every other char is its own (i, 1) pair.
        /// </summary>
        internal static List<Tuple<int, int>> HandleMongolianLine(Document.CharsManager charsManager, int start,
            int length) {
            var result = new List<Tuple<int, int>>();
            var ligatureStart = 0;
            var ligatureCount = 0;
            // Example: ligature, ligature, plain, ligature gives (0,2), (2,1), (3,1), in offset
            // order.
            for (var i = 0; i < length; i++)
                if (TextUtilities.IsLigature(charsManager.GetCharAt(i + start).ToText()))
                    ligatureCount++;
                else {
                    if (ligatureCount > 0)
                        result.Add(new Tuple<int, int>(ligatureStart, ligatureCount));

                    result.Add(new Tuple<int, int>(i, 1));
                    ligatureStart = i + 1;
                    ligatureCount = 0;
                }

            if (ligatureCount > 0)
                result.Add(new Tuple<int, int>(ligatureStart, ligatureCount));
            return result;
        }

        /// <summary>
        /// Finds which group holds start and whether start is that group's last element. charExs
        /// must be non-empty, because Last throws on an empty list.
        /// </summary>
        internal static Tuple<int, bool> GetMongolianIndex(int start, List<Tuple<int, int>> charExs) {
            // Offsets at or past the end of the last group give the last group with false. With
            // (0,2), (2,1), (3,1), offset 5 gives (2, false).
            if (start >= charExs.Last().Item1 + charExs.Last().Item2)
                return new Tuple<int, bool>(charExs.Count - 1, false);
            var index = 0;
            var isLigature = false;
            for (var i = 0; i < charExs.Count; i++) {
                // Same list: offset 0 lies before group 0's last element and gives (0, false). A
                // negative start also lands here with index 0.
                if (start < charExs[i].Item1 + charExs[i].Item2 - 1) {
                    index = i;
                    break;
                }

                // Same list: offset 1 gives (0, true), and offset 2 gives (1, true), because a
                // single-char group's only element is also its last.
                if (start == charExs[i].Item1 + charExs[i].Item2 - 1) {
                    index = i;
                    isLigature = true;
                    break;
                }
            }

            return new Tuple<int, bool>(index, isLigature);
        }

        /// <summary>
        /// Recomputes marker spacing when paragraph properties change.
        /// </summary>
        public static void HandlerMarginLeftAndIndent(Document.ParagraphProperty newProp,
            Document.ParagraphProperty oldProp) {
            var marginLeft = 0.0;
            var indent = 0.0;
            // The marker size is three quarters of the paragraph's default font size, so 16 gives
            // 12.
            var markerFontsize = newProp.DefaultRunProperty.FontSize * 3.0 / 4.0;
            // If the old marker was non-empty, MarginLeft resets to a value based on IndentLevel
            // and Indent resets to 0 before the new marker's spacing is applied. Otherwise the
            // spacing is added onto newProp's current values.
            if (oldProp.MarkerProperty != null && !oldProp.MarkerProperty.IsEmpty()) {
                newProp.MarginLeft = newProp.IndentLevel * 24 * 1.4;
                newProp.Indent = 0;
            }

            if (newProp.MarkerProperty != null && !newProp.MarkerProperty.IsEmpty()) {
                // A char marker without AutoNumber reads the char column, and anything else reads
                // the number column. With marker size 12 the char path adds 30 and subtracts 30,
                // while the number path adds and subtracts 18.
                if (newProp.MarkerProperty.MarkerChar !=null && newProp.MarkerProperty.AutoNumber == null)
                    (marginLeft, indent) = GetMarginAndIndentChar(markerFontsize);
                else
                    (marginLeft, indent) = GetMarginAndIndentNumber(markerFontsize);
                newProp.MarginLeft += marginLeft;
                newProp.Indent -= indent;
            }
        }

        /// <summary>
        /// Keyed by font-size band 0 to 7. Element 0 serves char markers and element 1 serves
        /// numbered markers, and the same value goes to both margin and indent. The table is public
        /// and mutable, so changes reach every later calculation.
        /// </summary>
        public static Dictionary<int, List<double>> MarkerMarginLeftAndIndentMaps = new Dictionary<int, List<double>> {
            {0, new List<double> {18, 18}},
            {1, new List<double> {30, 36}},
            {2, new List<double> {36, 48}},
            {3, new List<double> {48, 54}},
            {4, new List<double> {60, 78}},
            {5, new List<double> {72, 96}},
            {6, new List<double> {90, 120}},
            {7, new List<double> {120, 144}}
        };

        /// <summary>
        /// Bands by marker font size: up to 6 is band 0, (6,18] band 1, (18,25] band 2, (25,35]
        /// band 3, (35,44] band 4, (44,56] band 5, (56,72] band 6, above 72 band 7. For example, 12
        /// gives (30, 30). NaN matches no band and yields (0, 0).
        /// </summary>
        internal static (double, double) GetMarginAndIndentChar(double fontSize) {
            var marginLeft = 0.0;
            var indent = 0.0;
            if (fontSize <= 6) {
                marginLeft = MarkerMarginLeftAndIndentMaps[0][0];
                indent = MarkerMarginLeftAndIndentMaps[0][0];
            }
            else if (fontSize > 6 && fontSize <= 18) {
                marginLeft = MarkerMarginLeftAndIndentMaps[1][0];
                indent = MarkerMarginLeftAndIndentMaps[1][0];
            }
            else if (fontSize > 18 && fontSize <= 25) {
                marginLeft = MarkerMarginLeftAndIndentMaps[2][0];
                indent = MarkerMarginLeftAndIndentMaps[2][0];
            }
            else if (fontSize > 25 && fontSize <= 35) {
                marginLeft = MarkerMarginLeftAndIndentMaps[3][0];
                indent = MarkerMarginLeftAndIndentMaps[3][0];
            }
            else if (fontSize > 35 && fontSize <= 44) {
                marginLeft = MarkerMarginLeftAndIndentMaps[4][0];
                indent = MarkerMarginLeftAndIndentMaps[4][0];
            }
            else if (fontSize > 44 && fontSize <= 56) {
                marginLeft = MarkerMarginLeftAndIndentMaps[5][0];
                indent = MarkerMarginLeftAndIndentMaps[5][0];
            }
            else if (fontSize > 56 && fontSize <= 72) {
                marginLeft = MarkerMarginLeftAndIndentMaps[6][0];
                indent = MarkerMarginLeftAndIndentMaps[6][0];
            }
            else if (fontSize > 72) {
                marginLeft = MarkerMarginLeftAndIndentMaps[7][0];
                indent = MarkerMarginLeftAndIndentMaps[7][0];
            }

            return (marginLeft, indent);
        }


        /// <summary>
        /// Uses the same bands, except band 0 reaches up to 12. So 12 gives (18, 18) from band 0
        /// and 13 gives (36, 36) from band 1.
        /// </summary>
        internal static (double, double) GetMarginAndIndentNumber(double fontSize) {
            var marginLeft = 0.0;
            var indent = 0.0;
            if (fontSize <= 12) {
                marginLeft = MarkerMarginLeftAndIndentMaps[0][1];
                indent = MarkerMarginLeftAndIndentMaps[0][1];
            }
            else if (fontSize > 12 && fontSize <= 18) {
                marginLeft = MarkerMarginLeftAndIndentMaps[1][1];
                indent = MarkerMarginLeftAndIndentMaps[1][1];
            }
            else if (fontSize > 18 && fontSize <= 25) {
                marginLeft = MarkerMarginLeftAndIndentMaps[2][1];
                indent = MarkerMarginLeftAndIndentMaps[2][1];
            }
            else if (fontSize > 25 && fontSize <= 35) {
                marginLeft = MarkerMarginLeftAndIndentMaps[3][1];
                indent = MarkerMarginLeftAndIndentMaps[3][1];
            }
            else if (fontSize > 35 && fontSize <= 44) {
                marginLeft = MarkerMarginLeftAndIndentMaps[4][1];
                indent = MarkerMarginLeftAndIndentMaps[4][1];
            }
            else if (fontSize > 44 && fontSize <= 56) {
                marginLeft = MarkerMarginLeftAndIndentMaps[5][1];
                indent = MarkerMarginLeftAndIndentMaps[5][1];
            }
            else if (fontSize > 56 && fontSize <= 72) {
                marginLeft = MarkerMarginLeftAndIndentMaps[6][1];
                indent = MarkerMarginLeftAndIndentMaps[6][1];
            }
            else if (fontSize > 72) {
                marginLeft = MarkerMarginLeftAndIndentMaps[7][1];
                indent = MarkerMarginLeftAndIndentMaps[7][1];
            }

            return (marginLeft, indent);
        }

        /// <summary>
        /// Normalises line breaks. CR followed by LF keeps those same two objects. A lone CR,
        /// whether at the end, before a non-TextChar or before another char, is replaced by fresh
        /// CR and LF chars, and so is a lone LF. Example: a, CR, b gives a, CR, LF, b.
        /// </summary>
        internal static List<Document.ICharObject> PreHandleNewLine(List<Document.ICharObject> charObjects) {
            var charList = new List<Document.ICharObject>();
            for (var i = 0; i < charObjects.Count; i++) {
                var tmpCharObject = charObjects[i];
                if (tmpCharObject is Document.TextChar t) {
                    if (t.ToText().Equals("\r")) {
                        // "\r"往后找“\n”，将 "\r" "\n" 添加到结果里；否则，将environmentNewLine添加到结果里，不将 "\r" 添加到结果里
                        if (i + 1 < charObjects.Count
                            && charObjects[i + 1] is Document.TextChar nextCharObject) {
                            if (!nextCharObject.ToText().Equals("\n")) {
                                charList.AddRange(GetEnvironmentNewLineCharObjects());
                                // Continues without consuming the following char, so that char is
                                // handled on the next pass.
                                continue;
                            }

                            charList.Add(t);
                            charList.Add(nextCharObject);

                            // Skips the LF already added with its CR.
                            i++;
                        }
                        else
                            charList.AddRange(GetEnvironmentNewLineCharObjects());
                    }
                    else if (t.ToText().Equals("\n")) {
                        charList.AddRange(GetEnvironmentNewLineCharObjects());
                    }
                    else
                        charList.Add(t);
                }
                else
                    charList.Add(charObjects[i]);
            }

            return charList;
        }

        /// <summary>
        /// Creates new TextChar instances on each call, so no two inserted breaks share objects.
        /// </summary>
        private static List<Document.ICharObject> GetEnvironmentNewLineCharObjects() {
            var result = new List<Document.ICharObject>();
            var environmentNewLine = "\r\n";
            for (var i = 0; i < environmentNewLine.Length; i++) {
                var c = environmentNewLine[i];
                result.Add(new Document.TextChar(c.ToString()));
            }

            return result;
        }

        /// <summary>
        /// Replaces every separator listed in TextContext.NewLines with CR LF by splitting and
        /// joining. Null or empty input is returned as is.
        /// </summary>
        internal static string PreHandleNewLine(string text) {
            if (string.IsNullOrEmpty(text))
                return text;
            var arr = text.Split(TextContext.NewLines, StringSplitOptions.None);
            return string.Join("\r\n", arr);
        }
    }
}
