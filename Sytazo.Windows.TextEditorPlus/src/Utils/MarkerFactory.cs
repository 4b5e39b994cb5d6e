/*
 * Turns a paragraph's marker style into a marker property, works out the text of automatic numbers
 * and builds the visuals that draw a marker. GetMarkerProperty picks either a bullet character or
 * an auto-number type. GetCurrentAutoNumber counts earlier paragraphs and hands the number to
 * FormatAutoNumber. BuildMarkerCharVisual measures and places the marker through
 * BuildMarkerTextCharVisual, then wraps the drawing from CreateMarkerCharVisualContainer in a
 * container, and GetMarkerBaseLine supplies the vertical-layout baseline. The three opacity
 * constants grade how visible a marker is on filled and empty paragraphs.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Render;

namespace Sytazo.Windows.TextEditorPlus.Utils
{
    /// <summary>
    /// 项目符号和自动编号
    /// </summary>
    internal static class MarkerFactory
    {
        /// <summary>
        /// 有文本的段落的项目符号透明度
        /// </summary>
        internal const double OriginalMarkerOpacity = 1;

        /// <summary>
        /// 光标所在的空段落的项目符号透明度
        /// </summary>
        internal const double HalfMarkerOpacity = 0.5;

        /// <summary>
        /// 其它空段落的项目符号透明度
        /// </summary>
        internal const double HiddenMarkerOpacity = 0;

        /// <summary>
        /// 按项目符号样式创建项目符号属性，编号样式使用自动编号，None 返回 null
        /// </summary>
        internal static MarkerProperty GetMarkerProperty(RunProperty runProperty, MarkerStyle markerStyle)
        {
            // The marker takes the run's font name; the cases below set either AutoNumber or
            // MarkerChar, never both.
            var markerProperty = new MarkerProperty { FontName = runProperty.FontName };
            switch (markerStyle)
            {
                case MarkerStyle.None:
                    return null;
                case MarkerStyle.Decimal:
                    markerProperty.AutoNumber = new AutoNumberProperty { AutoNumberType = AutoNumberType.ArabicPeriod };
                    break;
                case MarkerStyle.Decimal1:
                    markerProperty.AutoNumber = new AutoNumberProperty { AutoNumberType = AutoNumberType.ArabicParenBoth };
                    break;
                case MarkerStyle.Decimal2:
                    markerProperty.AutoNumber = new AutoNumberProperty { AutoNumberType = AutoNumberType.CircleNumDbPlain };
                    break;
                case MarkerStyle.UpperLatin:
                    markerProperty.AutoNumber = new AutoNumberProperty { AutoNumberType = AutoNumberType.AlphaUcPeriod };
                    break;
                case MarkerStyle.LowerLatin:
                    markerProperty.AutoNumber = new AutoNumberProperty { AutoNumberType = AutoNumberType.AlphaLcPeriod };
                    break;
                default:
                    // Every style without its own case is treated as a bullet, and its character
                    // is looked up in TextContext.MarkerStringDic by style.
                    markerProperty.MarkerChar = new TextChar(TextContext.MarkerStringDic[markerStyle]);
                    break;
            }

            return markerProperty;
        }

        /// <summary>
        /// 段落的自动编号文本：从编号起始值开始，数前面连续的同级同类编号段落，空段落和更深的缩进级别不计
        /// </summary>
        internal static ICharObject GetCurrentAutoNumber(CharsManager charsManager, PropertyManager propertyManager, int index)
        {
            var paragraphProperty = propertyManager.GetParagraphProperty(index);
            // The paragraph at index must carry a marker with an auto-number, since both are read
            // directly here.
            var autoNumber = paragraphProperty.MarkerProperty.AutoNumber;
            // The count begins at StartAt and adds one for each earlier paragraph that qualifies,
            // so StartAt 1 with two qualifying paragraphs above gives 3.
            var number = autoNumber.StartAt;
            // Walks upward from the paragraph just above; the paragraph tree is addressed by i +
            // 1, one above the index used for properties.
            for (var i = index - 1; i >= 0; i--)
            {
                var property = propertyManager.GetParagraphProperty(i);
                // Deeper-indented and empty paragraphs are skipped without ending the walk, so a
                // nested sub-list between two items does not restart the outer numbering.
                if (property.IndentLevel > paragraphProperty.IndentLevel
                    || charsManager.ParagraphTree.GetParagraphNodeByNumber(i + 1).Length == 0)
                {
                    continue;
                }

                // A shallower paragraph ends the count, and so does one at the same level with no
                // marker, no auto-number or a different auto-number type.
                if (property.IndentLevel < paragraphProperty.IndentLevel
                    || property.MarkerProperty?.AutoNumber?.AutoNumberType != autoNumber.AutoNumberType)
                {
                    break;
                }

                number++;
            }

            return new TextChar(FormatAutoNumber(autoNumber.AutoNumberType, number));
        }

        /// <summary>
        /// Nil gives an empty string, and any type without its own case falls back to the plain
        /// "n." form.
        /// </summary>
        internal static string FormatAutoNumber(AutoNumberType autoNumberType, int number)
        {
            switch (autoNumberType)
            {
                case AutoNumberType.Nil:
                    return string.Empty;
                case AutoNumberType.AlphaLcPeriod:
                    return ToAlpha(number).ToLowerInvariant() + ".";
                case AutoNumberType.AlphaUcPeriod:
                    return ToAlpha(number) + ".";
                case AutoNumberType.AlphaLcParenR:
                    return ToAlpha(number).ToLowerInvariant() + ")";
                case AutoNumberType.ArabicParenBoth:
                    return $"({number})";
                case AutoNumberType.ArabicParenR:
                    return $"{number})";
                case AutoNumberType.CircleNumDbPlain:
                    // Numbers 1 to 20 map onto consecutive characters starting at U+2460; anything
                    // else is shown as "(n)", so 21 gives "(21)".
                    return number >= 1 && number <= 20 ? ((char) ('\u2460' + number - 1)).ToString() : $"({number})";
                case AutoNumberType.RomanLcPeriod:
                    return ToRoman(number).ToLowerInvariant() + ".";
                case AutoNumberType.RomanUcPeriod:
                    return ToRoman(number) + ".";
                case AutoNumberType.Ea1JpnChsDbPeriod:
                    return ToChinese(number) + "．";
                default:
                    return $"{number}.";
            }
        }

        /// <summary>
        /// Letters run A to Z and then repeat the same letter: for 28, (28 - 1) % 26 = 1 gives "B"
        /// and (28 - 1) / 26 + 1 = 2 copies give "BB". Zero and negative numbers stay as digits.
        /// </summary>
        private static string ToAlpha(int number)
        {
            if (number < 1)
            {
                return number.ToString();
            }

            // 超过 26 时字母重复：27 是 AA
            return new string((char) ('A' + (number - 1) % 26), (number - 1) / 26 + 1);
        }

        /// <summary>
        /// Greedy conversion from the largest value down, with pairs such as 900 "CM" tried before
        /// 500 "D"; 1994 yields M, CM, XC, IV, which is "MCMXCIV". Outside 1 to 3999 the number
        /// stays in digits.
        /// </summary>
        private static string ToRoman(int number)
        {
            if (number < 1 || number > 3999)
            {
                return number.ToString();
            }

            var values = new[] { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
            var symbols = new[] { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
            var result = string.Empty;
            for (var i = 0; i < values.Length; i++)
            {
                while (number >= values[i])
                {
                    result += symbols[i];
                    number -= values[i];
                }
            }

            return result;
        }

        /// <summary>
        /// Only 1 to 99 are converted, and other values stay as digits. Below 10 it is a single
        /// numeral. From 10 up, a tens digit of 1 and a ones digit of 0 are both left out, so 10
        /// gives 十, 15 gives 十五, 20 gives 二十 and 42 gives 四十二.
        /// </summary>
        private static string ToChinese(int number)
        {
            const string digits = "〇一二三四五六七八九";
            if (number < 1 || number > 99)
            {
                return number.ToString();
            }

            if (number < 10)
            {
                return digits[number].ToString();
            }

            var tens = number / 10;
            var ones = number % 10;
            return (tens > 1 ? digits[tens].ToString() : string.Empty) + "十" + (ones > 0 ? digits[ones].ToString() : string.Empty);
        }

        /// <summary>
        /// 项目符号的字符视觉：横排时在给定高度内垂直居中，竖排时旋转成竖向
        /// </summary>
        internal static TextCharVisual BuildMarkerTextCharVisual(RunProperty markerProperty, TextChar markerChar,
            double height, bool isVertical)
        {
            // BuildTextGeometry returns the marker's outline geometry, its measured size and its
            // glyph data.
            var (geometry, size, glyphData) = TextHelperInner.BuildTextGeometry(markerProperty, markerChar.ToText());
            Rect bounds;
            if (isVertical)
            {
                // Vertical layout rotates the geometry, so the bounds swap width and height;
                // GlyphData is then cleared below, which makes CreateMarkerCharVisualContainer
                // draw from the geometry instead.
                geometry = TextHelperInner.CorrectToVerticalGeometry(geometry, size);
                bounds = new Rect(new Size(size.Height, size.Width));
            }
            else
            {
                // Centers the marker within the given height and clamps the offset at 0 when the
                // marker is taller. Height 30 with a marker of height 20 gives top 5, and the
                // bounds keep the larger of the two heights.
                var top = Math.Max(0, (height - size.Height) / 2);
                GeometryTransformHelper.TransformTranslate(geometry, 0, top);
                bounds = new Rect(new Size(size.Width, Math.Max(height, size.Height)));
            }

            return new TextCharVisual
            {
                Bounds = bounds,
                TextGeometry = geometry,
                Matrix = geometry.Transform.Value,
                GlyphData = isVertical ? null : glyphData,
                Foreground = markerProperty.Foreground
            };
        }

        /// <summary>
        /// 项目符号的视觉，内容是可以再添加效果的容器
        /// </summary>
        internal static UiElementCharVisual BuildMarkerCharVisual(RunProperty markerProperty, ICharObject markerChar,
            double defaultHeight, bool isVertical)
        {
            // The marker is rebuilt as a plain TextChar from its text, so auto-number objects and
            // bullet characters take the same path.
            var charVisual = BuildMarkerTextCharVisual(markerProperty, new TextChar(markerChar.ToText()), defaultHeight, isVertical);
            var container = new UIElementContainer();
            container.AddChild(CreateMarkerCharVisualContainer(charVisual, markerProperty));
            return new UiElementCharVisual
            {
                CharView = container,
                Bounds = charVisual.Bounds
            };
        }

        /// <summary>
        /// 画出项目符号字符
        /// </summary>
        internal static DrawingVisualContainer CreateMarkerCharVisualContainer(TextCharVisual charVisual, RunProperty markerProperty)
        {
            // The marker property's brush takes precedence, and the visual's own foreground is
            // used only when that brush is null.
            var brush = markerProperty.Foreground ?? charVisual.Foreground;
            var container = new DrawingVisualContainer();
            // With glyph data present the marker is drawn as glyphs; without it, as after vertical
            // layout, it is drawn from the outline geometry.
            container.AddChild(charVisual.GlyphData != null
                ? TextHelperInner.CreateDrawingVisual(charVisual, brush)
                : TextHelperInner.CreateDrawingVisual(charVisual.TextGeometry, brush));
            return container;
        }

        /// <summary>
        /// 竖排时项目符号的基线，即旋转后的默认字符左边
        /// </summary>
        internal static double GetMarkerBaseLine(ParagraphProperty paragraphProperty, TextChar markerChar)
        {
            // Works on a clone of the paragraph's default run property. Only a bullet marker, one
            // with no auto-number, switches the font to the marker's own font; numbered markers
            // keep the paragraph font.
            var runProperty = paragraphProperty.DefaultRunProperty.Clone();
            if (paragraphProperty.MarkerProperty != null && paragraphProperty.MarkerProperty.AutoNumber == null)
            {
                runProperty.FontName = paragraphProperty.MarkerProperty.FontName;
            }

            var (geometry, size) = TextHelperInner.BuildDefaultCharGeometry(runProperty);
            geometry = TextHelperInner.CorrectToVerticalGeometry(geometry, size);
            // The baseline is the left edge of the rotated default character's bounds.
            return geometry.Bounds.Left;
        }
    }
}
