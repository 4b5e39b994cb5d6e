/*
 * Converts between the editor's property objects (run, paragraph, marker, auto-number, line and
 * effect data) and their storage save-info counterparts in both directions, and supplies
 * value-based equality checks for WPF decorations, brushes, dash styles and other style values.
 * Loading starts at ToRichTextProperty, which walks each saved paragraph in order, converts its
 * paragraph property and saved line info, and hands its runs to ParseRichText to fill one
 * run-property list and one char-object list for the whole text. Saving goes through
 * ToParagraphSaveInfo and ToRunSaveInfo, and each result passes through the storage null-value
 * repair before it is returned. A paragraph's marker is saved twice, as full marker save info and
 * as a MarkerStyle, and loading prefers the former and falls back to the style. The class keeps no
 * state, but loading does change the save info passed in: it rewrites text after newline
 * pre-handling and removes some "\n" runs.
 */
namespace Sytazo.Windows.TextEditorPlus.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using Api;
    using Sytazo.Linq;
    using Sytazo.Mathematics;
    using Document;
    using Extensions;
    using Storage;

    /// <summary>
    /// 转换器。
    /// </summary>
    public static class Converter
    {
        /// <summary>
        /// 将 <see cref="MarkerProperty"/> 类型转换为 <see cref="MarkerStyle"/>。
        /// </summary>
        /// <param name="markerProperty">
        ///     标签属性。
        /// </param>
        /// <returns>
        ///     转换后的项目符号。
        /// </returns>
        public static MarkerStyle ToMarkerStyle(this MarkerProperty markerProperty)
        {
            // The result stays None when the marker is null or empty, or when neither its auto
            // number nor its char maps to a known style.
            var markerStyle = MarkerStyle.None;
            if (markerProperty != null && !markerProperty.IsEmpty())
            {
                // The auto-number mapping runs first, so the char check below can still replace
                // its result.
                if (markerProperty.AutoNumber != null)
                {
                    markerStyle = GetMarkerStyleByAutoNumber(markerProperty.AutoNumber.AutoNumberType);
                }

                // The char lookup runs second, so a marker that has both an auto number and a char
                // found among the dictionary values gets the char's style. If MarkerChar is null,
                // the null-conditional passes null as the value being looked up.
                if (TextContext.MarkerStringDic.ContainsValue(markerProperty.MarkerChar?.ToText()))
                {
                    // The dictionary is searched in reverse, from value to key. ContainsValue has
                    // just succeeded, so a matching entry exists, and the first match in
                    // enumeration order gives the key.
                    markerStyle = TextContext.MarkerStringDic
                        .FirstOrDefault(x => x.Value.Equals(markerProperty.MarkerChar.ToText())).Key;
                }
            }

            return markerStyle;
        }

        /// <summary>
        /// 根据自动编号类型获取 <see cref="MarkerStyle"/>。
        /// </summary>
        /// <param name="autoNumberType">
        ///     自动编号类型。
        /// </param>
        /// <returns>
        ///     标签样式。
        /// </returns>
        private static MarkerStyle GetMarkerStyleByAutoNumber(AutoNumberType autoNumberType)
        {
            // Any auto-number type other than the five handled below returns None.
            var markerStyle = MarkerStyle.None;
            // Only five types are mapped. For example, ArabicPeriod gives Decimal and
            // ArabicParenBoth gives Decimal1.
            switch (autoNumberType)
            {
                case AutoNumberType.AlphaLcPeriod: markerStyle = MarkerStyle.LowerLatin; break;
                case AutoNumberType.AlphaUcPeriod: markerStyle = MarkerStyle.UpperLatin; break;
                case AutoNumberType.ArabicPeriod: markerStyle = MarkerStyle.Decimal; break;
                case AutoNumberType.ArabicParenBoth: markerStyle = MarkerStyle.Decimal1; break;
                case AutoNumberType.CircleNumDbPlain: markerStyle = MarkerStyle.Decimal2; break;
            }

            return markerStyle;
        }

        /// <summary>
        /// 将 <see cref="RunProperty"/> 类型转换为 <see cref="RunSaveInfo"/>。
        /// </summary>
        /// <param name="prop">
        ///     要设置的属性。
        /// </param>
        /// <returns>
        ///     转换格式后的属性。
        /// </returns>
        public static RunSaveInfo ToRunSaveInfo(this RunProperty prop)
        {
            // Each field is copied across, and the enum and brush values are cast explicitly to
            // the storage standard types. A null prop throws on the first member access. The
            // hyperlink goes into both Hyperlink and Hyerlink, because ToRunProperty reads either
            // one. Effects go through ToEffectSaveInfoList, which turns a null collection into an
            // empty list.
            return StorageNullValueRepairman.FixNullValue(new RunSaveInfo()
            {
                FontSize = prop.FontSize,
                FontStyle = (Sytazo.Storage.Standard.FontStyle)prop.FontStyle,
                FontWeight = (Sytazo.Storage.Standard.FontWeight)prop.FontWeight,
                FontFamily = prop.FontName.ToSaveInfo(),
                FontVariants = prop.FontVariants,
                Background = (Sytazo.Storage.Standard.Brush)prop.Background,
                Foreground = (Sytazo.Storage.Standard.Brush)prop.Foreground,
                Opacity = prop.Opacity,
                Hyperlink = prop.Hyperlink,
                Hyerlink = prop.Hyperlink,
                UnderlineDashStyle = (Sytazo.Storage.Standard.DashStyle)prop.UnderlineDashStyle,
                UnderlineBrush = (Sytazo.Storage.Standard.Brush)prop.UnderlineBrush,
                Decoration = prop.TextDecoration.ToStorageTextDecorationCollection(),
                TextEffects = prop.EffectsArgs.ToEffectSaveInfoList(),
            });
        }

        /// <summary>
        /// 将 <see cref="RunSaveInfo"/> 类型转换为 <see cref="RunProperty"/>。
        /// </summary>
        /// <param name="saveInfo">
        ///     要设置的属性。
        /// </param>
        /// <returns>
        ///     转换格式后的属性。
        /// </returns>
        public static RunProperty ToRunProperty(this RunSaveInfo saveInfo)
        {
            // Hyperlink takes precedence over Hyerlink.
            var hyperlink = saveInfo.Hyperlink;
            // A null, empty or whitespace-only Hyperlink falls back to Hyerlink. For example,
            // Hyperlink " " with Hyerlink "a" gives "a". If both are blank, the fallback value is
            // used as it stands.
            if (string.IsNullOrWhiteSpace(hyperlink))
            {
                hyperlink = saveInfo.Hyerlink;
            }

            // This is the reverse mapping of ToRunSaveInfo, cast field by field. Each call builds
            // a new RunProperty, so callers that convert the same save info twice get separate
            // instances.
            return new RunProperty()
            {
                FontSize = saveInfo.FontSize,
                FontStyle = (FontStyle)saveInfo.FontStyle,
                FontWeight = (FontWeight)saveInfo.FontWeight,
                FontName = saveInfo.FontFamily.ToFontName(),
                FontVariants = saveInfo.FontVariants,
                Background = (Brush)saveInfo.Background,
                Foreground = (Brush)saveInfo.Foreground,
                Opacity = saveInfo.Opacity,
                UnderlineDashStyle = (DashStyle)saveInfo.UnderlineDashStyle,
                UnderlineBrush = (Brush)saveInfo.UnderlineBrush,
                Hyperlink = hyperlink,
                TextDecoration = (TextDecorationCollection)saveInfo.Decoration,
                EffectsArgs = saveInfo.TextEffects.ToEffectArgsCollection(),
            };
        }

        /// <summary>
        /// 将文字效果集合转换为特效保存信息。
        /// </summary>
        /// <param name="argsCollection">
        ///     <inheritdoc cref="ITextEditor.GetTextEffects()" path="/returns"/>
        /// </param>
        /// <returns>
        ///     特效保存信息。
        /// </returns>
        private static List<EffectSaveInfo> ToEffectSaveInfoList(this EffectArgsCollection argsCollection)
        {
            // A null collection is returned as an empty list, so the saved run always holds a
            // non-null effect list.
            if (argsCollection == null)
            {
                return new List<EffectSaveInfo>();
            }

            var effectSaveInfos = new List<EffectSaveInfo>();
            // Order is kept, and each effect argument is converted by its own ToSaveInfo.
            argsCollection.ForEach(x => { effectSaveInfos.Add(x.ToSaveInfo()); });

            return effectSaveInfos;
        }

        /// <summary>
        /// 将特效保存信息转换为文字效果集合。
        /// </summary>
        /// <param name="effectSaveInfos">
        ///     <inheritdoc cref="ITextEditor.GetTextEffects()" path="/returns"/>
        /// </param>
        /// <returns>
        ///     文字效果集合。
        /// </returns>
        private static EffectArgsCollection ToEffectArgsCollection(this List<EffectSaveInfo> effectSaveInfos)
        {
            // A null saved list becomes an empty EffectArgsCollection, so a loaded RunProperty
            // never gets null effects from this path.
            if (effectSaveInfos == null)
            {
                return new EffectArgsCollection();
            }

            var argsCollection = new EffectArgsCollection();
            // Saved effects are converted one by one, in list order.
            effectSaveInfos.ForEach(x => { argsCollection.Add(x.ToEffectArgs()); });

            return argsCollection;
        }

        /// <summary>
        /// 将 <see cref="ParagraphProperty"/> 类型转换为 <see cref="ParagraphSaveInfo"/>。
        /// </summary>
        /// <param name="prop">
        ///     要转换格式的段落属性。
        /// </param>
        /// <returns>
        ///     转换格式后的段落属性。
        /// </returns>
        public static ParagraphSaveInfo ToParagraphSaveInfo(this ParagraphProperty prop)
        {
            // The marker is written twice. TextMarkerSaveInfo holds the full data, or null when
            // there is no auto number and no non-empty char. TextMarkerStyle holds the enum from
            // ToMarkerStyle, which ToParagraphProperty uses as a fallback. The marker save info
            // takes its font size from the paragraph's default run property. ParagraphBefore and
            // ParagraphAfter are stored as SpaceBefore and SpaceAfter, and Indent keeps its sign.
            return StorageNullValueRepairman.FixNullValue(new ParagraphSaveInfo()
            {
                MarginLeft = prop.MarginLeft,
                Indent = prop.Indent,
                TextMarkerSaveInfo = prop.MarkerProperty.ToMarkerSaveInfo(prop.DefaultRunProperty),
                LineSpacing = prop.LineSpacing,
                FixedLineSpacing = prop.FixedLineSpacing,
                TextAlignment = prop.TextAlignment,
                DefaultRunProperty = prop.DefaultRunProperty.ToRunSaveInfo(),
                SpaceBefore = prop.ParagraphBefore,
                SpaceAfter = prop.ParagraphAfter,
                TextMarkerStyle = prop.MarkerProperty.ToMarkerStyle(),
                IndentLevel = prop.IndentLevel,
                Direction = prop.Direction,
            });
        }

        /// <summary>
        /// 将 <see cref="ParagraphSaveInfo"/> 类型转换为 <see cref="ParagraphProperty"/>。
        /// </summary>
        /// <param name="saveInfo">
        ///     要转换格式的段落属性。
        /// </param>
        /// <returns>
        ///     转换格式后的段落属性。
        /// </returns>
        public static ParagraphProperty ToParagraphProperty(this ParagraphSaveInfo saveInfo)
        {
            // A missing TextMarkerSaveInfo gives a null marker here. An empty save info gives an
            // empty MarkerProperty instead.
            var markerProperty = saveInfo.TextMarkerSaveInfo?.ToMarkerProperty();
            // This fallback runs only when the full marker data produced nothing usable.
            if (markerProperty == null || markerProperty.IsEmpty())
            {
                // If the style is None as well, the marker is left as it is, either null or empty.
                // For example, null marker data with TextMarkerStyle Decimal gives a marker built
                // by the factory from the default run property.
                if (saveInfo.TextMarkerStyle != MarkerStyle.None)
                {
                    markerProperty =
                        MarkerFactory.GetMarkerProperty(saveInfo.DefaultRunProperty.ToRunProperty(),
                            saveInfo.TextMarkerStyle);
                }
            }

            // DefaultRunProperty is converted again here, which produces a different RunProperty
            // instance from the one passed to the factory above.
            var property = new ParagraphProperty()
            {
                MarginLeft = saveInfo.MarginLeft,
                Indent = saveInfo.Indent,
                MarkerProperty = markerProperty,
                LineSpacing = saveInfo.LineSpacing,
                FixedLineSpacing = saveInfo.FixedLineSpacing,
                TextAlignment = saveInfo.TextAlignment,
                DefaultRunProperty = saveInfo.DefaultRunProperty.ToRunProperty(),
                ParagraphBefore = saveInfo.SpaceBefore,
                ParagraphAfter = saveInfo.SpaceAfter,
                IndentLevel = saveInfo.IndentLevel,
                Direction = saveInfo.Direction
            };
            // For HangingIndent the stored indent is negated, so a saved Indent of 20 becomes -20.
            // Every other indent type keeps the value unchanged.
            if (saveInfo.IndentType == IndentType.HangingIndent)
            {
                property.Indent = -property.Indent;
            }

            return property;
        }

        /// <summary>
        /// 将一个富文本交互类转为富文本属性类。
        /// </summary>
        /// <param name="richTextSaveInfo">
        ///     富文本保存类。
        /// </param>
        /// <returns>
        ///     富文本属性类。
        /// </returns>
        public static RichTextProperty ToRichTextProperty(this RichTextSaveInfo richTextSaveInfo)
        {
            // These flat lists collect runs and chars from all paragraphs in document order. The
            // line dictionary is keyed by paragraph index.
            var paragraphProperties = new List<ParagraphProperty>();
            var runProperties = new List<RunProperty>();
            var charObjects = new List<ICharObject>();
            var paragraphLineInfo = new Dictionary<int, List<LineProperty>>();
            // The normalised text is written back into the save info, so the caller's object
            // changes.
            richTextSaveInfo.Text = TextHelperInner.PreHandleNewLine(richTextSaveInfo.Text);
            for (var i = 0; i < richTextSaveInfo.Paragraphs.Count; i++)
            {
                // 段落解析
                var paragraphSaveInfo = richTextSaveInfo.Paragraphs[i];
                // Every paragraph gets a property, including paragraphs without runs, so
                // ParagraphProperties has one entry per saved paragraph.
                paragraphProperties.Add(paragraphSaveInfo.ToParagraphProperty());
                // Only paragraphs that have saved lines get a key. For example, if only paragraphs
                // 0 and 2 have lines, the dictionary holds keys 0 and 2 and no key 1.
                if (paragraphSaveInfo.Lines.Any())
                {
                    paragraphLineInfo.Add(i,
                        paragraphSaveInfo.Lines.Select(x => x.ToLineProperty()).ToList());
                }

                // 字体解析
                if (paragraphSaveInfo.TextRuns != null)
                {
                    // Each paragraph's run properties and chars are appended after those of the
                    // previous paragraphs.
                    var (runProps, chars) = ParseRichText(paragraphSaveInfo);
                    runProperties.AddRange(runProps);
                    charObjects.AddRange(chars);
                }
            }

            return new RichTextProperty()
            {
                ArrangingType = richTextSaveInfo.ArrangingType,
                SizeToContent = richTextSaveInfo.SizeToContent,
                VerticalTextAlignment = richTextSaveInfo.VerticalTextAlignment,
                ParagraphProperties = paragraphProperties,
                RunProperties = runProperties,
                CharObjects = charObjects,
                ParagraphLineInfo = paragraphLineInfo
            };
        }

        /// <summary>
        /// 转换RichText
        /// </summary>
        /// <param name="richTextSaveInfoParagraphSaveInfo">
        ///     富文本保存类的段落保存信息。
        /// </param>
        /// <returns>
        ///     富文本属性类。
        /// </returns>
        internal static (List<RunProperty> RunProps, List<ICharObject> CharObjects) ParseRichText(
            ParagraphSaveInfo richTextSaveInfoParagraphSaveInfo)
        {
            // These are built together. The extension and empty-text branches add exactly one run
            // property for each char object they add.
            var runProps = new List<RunProperty>();
            var charObjects = new List<ICharObject>();
            // Count is read again on every pass, which matters because the loop may remove the run
            // after the current one.
            for (int j = 0; j < richTextSaveInfoParagraphSaveInfo.TextRuns.Count; j++)
            {
                var runSaveInfo = richTextSaveInfoParagraphSaveInfo.TextRuns[j];
                // When a run has any extensions, its Text is ignored. Each ExtCharSaveInfo among
                // them produces one extension char paired with the run's formatting. Extensions of
                // other types add nothing, so a run whose extensions are all of other types
                // contributes no chars.
                if (runSaveInfo.Extensions.Any())
                {
                    // 有扩展类型存储的应该较少，此处先写一个遍历，先过。
                    foreach (var extSaveInfo in runSaveInfo.Extensions.OfType<ExtCharSaveInfo>())
                    {
                        // ToRunProperty is called once for each extension char, so every char gets
                        // its own RunProperty instance.
                        runProps.Add(runSaveInfo.ToRunProperty());
                        // The extension manager turns the saved extension data into the char
                        // object.
                        var extCharParser = TextEditorExtManager.CreateExtChar(extSaveInfo);
                        charObjects.Add(extCharParser);
                    }

                    continue;
                }

                // A run with null or empty text still yields one placeholder char built from
                // TextParagraph.NullTextChar, so the run's formatting is kept.
                if (string.IsNullOrEmpty(runSaveInfo.Text))
                {
                    runProps.Add(runSaveInfo.ToRunProperty());
                    charObjects.Add(new TextChar($"{Sytazo.Windows.TextEditorPlus.Document.TextParagraph.NullTextChar}"));

                    continue;
                }

                // A run that is exactly "\r" and is followed by a run that is exactly "\n" is
                // treated as one line break. The "\n" run is removed from the caller's TextRuns,
                // so its formatting is dropped and the loop goes on with the run after it.
                if (runSaveInfo.Text == "\r" && j + 1 < richTextSaveInfoParagraphSaveInfo.TextRuns.Count &&
                    richTextSaveInfoParagraphSaveInfo.TextRuns[j + 1].Text == "\n")
                {
                    richTextSaveInfoParagraphSaveInfo.TextRuns.RemoveAt(j + 1);
                }

                // The property is converted before the text is normalised. ToRunProperty does not
                // read Text, so this order does not change the result.
                var prop = runSaveInfo.ToRunProperty();
                // The normalised text is stored back into the run save info before it is split
                // into chars.
                runSaveInfo.Text = TextHelperInner.PreHandleNewLine(runSaveInfo.Text);
                // Splitting the text into chars and adding the matching run properties is left to
                // ParseText.
                ParseText(runProps, charObjects, runSaveInfo, prop);
            }

            return (runProps, charObjects);
        }

        /// <summary>
        /// 解析多字符角文本。
        /// </summary>
        /// <param name="runProps">字符属性。</param>
        /// <param name="charObjects">字符 <see cref="Document.ICharObject"/>。</param>
        /// <param name="runSaveInfo">RunSaveInfo。</param>
        /// <param name="prop">RunProperty。</param>
        private static void ParseText(List<RunProperty> runProps, List<ICharObject> charObjects,
            RunSaveInfo runSaveInfo, RunProperty prop)
        {
            // This only forwards to the surrogate helper, which receives both output lists
            // together with the run and its converted property.
            SurrogateTextHelper.MergeSurrogateText(runProps, charObjects, runSaveInfo, prop);
        }

        /// <summary>
        /// 把行信息从本地类转换为属性类。
        /// </summary>
        /// <param name="saveInfo">
        ///     本地类。
        /// </param>
        /// <returns>
        ///     属性类。
        /// </returns>
        public static LineProperty ToLineProperty(this LineSaveInfo saveInfo)
        {
            // This is the inverse of ToLineSaveInfo. StartOffset is read back as the line's offset
            // within its paragraph, and Length is unchanged.
            return new LineProperty()
            {
                Length = saveInfo.Length,
                ParagraphOffset = saveInfo.StartOffset,
            };
        }

        /// <summary>
        /// 转换标签属性为标签保存信息。
        /// </summary>
        /// <param name="prop">
        ///     标签属性。
        /// </param>
        /// <param name="runProperty">
        ///     当前段落默认文字属性。
        /// </param>
        /// <returns>
        ///     标签保存信息。
        /// </returns>
        internal static MarkerSaveInfo ToMarkerSaveInfo(this MarkerProperty prop, RunProperty runProperty)
        {
            // Because && binds tighter than ||, the result is null when prop is null, or when
            // there is no auto number and the char is missing or has empty text. For example, a
            // null AutoNumber with MarkerChar text "" gives null, while an auto number with no
            // char is still saved.
            if (prop == null || prop.AutoNumber == null && (prop.MarkerChar == null || prop.MarkerChar != null &&
                                                            string.IsNullOrEmpty(prop.MarkerChar.ToText())))
            {
                return null;
            }

            // The font size comes from the paragraph's default run property passed in, not from
            // the marker. Char is null when there is no marker char.
            return new MarkerSaveInfo()
            {
                AutoNumber = prop.AutoNumber?.ToAutoNumberSaveInfo(),
                Char = prop.MarkerChar?.ToText(),
                FontFamily = prop.FontName.ToSaveInfo(),
                FontSize = runProperty.FontSize,
                Foreground = (Sytazo.Storage.Standard.Brush)prop.Foreground
            };
        }

        /// <summary>
        /// 转换自动编号属性为自动编号保存信息。
        /// </summary>
        /// <param name="autoNumberProperty">
        ///     自动编号属性。
        /// </param>
        /// <returns>
        ///     自动编号保存信息。
        /// </returns>
        private static AutoNumberSaveInfo ToAutoNumberSaveInfo(this AutoNumberProperty autoNumberProperty)
        {
            // Only the numbering type and StartAt are carried over.
            return new AutoNumberSaveInfo()
            {
                AutoNumberType = autoNumberProperty.AutoNumberType,
                StartAt = autoNumberProperty.StartAt
            };
        }

        /// <summary>
        /// 转换标签保存信息为标签属性。
        /// </summary>
        /// <param name="saveInfo">
        ///     标签保存信息。
        /// </param>
        /// <returns>
        ///     标签属性。
        /// </returns>
        private static MarkerProperty ToMarkerProperty(this MarkerSaveInfo saveInfo)
        {
            // A non-null MarkerProperty is always returned. For an empty save info it stays
            // default, and ToParagraphProperty then treats it through IsEmpty and may replace it
            // with the style fallback.
            var markerProperty = new MarkerProperty();
            if (!saveInfo.IsEmpty())
            {
                markerProperty.AutoNumber = saveInfo.AutoNumber?.ToAutoNumberProp();
                // An empty saved char becomes a null MarkerChar. This matches ToMarkerSaveInfo,
                // where a char with empty text counts as no char.
                markerProperty.MarkerChar = string.IsNullOrEmpty(saveInfo.Char)
                    ? null
                    : new TextChar(saveInfo.Char);
                markerProperty.FontName = saveInfo.FontFamily.ToFontName();
                markerProperty.Foreground = (Brush)saveInfo.Foreground;
            }

            return markerProperty;
        }

        /// <summary>
        /// 转换自动编号保存信息为自动编号属性。
        /// </summary>
        /// <param name="saveInfo">
        ///     自动编号保存信息。
        /// </param>
        /// <returns>
        ///     自动编号属性。
        /// </returns>
        private static AutoNumberProperty ToAutoNumberProp(this AutoNumberSaveInfo saveInfo)
        {
            // This is the inverse of ToAutoNumberSaveInfo: the type and StartAt are copied back.
            return new AutoNumberProperty()
            {
                AutoNumberType = saveInfo.AutoNumberType,
                StartAt = saveInfo.StartAt
            };
        }

        /// <summary>
        /// 把行信息变成行保存信息。
        /// </summary>
        /// <param name="prop">
        ///     行信息。
        /// </param>
        /// <returns>
        ///     行保存信息。
        /// </returns>
        internal static LineSaveInfo ToLineSaveInfo(this LineProperty prop)
        {
            // This is the inverse of ToLineProperty. The paragraph offset is saved as StartOffset.
            return new LineSaveInfo()
            {
                StartOffset = prop.ParagraphOffset,
                Length = prop.Length
            };
        }

        #region 判断相等

        /// <summary>
        /// 判断文字修饰集合是否相等。
        /// </summary>
        /// <param name="value1">
        ///     值 1。
        /// </param>
        /// <param name="value2">
        ///     值 2。
        /// </param>
        /// <returns>
        ///     <see langword="true"/> 能修饰相等；否则 <see langword="false"/>。
        /// </returns>
        public static bool AreEquals(TextDecorationCollection value1,
            TextDecorationCollection value2)
        {
            // This also covers the case where both are null.
            if (ReferenceEquals(value1, value2))
            {
                return true;
            }
            else if (value1 == null || value2 == null)
            {
                return false;
            }
            else if (value1.Count != value2.Count)
            {
                return false;
            }

            // Order is ignored. Each decoration in value1 only needs some value-equal decoration
            // somewhere in value2.
            foreach (var textDecoration in value1)
            {
                if (!Contains(value2, textDecoration))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 判断字体修饰集合中是否包含另外一个字体修饰，通过值相等的方式判断包含。
        /// </summary>
        /// <param name="textDecorationCollection">文字修饰集合。</param>
        /// <param name="textDecoration">
        /// 文字修饰。
        /// </param>
        /// <returns><see langword="true"/> 包含；否则 <see langword="false"/>。</returns>
        public static bool Contains(TextDecorationCollection textDecorationCollection, TextDecoration textDecoration)
        {
            // Each element is compared with the TextDecoration overload, so location, pen,
            // thickness unit and offset are all checked.
            return textDecorationCollection.Any(textDecoration2 => AreEquals(textDecoration, textDecoration2));
        }

        /// <summary>
        /// 判断两个<see cref="TextDecoration"/>是否相等
        /// </summary>
        /// <remarks>
        /// 当颜色不一样或者薄厚改变都算不一样
        /// </remarks>
        public static bool AreEquals(TextDecoration textDecoration1, TextDecoration textDecoration2)
        {
            // Two nulls return true here, because ReferenceEquals treats them as the same
            // reference.
            if (ReferenceEquals(textDecoration1, textDecoration2))
            {
                return true;
            }

            if (textDecoration1.Location != textDecoration2.Location)
            {
                return false;
            }

            // The static object.Equals returns true when both pens are null and false when only
            // one of them is.
            if (!Equals(textDecoration1.Pen, textDecoration2.Pen))
            {
                return false;
            }

            if (textDecoration1.PenThicknessUnit != textDecoration2.PenThicknessUnit)
            {
                return false;
            }

            // Offsets within 0.1 of each other count as equal. For example, 1.0 and 1.05 match,
            // but 1.0 and 1.2 do not.
            if (!Nearly.Equals(textDecoration1.PenOffset, textDecoration2.PenOffset, 0.1))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 判断两个<see cref="MarkerProperty"/>是否相等
        /// </summary>
        internal static bool AreEquals(MarkerProperty value1, MarkerProperty value2)
        {
            // This null-safe wrapper leaves the comparison to MarkerProperty's own Equals once
            // both values are non-null.
            if (value1 == null && value2 == null)
            {
                return true;
            }

            if (value1 == null || value2 == null)
            {
                return false;
            }

            return value1.Equals(value2);
        }

        /// <summary>
        /// 判断两个<see cref="AutoNumberProperty"/>是否相等
        /// </summary>
        public static bool AreEquals(AutoNumberProperty value1, AutoNumberProperty value2)
        {
            // This null-safe wrapper leaves the comparison to AutoNumberProperty's own Equals once
            // both values are non-null.
            if (value1 == null && value2 == null)
            {
                return true;
            }

            if (value1 == null || value2 == null)
            {
                return false;
            }

            return value1.Equals(value2);
        }

        /// <summary>
        /// 判断两个double是否相等
        /// </summary>
        public static bool AreEquals(double value1, double value2)
        {
            // Doubles are equal when they lie within the shared TextContext.Epsilon tolerance, not
            // when they match exactly.
            return Nearly.Equals(value1, value2, TextContext.Epsilon);
        }

        /// <summary>
        /// <para>判断两个<see cref="Brush"/>是否等同，简单判断brush.Color是否一致，对Picture只判断了ImageSource是否一致。</para>
        /// <para>不接受两个Thickness不一致的Border判断相等。</para>
        /// </summary>
        public static bool AreEquals(Brush value1, Brush value2)
        {
            if (ReferenceEquals(value1, value2))
            {
                return true;
            }

            if (value1 == null || value2 == null)
            {
                return false;
            }

            // The exact runtime types must match, so a SolidColorBrush and a LinearGradientBrush
            // are never equal, even when they look the same.
            if (value1.GetType() != value2.GetType())
            {
                return false;
            }

            // For solid brushes only Color and Opacity are compared, both exactly.
            if (value1 is SolidColorBrush solidColorBrush1 && value2 is SolidColorBrush solidColorBrush2)
            {
                return solidColorBrush1.Color == solidColorBrush2.Color &&
                       solidColorBrush1.Opacity == solidColorBrush2.Opacity;
            }

            // Image sources are compared by their ToString text, so two separate source objects
            // with the same string form count as equal.
            if (value1 is ImageBrush imageBrush1 && value2 is ImageBrush imageBrush2)
            {
                return imageBrush1.ImageSource.ToString().Equals(imageBrush2.ImageSource.ToString()) &&
                       imageBrush1.Viewbox.Equals(imageBrush2.Viewbox) &&
                       imageBrush1.Stretch == imageBrush2.Stretch &&
                       imageBrush1.Opacity == imageBrush2.Opacity &&
                       imageBrush1.TileMode == imageBrush2.TileMode;
            }

            // Gradient brushes are compared by the overload below, after the null and type checks
            // here.
            if (value1 is LinearGradientBrush linearGradientBrush1 &&
                value2 is LinearGradientBrush linearGradientBrush2)
            {
                return AreEquals(linearGradientBrush1, linearGradientBrush2);
            }

            // Any other brush type falls back to object.Equals.
            return Equals(value1, value2);
        }

        /// <summary>
        /// 比较两个 LinearGradientBrush 是否是相同的
        /// </summary>
        /// <param name="linearGradientBrush1">LinearGradientBrush 1</param>
        /// <param name="linearGradientBrush2">LinearGradientBrush 2</param>
        /// <returns>是否相同</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices
            .MethodImplOptions.AggressiveInlining)]
        [Sytazo.Diagnostics.Annotations.Pure]
        public static bool AreEquals(LinearGradientBrush linearGradientBrush1, LinearGradientBrush linearGradientBrush2)
        {
            // The arguments are not null-checked, so callers must pass non-null brushes. The Brush
            // overload checks for null before it calls this. Every scalar setting is compared
            // exactly, and stop counts are compared before the stops are walked.
            if (linearGradientBrush1.ColorInterpolationMode != linearGradientBrush2.ColorInterpolationMode ||
                linearGradientBrush1.EndPoint != linearGradientBrush2.EndPoint ||
                linearGradientBrush1.MappingMode != linearGradientBrush2.MappingMode ||
                linearGradientBrush1.Opacity != linearGradientBrush2.Opacity ||
                linearGradientBrush1.StartPoint != linearGradientBrush2.StartPoint ||
                linearGradientBrush1.SpreadMethod != linearGradientBrush2.SpreadMethod ||
                linearGradientBrush1.GradientStops.Count != linearGradientBrush2.GradientStops.Count)
            {
                return false;
            }

            // Stops are compared by index, so the same stops listed in a different order count as
            // unequal.
            for (var i = 0; i < linearGradientBrush1.GradientStops.Count; i++)
            {
                if (linearGradientBrush1.GradientStops[i].Color !=
                    linearGradientBrush2.GradientStops[i].Color ||
                    linearGradientBrush1.GradientStops[i].Offset !=
                    linearGradientBrush2.GradientStops[i].Offset)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 为了有更好的字体回退策略，请使用 FontName 替代。
        /// </summary>
        [Obsolete("为了有更好的字体回退策略，请使用 FontName 替代。", true)]
        public static bool AreEquals(FontFamily value1, FontFamily value2)
        {
            // The Obsolete attribute with error set to true makes any call to this overload a
            // compile error.
            if (ReferenceEquals(value1, value2))
            {
                return true;
            }

            if (value1 == null || value2 == null)
            {
                return false;
            }

            // The two families are equal only when both Source and BaseUri match.
            if (value1.Source == value2.Source &&
                value1.BaseUri == value2.BaseUri)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 判断两个 <see cref="FontName"/> 的字体名称和字体回退链是否完全一样。
        /// 本方法主要用于判断两个字体回退是否是一样的，所以不包括对是否是静态字体的判断。
        /// </summary>
        /// <param name="value1">
        ///     字体名称 1。
        /// </param>
        /// <param name="value2">
        ///     字体名称 2。
        /// </param>
        /// <returns>
        ///     value1 和 value2 是否相等。
        /// </returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices
            .MethodImplOptions.AggressiveInlining)]
        public static bool AreEquals(FontName value1, FontName value2)
        {
            // The result depends entirely on the == operator defined for FontName.
            return value1 == value2;
        }

        /// <summary>
        /// 判断两个<see cref="DashStyle"/>是否相等
        /// </summary>
        public static bool AreEquals(DashStyle value1, DashStyle value2)
        {
            if (ReferenceEquals(value1, value2))
            {
                return true;
            }

            if (value1 == null || value2 == null)
            {
                return false;
            }

            // Matching Dashes sequences are enough for equality, and Offset is not compared on
            // this path. For example, two styles with Dashes [2, 2] are equal whatever their
            // offsets.
            if (value1.Dashes.SequenceEqual(value2.Dashes))
            {
                return true;
            }

            // When the dash sequences differ, the result falls back to object.Equals.
            return Equals(value1, value2);
        }

        /// <summary>
        /// 判断两个<see cref="EffectArgsCollection"/>是否相等
        /// </summary>
        public static bool AreEquals(EffectArgsCollection value1, EffectArgsCollection value2)
        {
            // This null-safe wrapper leaves the comparison to the collection's own Equals.
            if (value1 == null && value2 == null)
            {
                return true;
            }

            if (value1 == null || value2 == null)
            {
                return false;
            }

            return value1.Equals(value2);
        }

        /// <summary>
        /// 判断两个<see cref="FontVariants"/>是否相等
        /// </summary>
        public static bool AreEquals(FontVariants fontVariants1, FontVariants fontVariants2)
        {
            return fontVariants1.Equals(fontVariants2);
        }

        /// <summary>
        /// 判断两个<see cref="FontStyle"/>是否相等
        /// </summary>
        public static bool AreEquals(FontStyle fontStyle1, FontStyle fontStyle2)
        {
            return fontStyle1.Equals(fontStyle2);
        }

        /// <summary>
        /// 判断两个<see cref="FontWeight"/>是否相等
        /// </summary>
        public static bool AreEquals(FontWeight value1, FontWeight value2)
        {
            return value1.Equals(value2);
        }

        /// <summary>
        /// 判断两个<see cref="BaselineAlignment"/>是否相等
        /// </summary>
        public static bool AreEquals(BaselineAlignment value1, BaselineAlignment value2)
        {
            return value1.Equals(value2);
        }
        
        /// <summary>
        /// 判断两个值是否相等。这应该用于外部判断两个值是否是相等的。
        /// </summary>
        /// <param name="value1">
        ///     属性 1。
        /// </param>
        /// <param name="value2">
        ///     属性 2。
        /// </param>
        /// <returns>
        ///     true 属性相等；否则为 false。
        /// </returns>
        public static bool AreEquals(object value1, object value2)
        {
            // The static object.Equals handles nulls first and then calls value2.Equals(value1),
            // so value2's Equals decides the result.
            return Equals(value2, value1);
        }

        #endregion

        /// <summary>
        /// 判断两个<see cref="IStorableType"/>是否等同。
        /// </summary>
        [Obsolete("不要使用，因为此方法性能太差。建议单独实现相等判断。")]
        private static bool StorableTypeAreEquals(Sytazo.Storage.IStorableType value1, Sytazo.Storage.IStorableType value2)
        {
            // Both values are deparsed into storage node trees, which are then compared
            // recursively by the overload below.
            if (ReferenceEquals(value1, value2))
            {
                return true;
            }

            if (value1 == null || value2 == null)
            {
                return false;
            }

            var storableTypenode1 = value1.Deparse();
            var storableTypenode2 = value2.Deparse();

            return AreEquals(storableTypenode1, storableTypenode2);
        }

        /// <summary>
        /// 递归判断两个<see cref="StorableNode"/>是否等同。
        /// </summary>
        [Obsolete("不要使用，因为此方法性能太差。建议单独实现相等判断。")]
        private static bool AreEquals(Sytazo.Storage.StorableNode node1, Sytazo.Storage.StorableNode node2)
        {
            // Two null nodes are equal. A null node and a non-null node, or nodes with different
            // child counts, are not.
            if (node1 == null && node2 == null)
            {
                return true;
            }

            if (node1 == null || node2 == null || node1.Children.Count != node2.Children.Count)
            {
                return false;
            }

            // A null Value is read as an empty string, so a null value and an empty string value
            // compare equal.
            var value1 = node1.Value?.ToString() ?? string.Empty;
            var value2 = node2.Value?.ToString() ?? string.Empty;

            if (!value1.Equals(value2))
            {
                return false;
            }

            // Children are compared pairwise in order, and the recursion goes as deep as the node
            // tree.
            for (var i = 0; i < node1.Children.Count; i++)
            {
                if (!AreEquals(node1.Children[i], node2.Children[i]))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
