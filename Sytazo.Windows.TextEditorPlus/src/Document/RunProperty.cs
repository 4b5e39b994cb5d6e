/*
 * Holds the character-level formatting of a text run and reports changes to it. Most setters
 * compare the old and new value and, only on a real change, raise both change events and drop the
 * cached RenderRunProperty so the next read rebuilds it. Clone copies into a new instance through
 * CopyRunProperty, which writes fields directly, while SetRunProperty copies into an existing
 * instance through the setters so its listeners hear each difference. Brushes, decorations and
 * dash styles pass through PropertyCloningTool.Clone and the effect collection through its own
 * Clone; Equals checks the formatting values one by one and GetHashCode hashes a subset of them.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Sytazo.ComponentModel;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Windows.TextEditorPlus.Api;
using Sytazo.Windows.TextEditorPlus.Document.AttachedProperty;
using Sytazo.Windows.TextEditorPlus.Utils;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    public class RunProperty
    {
        #region 方法

        /// <summary>
        /// 克隆对象
        /// </summary>
        /// <returns></returns>
        public RunProperty Clone()
        {
            // The new instance starts from the field defaults, which CopyRunProperty then
            // overwrites; nothing can be subscribed to it yet, so the copy notifies no one.
            var runPropertyNew = new RunProperty();
            CopyRunProperty(this, runPropertyNew);
            return runPropertyNew;
        }

        public void SetRunProperty(RunProperty runProp)
        {
            // Every assignment goes through a public setter, so this instance raises both events,
            // and drops its render cache, once for each property the setter finds changed. runProp
            // must not be null.
            var source = runProp;
            var dest = this;
            dest.FontVariants = source.FontVariants;
            dest.FontSize = source.FontSize;
            dest.Opacity = source.Opacity;
            dest.FontStyle = source.FontStyle;
            dest.BaselineAlignment = source.BaselineAlignment;
            dest.FontWeight = source.FontWeight;
            // The FontName setter throws on null, so a null name from the source leaves this run's
            // name as it was; reading source.FontName also stores the default name into the
            // source's field if it was unset.
            if (source.FontName != null)
            {
                dest.FontName = source.FontName;
            }

            // 克隆可变化对象
            dest.Background = PropertyCloningTool.Clone(source.Background);
            dest.Foreground = PropertyCloningTool.Clone(source.Foreground);
            dest.TextDecoration = PropertyCloningTool.Clone(source.TextDecoration);
            dest.UnderlineBrush = PropertyCloningTool.Clone(source.UnderlineBrush);
            dest.UnderlineDashStyle = PropertyCloningTool.Clone(source.UnderlineDashStyle);
            // A new collection built from per-effect clones, so adding to or removing from either
            // run's effects later does not affect the other.
            dest.EffectsArgs = source.EffectsArgs.Clone();
            // The attached collection field is readonly, so its contents are replaced through
            // Reset with a clone of the source's rather than by assigning a new collection.
            dest.RunTimeAttachedRunPropertyCollection.Reset(source.RunTimeAttachedRunPropertyCollection.Clone());
            // A null source link is skipped, so this run keeps any link it already had.
            if (source.Hyperlink != null)
            {
                dest.Hyperlink = source.Hyperlink;
            }

            // IsHyperlinkHit's setter raises nothing, so this copy notifies no one and leaves the
            // render cache in place.
            dest.IsHyperlinkHit = source.IsHyperlinkHit;
        }

        /// <summary>
        /// Writes backing fields directly, so no events fire and the destination's cached
        /// RenderRunProperty is not cleared; only the FontName and IsHyperlinkHit assignments go
        /// through setters. Clone uses it on a fresh instance. On an instance that has already
        /// built its render cache, the cache stays unless the font name changed.
        /// </summary>
        protected static void CopyRunProperty(RunProperty source, RunProperty dest)
        {
            dest.fontVariants = source.FontVariants;
            dest.fontSize = source.FontSize;
            dest.opacity = source.Opacity;
            dest.fontStyle = source.FontStyle;
            dest.baselineAlignment = source.BaselineAlignment;
            dest.fontWeight = source.FontWeight;
            if (source.FontName != null)
            {
                dest.FontName = source.FontName;
            }

            // 克隆可变化对象
            dest.background = PropertyCloningTool.Clone(source.Background);
            dest.foreground = PropertyCloningTool.Clone(source.Foreground);
            dest.textDecoration = PropertyCloningTool.Clone(source.TextDecoration);
            dest.underlineBrush = PropertyCloningTool.Clone(source.UnderlineBrush);
            dest.underlineDashStyle = PropertyCloningTool.Clone(source.UnderlineDashStyle);
            dest.textEffectArgsCollection = source.EffectsArgs.Clone();
            dest.RunTimeAttachedRunPropertyCollection.Reset(source.RunTimeAttachedRunPropertyCollection.Clone());

            if (source.Hyperlink != null)
            {
                dest.hyperlink = source.Hyperlink;
            }

            dest.IsHyperlinkHit = source.IsHyperlinkHit;
        }

        public override bool Equals(object o)
        {
            // Fields are compared in turn, mostly through Converter.AreEquals, returning false at
            // the first difference; the attached collection is compared with its own Equals.
            var property = o as RunProperty;
            if (property == null)
            {
                return false;
            }

            if (!Converter.AreEquals(FontSize, property.FontSize))
            {
                return false;
            }

            if (!Converter.AreEquals(FontName, property.FontName))
            {
                return false;
            }

            if (!Converter.AreEquals(Foreground, property.Foreground))
            {
                return false;
            }

            if (!RunTimeAttachedRunPropertyCollection.Equals(property.RunTimeAttachedRunPropertyCollection))
            {
                return false;
            }

            if (!Converter.AreEquals(FontVariants, property.FontVariants))
            {
                return false;
            }

            if (!Converter.AreEquals(FontStyle, property.FontStyle))
            {
                return false;
            }

            if (!Converter.AreEquals(Opacity, property.Opacity))
            {
                return false;
            }

            if (!Converter.AreEquals(FontWeight, property.FontWeight))
            {
                return false;
            }

            if (!Converter.AreEquals(TextDecoration, property.TextDecoration))
            {
                return false;
            }

            if (!Converter.AreEquals(UnderlineDashStyle, property.UnderlineDashStyle))
            {
                return false;
            }

            if (!Converter.AreEquals(UnderlineBrush, property.UnderlineBrush))
            {
                return false;
            }

            if (!Converter.AreEquals(IsHyperlinkHit, property.IsHyperlinkHit))
            {
                return false;
            }

            if (!Converter.AreEquals(Hyperlink, property.Hyperlink))
            {
                return false;
            }

            if (!Converter.AreEquals(EffectsArgs, property.EffectsArgs))
            {
                return false;
            }

            if (!Converter.AreEquals(BaselineAlignment, property.BaselineAlignment))
            {
                return false;
            }

            if (!Converter.AreEquals(Background, property.Background))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns a hash built from the value-type formatting fields that Equals compares, so two
        /// instances that Equals reports as equal hash the same.
        /// </summary>
        public override int GetHashCode()
        {
            // unchecked lets the multiply-and-xor steps wrap on overflow; the enums are mixed in
            // through their integer values.
            unchecked
            {
                var hash = FontStyle.GetHashCode();
                hash = hash * 397 ^ FontWeight.GetHashCode();
                hash = hash * 397 ^ (int) FontVariants;
                hash = hash * 397 ^ (int) BaselineAlignment;
                hash = hash * 397 ^ IsHyperlinkHit.GetHashCode();
                return hash;
            }
        }

        #endregion

        #region 触发的事件方法

        /// <summary>
        /// 触发的属性改变的所有事件方法
        /// </summary>
        private void RaiseOnTextRunPropertyChanged()
        {
            // The obsolete event fires first, then TextRunPropertyChanged, and only then is the
            // render cache cleared so the next RenderRunProperty read reflects the new values.
            OnTextRunPropertyChanged?.Invoke(this, EventArgs.Empty);
            TextRunPropertyChanged?.Invoke(this, EventArgs.Empty);

            InvalidateRenderRunProperty();
        }

        #endregion

        /// <summary>
        /// Built from this instance on first read and cached until a change-raising setter or
        /// InvalidateRenderRunProperty clears it; because of the ??, the getter never returns null.
        /// </summary>
        [CanBeNull]
        internal RenderRunProperty RenderRunProperty => renderRunProperty ?? (renderRunProperty = new RenderRunProperty(this));

        /// <summary>
        /// Called by RaiseOnTextRunPropertyChanged after every raised change; setters that raise
        /// nothing, such as IsHyperlinkHit, do not call it.
        /// </summary>
        internal void InvalidateRenderRunProperty()
        {
            renderRunProperty = null;
        }

        #region 属性

        internal AttachedRunPropertyCollection RunTimeAttachedRunPropertyCollection => attachedRunPropertyCollection;

        /// <summary>
        /// 获取或设置字体大小。
        /// The font size, in component pixels, of the run
        /// content.
        /// </summary>
        /// <Value>
        /// The size of the font. The default value is the value of the
        /// <see cref="P:System.Windows.SystemFonts.CaptionFontSize"/> property.
        /// </Value>
        public double FontSize
        {
            get => fontSize;
            set
            {
                // Coerced with bounds 1.0 and 0x10000 (65536) before storing; the change test
                // compares the stored, coerced value with the old one, so an input that coerces to
                // the current size raises nothing.
                var newValue = CoerceCorrect.CoerceValue(value, 1.0, 0x10000);
                var oldValue = fontSize;
                fontSize = newValue;
                if (!Converter.AreEquals(oldValue, newValue))
                {
                    RaiseOnTextRunPropertyChanged();
                }
            }
        }

        /// <summary>
        /// 获取或设置字样格式。
        /// Normal.
        /// The font style of the run content.
        /// </summary>
        /// <Value>
        /// The style of the font. The default value is <see cref="P:System.Windows.FontStyles.Normal"/>.
        /// </Value>
        public FontStyle FontStyle
        {
            get => fontStyle;
            set
            {
                var originVal = fontStyle;
                fontStyle = value;
                if (!value.Equals(originVal))
                {
                    RaiseOnTextRunPropertyChanged();
                }
            }
        }

        /// <summary>
        /// 获取或设置 Weight.
        /// Normal.
        /// The font weight of the run content.
        /// </summary>
        /// <Value>
        /// The font weight. The default value is <see cref="P:System.Windows.FontWeights.Normal"/>.
        /// </Value>
        public FontWeight FontWeight
        {
            get => fontWeight;
            set
            {
                var oldValue = fontWeight;
                fontWeight = value;
                if (!value.Equals(oldValue))
                {
                    RaiseOnTextRunPropertyChanged();
                }
            }
        }

        /// <summary>
        /// [已过时] 获取或设置 family.
        /// The font family of the run content.
        /// </summary>
        /// <remarks>已过时,为了有更好的字体回退策略，请使用<see cref="P:Sytazo.Windows.TextEditorPlus.Document.RunProperty.FontName" /></remarks>
        /// <Value>An object which specifies a font family.</Value>
        [Obsolete("为了有更好的字体回退策略，请使用 FontName 替代。", true)]
        public FontFamily FontFamily
        {
            get => fontFamily;
            set => fontFamily = value;
        }

        /// <summary>
        /// 字体集。
        /// The font family of the run content.
        /// </summary>
        /// <Value>An object which specifies a font name.</Value>
        public FontName FontName
        {
            // The first read stores the manager's default name in the field, so later reads and
            // Equals see that value; the field is null only until that first read.
            get => fontName ??= Utils.TextContext.FontNameManager.DefaultFontName;
            set
            {
                var origin = fontName;
                // Null throws before anything changes. The new name is compared with the raw
                // field, which is still null if the name was never read, not with the default the
                // getter would return; an equal name returns without storing the new instance.
                var newFontName = value ?? throw new ArgumentNullException(nameof(value));
                if (newFontName.Equals(origin))
                {
                    return;
                }

                fontName = newFontName;
                RaiseOnTextRunPropertyChanged();
            }
        }

        /// <summary>
        /// 获取或设置 Variants.
        /// Normal.
        /// The font variants of the run content.
        /// </summary>
        /// <Value>
        /// The font variants. The default value is <see cref="F:System.Windows.FontVariants.Normal"/>.
        /// Only Normal, Superscript and Subscript are accepted.
        /// </Value>
        public FontVariants FontVariants
        {
            get => fontVariants;
            set
            {
                // Any other flag, such as FontVariants.Ordinal, throws before the field is
                // touched, so a rejected value leaves the run unchanged.
                switch (value)
                {
                    case FontVariants.Normal:
                    case FontVariants.Superscript:
                    case FontVariants.Subscript:
                        break;
                    default:
                        throw new InvalidEnumArgumentException(nameof(value), (int) value, typeof(FontVariants));
                }

                var variants = fontVariants;
                fontVariants = value;
                if (!value.Equals(variants))
                {
                    RaiseOnTextRunPropertyChanged();
                }
            }
        }

        /// <summary>
        /// 获取或设置 to background.
        /// Transparent.
        /// The background to apply to the run content text.
        /// </summary>
        /// <Value>
        /// The background of the content. The default value is <see cref="P:System.Windows.Media.Brushes.Transparent"/>.
        /// </Value>
        public Brush Background
        {
            get => background;
            set
            {
                var origin = background;
                // Null throws before assignment, so the old brush survives; a brush that compares
                // equal is still stored, replacing the instance, but raises nothing.
                background = value ?? throw new ArgumentNullException(nameof(value));
                if (Converter.AreEquals(origin, background))
                {
                    return; // 避免对象刷新
                }

                RaiseOnTextRunPropertyChanged();
            }
        }

        /// <summary>
        /// 获取或设置 to foreground.
        /// #FF000000.
        /// The foreground to use on the run content.
        /// </summary>
        /// <Value>
        /// The foreground of the content. The default value is <see cref="P:System.Windows.Media.Brushes.Black"/>.
        /// </Value>
        public Brush Foreground
        {
            get => foreground;
            set
            {
                var origin = foreground;
                // Null throws only when DebuggingProperties.IsDebug is set; otherwise it becomes
                // InnerTextContext.DefaultForeground and is then compared like any other brush, so
                // assigning null raises nothing if that comparison finds no change.
                if (value == null)
                {
                    if (DebuggingProperties.IsDebug)
                    {
                        throw new ArgumentNullException(nameof(value));
                    }

                    //这是为了预防出现千奇百怪的问题，这种情况应该由宿主处理，然后开发人员解决。
                    value = InnerTextContext.DefaultForeground;
                }

                foreground = value;
                if (Converter.AreEquals(origin, foreground))
                {
                    return; // 避免对象刷新
                }

                RaiseOnTextRunPropertyChanged();
            }
        }

        /// <summary>
        /// 获取或设置 to textDecoration.
        /// The text decoration to apply to the run content.
        /// </summary>
        /// <Value>
        /// The TextDecoration of the content. The default value is an empty collection.
        /// </Value>
        public TextDecorationCollection TextDecoration
        {
            get => textDecoration;
            set
            {
                var origin = textDecoration;
                // Null throws before assignment. Example: a new, unfrozen collection holding only
                // an underline that equals TextDecorations.Underline is swapped for the shared
                // TextDecorations.Underline, so the run does not keep the caller's mutable
                // collection; any other collection is kept as given, and the change test runs
                // after the swap.
                textDecoration = value ?? throw new ArgumentNullException(nameof(value));

                //适配TextDecoration.Underline为一个非冻结的对象的情况，为了保护系统的框架效果
                if (!textDecoration.IsFrozen
                    && textDecoration.Count == 1
                    && Converter.AreEquals(value, TextDecorations.Underline))
                {
                    textDecoration = TextDecorations.Underline;
                }

                if (Converter.AreEquals(origin, textDecoration))
                {
                    return; // 避免对象刷新
                }

                RaiseOnTextRunPropertyChanged();
            }
        }

        /// <summary>
        /// 文本效果参数集合。
        /// </summary>
        public EffectArgsCollection EffectsArgs
        {
            get => textEffectArgsCollection;
            set
            {
                var effect = textEffectArgsCollection;
                textEffectArgsCollection = value ?? throw new ArgumentNullException(nameof(value));
                // Adding to or removing from the collection in place raises nothing here, since
                // EffectArgsCollection has no change notification; only assigning a collection
                // that compares unequal raises the events.
                if (Converter.AreEquals(effect, textEffectArgsCollection))
                {
                    return; // 避免对象刷新
                }

                RaiseOnTextRunPropertyChanged();
            }
        }

        /// <summary>
        /// 获取或设置不透明度，同常规理解
        /// </summary>
        public double Opacity
        {
            get => opacity;
            set
            {
                // Coerced with bounds 0 and 1 before the change test, as FontSize is coerced with
                // its own bounds.
                var newValue = CoerceCorrect.CoerceValue(value, 0, 1);
                var orginVal = opacity;
                opacity = newValue;
                if (!Converter.AreEquals(orginVal, opacity))
                {
                    RaiseOnTextRunPropertyChanged();
                }
            }
        }

        /// <summary>
        /// 获取或设置超链接的URL。
        /// </summary>
        public string Hyperlink
        {
            get => hyperlink;
            set
            {
                // Null is accepted and clears the link; a change raises both events.
                var originHyperlink = hyperlink;
                hyperlink = value;
                if (!Converter.AreEquals(originHyperlink, hyperlink))
                {
                    RaiseOnTextRunPropertyChanged();
                }
            }
        }

        /// <summary>
        /// 获取或设置超链接是否被击中。
        /// </summary>
        /// <Value>true:超链接被击中,false:超链接被鼠标经过时、拖选超链接。</Value>
        public bool IsHyperlinkHit
        {
            get => isHyperlinkHit;
            // Plain store with no event and no render-cache invalidation, yet Equals and
            // GetHashCode both include it, so flipping it changes equality without notifying
            // listeners.
            set => isHyperlinkHit = value;
        }

        /// <summary>
        /// 获取或设置下划线线条样式。如果TextDecoration没有包含下划线，这个设置没有作用
        /// </summary>
        /// <Value>The style of the line. The default value is <see cref="P:System.Windows.Media.DashStyles.Solid"/>.</Value>
        public DashStyle UnderlineDashStyle
        {
            get => underlineDashStyle;
            set
            {
                var origin = underlineDashStyle;
                // Unlike Background, null is accepted here and in UnderlineBrush; any change still
                // raises the events.
                underlineDashStyle = value;
                if (!Converter.AreEquals(origin, underlineDashStyle))
                {
                    RaiseOnTextRunPropertyChanged();
                }
            }
        }

        /// <summary>
        /// 获取或设置下划线线条画刷。如果TextDecoration没有包含下划线，这个设置没有作用
        /// </summary>
        /// <Value>The brush of the line. The default value is null.</Value>
        public Brush UnderlineBrush
        {
            get => underlineBrush;
            set
            {
                var origin = underlineBrush;
                underlineBrush = value;
                if (!Converter.AreEquals(origin, underlineBrush))
                {
                    RaiseOnTextRunPropertyChanged();
                }
            }
        }

        /// <summary>
        /// TextRunProperty的基线对齐方式
        /// </summary>
        public BaselineAlignment BaselineAlignment
        {
            get => baselineAlignment;
            set
            {
                var ba = baselineAlignment;
                baselineAlignment = value;
                if (!value.Equals(ba))
                {
                    RaiseOnTextRunPropertyChanged();
                }
            }
        }

        #endregion

        /// <summary>
        /// 字符属性改变事件
        /// </summary>
        [Obsolete("不符合事件命名规范，请使用 TextRunPropertyChanged 代替，true")]
        public event EventHandler OnTextRunPropertyChanged;

        /// <summary>
        /// 字符属性改变事件
        /// </summary>
        public event EventHandler TextRunPropertyChanged;
        /// <summary>
        /// Fields without initialisers start at their type defaults: FontVariants.Normal, a null
        /// font name the getter fills lazily, no hyperlink, no underline brush and an unhit link.
        /// </summary>
        private FontVariants fontVariants;
        private FontName fontName;
        private string hyperlink;
        private Brush underlineBrush;
        private FontFamily fontFamily;
        private bool isHyperlinkHit;

        [CanBeNull]
        private RenderRunProperty renderRunProperty;

        /// <summary>
        /// These defaults are what Clone's new instance holds before CopyRunProperty overwrites
        /// them, and what a run created with new RunProperty() keeps until set.
        /// </summary>
        private double fontSize = SystemFonts.CaptionFontSize;
        private FontStyle fontStyle = FontStyles.Normal;
        private FontWeight fontWeight = FontWeights.Normal;
        private Brush background = Brushes.Transparent;
        private Brush foreground = Brushes.Black;
        private double opacity = 1.0;
        /// <summary>
        /// Each run gets its own empty decoration and effect collections, so mutating one run's
        /// defaults in place does not reach another run.
        /// </summary>
        private TextDecorationCollection textDecoration = new TextDecorationCollection();
        private EffectArgsCollection textEffectArgsCollection = new EffectArgsCollection();
        private DashStyle underlineDashStyle = DashStyles.Solid;
        private BaselineAlignment baselineAlignment = BaselineAlignment.Baseline;

        /// <summary>
        /// 运行时环境的cache挡板。不序列化、不占用空间
        /// </summary>
        private readonly AttachedRunPropertyCollection attachedRunPropertyCollection = new();
    }
}
