/*
 * Reduces the properties of a selected range to one value per reader in a FeedbackProperty. The
 * base class fetches the range's run or paragraph properties from the editor's PropertyManager and
 * maps each through a getter. It then hands the first value, and whether every value matches it,
 * to a setter. Run readers read the characters after frontOffset, and paragraph readers read an
 * inclusive range. Each concrete reader supplies only the getter and the setter, and its setter
 * picks the value written for a mixed range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Windows.TextEditorPlus.Api;
using Sytazo.Windows.TextEditorPlus.Utils;

namespace Sytazo.Windows.TextEditorPlus.Document.PropertyFeedbackReader
{
    /// <summary>
    /// 读取范围内全部属性的一个值，全部相同时反馈这个值，否则反馈“不一致”
    /// </summary>
    internal abstract class PropertyFeedbackReaderBase<TProperty, TValue> : IPropertyFeedbackReader
    {
        /// <summary>
        /// Extracts the compared value from one property.
        /// </summary>
        private readonly Func<TProperty, TValue> _getValue;
        /// <summary>
        /// Gets the first value and the all-equal flag, and writes either that value or the
        /// reader's own mixed-range value into the FeedbackProperty.
        /// </summary>
        private readonly Action<FeedbackProperty, TValue, bool> _setValue;

        /// <param name="getValue">从属性中取值</param>
        /// <param name="setValue">写入反馈，第三个参数表示范围内的值是否全部相同</param>
        protected PropertyFeedbackReaderBase(Func<TProperty, TValue> getValue, Action<FeedbackProperty, TValue, bool> setValue)
        {
            _getValue = getValue;
            _setValue = setValue;
        }

        public FeedbackProperty GetSelectionPropertyToFeedbackProperty(TextEditor textEditor, int frontOffset,
            int backOffset, FeedbackProperty feedbackProperty)
        {
            // ToList runs the lazy sequence once, so First and All read the same values.
            var values = GetProperties(textEditor.DocumentManager.PropertyManager, frontOffset, backOffset)
                .Select(_getValue).ToList();
            // GetProperties must yield at least one item for First to succeed, and both subclasses
            // here do.
            var first = values.First();
            // Every value, the first one included, is checked against the first with the
            // type-aware AreEquals below.
            _setValue(feedbackProperty, first, values.All(x => AreEquals(first, x)));
            return feedbackProperty;
        }

        protected abstract IEnumerable<TProperty> GetProperties(PropertyManager propertyManager, int frontOffset, int backOffset);

        private static bool AreEquals(TValue value1, TValue value2)
        {
            // A double uses Converter.AreEquals only when the other value is also a double.
            // Brushes, decorations and effect collections use their Converter overloads, and the
            // as-cast gives null for another type. Everything else, including two nulls, goes to
            // object.Equals.
            switch (value1)
            {
                case double double1 when value2 is double double2:
                    return Converter.AreEquals(double1, double2);
                case Brush brush:
                    return Converter.AreEquals(brush, value2 as Brush);
                case TextDecorationCollection textDecorations:
                    return Converter.AreEquals(textDecorations, value2 as TextDecorationCollection);
                case EffectArgsCollection effects:
                    return Converter.AreEquals(effects, value2 as EffectArgsCollection);
                default:
                    return Equals(value1, value2);
            }
        }
    }

    /// <summary>
    /// 字符属性的反馈：范围是 frontOffset 之后到 backOffset 的字符，空范围取当前字符属性
    /// </summary>
    internal abstract class RunPropertyFeedbackReader<TValue> : PropertyFeedbackReaderBase<RunProperty, TValue>
    {
        protected RunPropertyFeedbackReader(Func<RunProperty, TValue> getValue, Action<FeedbackProperty, TValue, bool> setValue)
            : base(getValue, setValue)
        {
        }

        protected override IEnumerable<RunProperty> GetProperties(PropertyManager propertyManager, int frontOffset, int backOffset)
        {
            // An empty or reversed selection reports PropertyManager.CurrentRunProperty alone.
            if (backOffset <= frontOffset)
            {
                return new[] { propertyManager.CurrentRunProperty };
            }

            // Reads characters frontOffset + 1 through backOffset: front 3 and back 6 give offsets
            // 4, 5 and 6.
            return Enumerable.Range(frontOffset + 1, backOffset - frontOffset)
                .Select(x => propertyManager.GetRunProperty(x));
        }

        /// <summary>
        /// 阴影、透视和倒影的反馈值与 <see cref="FeedbackProperty.SetRunProperty"/> 的取法相同
        /// </summary>
        protected static FeedbackProperty ReadEffects(RunProperty runProperty)
        {
            // A fresh FeedbackProperty for each run means each read starts from defaults, not from
            // the previous run's values.
            var feedbackProperty = new FeedbackProperty();
            feedbackProperty.SetRunProperty(runProperty);
            return feedbackProperty;
        }
    }

    /// <summary>
    /// 段落属性的反馈：范围是 first 到 last 的段落
    /// </summary>
    internal abstract class ParagraphPropertyFeedbackReader<TValue> : PropertyFeedbackReaderBase<ParagraphProperty, TValue>
    {
        protected ParagraphPropertyFeedbackReader(Func<ParagraphProperty, TValue> getValue, Action<FeedbackProperty, TValue, bool> setValue)
            : base(getValue, setValue)
        {
        }

        protected override IEnumerable<ParagraphProperty> GetProperties(PropertyManager propertyManager, int frontOffset, int backOffset)
        {
            // Both ends are included, so 2 and 4 give 2, 3 and 4. The count is clamped to 1, so
            // equal or reversed bounds read only frontOffset.
            return Enumerable.Range(frontOffset, Math.Max(1, backOffset - frontOffset + 1))
                .Select(propertyManager.GetParagraphProperty);
        }
    }

    internal class FontWeightPropertyFeedbackReader : RunPropertyFeedbackReader<FontWeight>
    {
        /// <summary>
        /// A mixed range reports FontWeights.Normal, the same value an all-Normal range gives.
        /// </summary>
        public FontWeightPropertyFeedbackReader() : base(x => x.FontWeight,
            (f, v, same) => f.FontWeight = same ? v : FontWeights.Normal)
        {
        }
    }

    internal class FontNamePropertyFeedbackReader : RunPropertyFeedbackReader<FontName>
    {
        public FontNamePropertyFeedbackReader() : base(x => x.FontName, (f, v, same) => f.FontName = same ? v : null)
        {
        }
    }

    internal class FontSizePropertyFeedbackReader : RunPropertyFeedbackReader<double>
    {
        /// <summary>
        /// A mixed range clears the nullable FontSize to null.
        /// </summary>
        public FontSizePropertyFeedbackReader() : base(x => x.FontSize, (f, v, same) => f.FontSize = same ? v : (double?) null)
        {
        }
    }

    internal class FontVariantsPropertyFeedbackReader : RunPropertyFeedbackReader<FontVariants>
    {
        public FontVariantsPropertyFeedbackReader() : base(x => x.FontVariants,
            (f, v, same) => f.FontVariants = same ? v : FontVariants.Normal)
        {
        }
    }

    internal class UnderlinePropertyFeedbackReader : RunPropertyFeedbackReader<TextDecorationCollection>
    {
        /// <summary>
        /// Decoration collections are compared through Converter.AreEquals, and a mixed range
        /// reports a new empty collection.
        /// </summary>
        public UnderlinePropertyFeedbackReader() : base(x => x.TextDecoration,
            (f, v, same) => f.TextDecoration = same ? v : new TextDecorationCollection())
        {
        }
    }

    internal class FontStylePropertyFeedbackReader : RunPropertyFeedbackReader<FontStyle>
    {
        public FontStylePropertyFeedbackReader() : base(x => x.FontStyle,
            (f, v, same) => f.FontStyle = same ? v : FontStyles.Normal)
        {
        }
    }

    internal class ForegroundPropertyFeedbackReader : RunPropertyFeedbackReader<Brush>
    {
        public ForegroundPropertyFeedbackReader() : base(x => x.Foreground, (f, v, same) => f.Foreground = same ? v : null)
        {
        }
    }

    internal class TextEffectsPropertyFeedbackReader : RunPropertyFeedbackReader<EffectArgsCollection>
    {
        /// <summary>
        /// Effect collections go through their Converter overload, and a mixed range reports a new
        /// empty collection.
        /// </summary>
        public TextEffectsPropertyFeedbackReader() : base(x => x.EffectsArgs,
            (f, v, same) => f.TextEffects = same ? v : new EffectArgsCollection())
        {
        }
    }

    internal class ShadowAnglePropertyFeedbackReader : RunPropertyFeedbackReader<double?>
    {
        /// <summary>
        /// Shadow values come through ReadEffects, and characters whose double? is null compare
        /// equal, so an all-null range reports null.
        /// </summary>
        public ShadowAnglePropertyFeedbackReader() : base(x => ReadEffects(x).ShadowAngle,
            (f, v, same) => f.ShadowAngle = same ? v : null)
        {
        }
    }

    internal class ShadowBlurPropertyFeedbackReader : RunPropertyFeedbackReader<double>
    {
        /// <summary>
        /// ShadowBlur and ShadowOffset are plain doubles, so a mixed range reports 0.
        /// </summary>
        public ShadowBlurPropertyFeedbackReader() : base(x => ReadEffects(x).ShadowBlur,
            (f, v, same) => f.ShadowBlur = same ? v : 0)
        {
        }
    }

    internal class ShadowOffsetPropertyFeedbackReader : RunPropertyFeedbackReader<double>
    {
        public ShadowOffsetPropertyFeedbackReader() : base(x => ReadEffects(x).ShadowOffset,
            (f, v, same) => f.ShadowOffset = same ? v : 0)
        {
        }
    }

    internal class ShadowOpacityPropertyFeedbackReader : RunPropertyFeedbackReader<double?>
    {
        public ShadowOpacityPropertyFeedbackReader() : base(x => ReadEffects(x).ShadowOpacity,
            (f, v, same) => f.ShadowOpacity = same ? v : null)
        {
        }
    }

    internal class ReflectionOpacityPropertyFeedbackReader : RunPropertyFeedbackReader<double?>
    {
        public ReflectionOpacityPropertyFeedbackReader() : base(x => ReadEffects(x).ReflectionOpacity,
            (f, v, same) => f.ReflectionOpacity = same ? v : null)
        {
        }
    }

    internal class ShadowBrushPropertyFeedbackReader : RunPropertyFeedbackReader<Brush>
    {
        public ShadowBrushPropertyFeedbackReader() : base(x => ReadEffects(x).ShadowBrush,
            (f, v, same) => f.ShadowBrush = same ? v : null)
        {
        }
    }

    internal class OpacityPropertyFeedbackReader : RunPropertyFeedbackReader<double>
    {
        /// <summary>
        /// Opacity is read directly from the run, not through ReadEffects, and a mixed range
        /// reports null.
        /// </summary>
        public OpacityPropertyFeedbackReader() : base(x => x.Opacity, (f, v, same) => f.Opacity = same ? v : (double?) null)
        {
        }
    }

    internal class LineSpacingPropertyFeedbackReader : ParagraphPropertyFeedbackReader<double>
    {
        public LineSpacingPropertyFeedbackReader() : base(x => x.LineSpacing,
            (f, v, same) => f.LineSpacing = same ? v : (double?) null)
        {
        }
    }

    internal class TextAlignmentPropertyFeedbackReader : ParagraphPropertyFeedbackReader<TextHorizontalAlignment>
    {
        /// <summary>
        /// Alignment is converted before comparison, so TextAlignment values that map to the same
        /// TextHorizontalAlignment count as equal.
        /// </summary>
        public TextAlignmentPropertyFeedbackReader() : base(x => AlignmentConverter.ToTextHorizontalAlignment(x.TextAlignment),
            (f, v, same) => f.TextHorizontalAlignment = same ? v : (TextHorizontalAlignment?) null)
        {
        }
    }

    internal class TextMarkerStylePropertyFeedbackReader : ParagraphPropertyFeedbackReader<MarkerStyle>
    {
        public TextMarkerStylePropertyFeedbackReader() : base(x => x.MarkerProperty.ToMarkerStyle(),
            (f, v, same) => f.MarkerStyle = same ? v : (MarkerStyle?) null)
        {
        }
    }

    internal class ParagraphBeforeStylePropertyFeedbackReader : ParagraphPropertyFeedbackReader<double>
    {
        public ParagraphBeforeStylePropertyFeedbackReader() : base(x => x.ParagraphBefore,
            (f, v, same) => f.ParagraphBefore = same ? v : (double?) null)
        {
        }
    }

    internal class ParagraphAfterStylePropertyFeedbackReader : ParagraphPropertyFeedbackReader<double>
    {
        public ParagraphAfterStylePropertyFeedbackReader() : base(x => x.ParagraphAfter,
            (f, v, same) => f.ParagraphAfter = same ? v : (double?) null)
        {
        }
    }

    internal class ParagraphIndentLevelPropertyFeedbackReader : ParagraphPropertyFeedbackReader<int>
    {
        /// <summary>
        /// A mixed range reports null through the nullable IndentLevel.
        /// </summary>
        public ParagraphIndentLevelPropertyFeedbackReader() : base(x => x.IndentLevel,
            (f, v, same) => f.IndentLevel = same ? v : (int?) null)
        {
        }
    }

    internal class ParagraphDirectionPropertyFeedbackReader : ParagraphPropertyFeedbackReader<FlowDirection>
    {
        /// <summary>
        /// A mixed range reports LeftToRight, the same value as ParagraphProperty's default
        /// direction.
        /// </summary>
        public ParagraphDirectionPropertyFeedbackReader() : base(x => x.Direction,
            (f, v, same) => f.ParagraphDirection = same ? v : FlowDirection.LeftToRight)
        {
        }
    }
}
