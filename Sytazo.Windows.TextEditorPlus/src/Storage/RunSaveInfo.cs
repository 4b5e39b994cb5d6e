/*
 * Stores one run of text with its character formatting: size, variants, style, weight, font,
 * colours, opacity, decorations, effects, hyperlink and underline settings. Several members fall
 * back to a default on first read and cache it in their field, taking it from FontStyles,
 * TextContext and InnerTextContext. A run read once therefore keeps those values even if the
 * shared defaults change later. UnderlineBrush and the hyperlink strings have no fallback and can
 * be null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using Sytazo.Windows.TextEditorPlus.Utils;
using FontStyle = Sytazo.Storage.Standard.FontStyle;
using FontWeight = Sytazo.Storage.Standard.FontWeight;
using FontVariants = System.Windows.FontVariants;
using TextDecorationCollection = Sytazo.Storage.Standard.TextDecorationCollection;

namespace Sytazo.Windows.TextEditorPlus.Storage
{
    /// <summary>
    ///     表示文本可见字符基础保存数据。
    /// </summary>
    [DebuggerDisplay("Text={Text}\r\nFontSize={FontSize}")]
    [SaveInfoContractAttribute("TextRun")]
    public class RunSaveInfo : SaveInfo
    {
        /// <summary>
        /// Starts as an empty string, but the setter stores whatever it is given, including null.
        /// </summary>
        private string text = string.Empty;
        /// <summary>
        ///     文本值
        /// </summary>
        [SaveInfoMember("Text", Description = "纯文本")]
        public string Text
        {
            get { return this.text; }
            set
            {
                this.text = value;
            }
        }

        /// <summary>
        /// The initial size comes from InnerTextContext.DefaultFontSize. The DoubleRangeChecker on
        /// FontSize declares a range of 1 to 10000, but the setter itself stores any value.
        /// </summary>
        private double fontSize = InnerTextContext.DefaultFontSize;

        /// <summary>
        ///     字号。
        /// </summary>
        [SaveInfoMember("FontSize", Description = "字号"), DoubleRangeChecker(Minimum = 1, Maximun = 10000)]
        public double FontSize
        {
            get { return this.fontSize; }
            set { this.fontSize = value; }
        }

        /// <summary>
        ///     获取或设置看作上标或者下标的呈现形式。
        /// </summary>
        [SaveInfoMemberAttribute("FontVariants", Description = "上下标", Aliases = new[] { "Variants" })]
        public FontVariants FontVariants { get; set; }


        private FontStyle fontStyle;

        /// <summary>
        ///     倾斜。
        /// </summary>
        [SaveInfoMemberAttribute("FontStyle", Description = "斜体")]
        public FontStyle FontStyle
        {
            // Reading an unset style caches WPF's FontStyles.Normal, converted through an explicit
            // cast to the storage FontStyle.
            get { return this.fontStyle ??= (FontStyle)FontStyles.Normal; }
            set { this.fontStyle = value; }
        }

        private FontWeight fontWeight;

        /// <summary>
        ///     加粗。
        /// </summary>
        [SaveInfoMemberAttribute("FontWeight", Description = "加粗")]
        public FontWeight FontWeight
        {
            // An unset weight becomes a new storage FontWeight with Value "Normal", which is
            // created once and then reused.
            get { return this.fontWeight ??= new FontWeight { Value = "Normal" }; }
            set { this.fontWeight = value; }
        }

        private FontFamily fontFamily;

        /// <summary>
        ///     字体信息。
        /// </summary>
        [SaveInfoMemberAttribute("FontFamily", Description = "字体")]
        public FontFamily FontFamily
        {
            // The fallback font is the font name manager's default name converted with ToSaveInfo
            // at the moment of first read.
            get { return this.fontFamily ?? (this.fontFamily = TextContext.FontNameManager.DefaultFontName.ToSaveInfo()); }
            set { this.fontFamily = value; }
        }

        private Brush background;
        /// <summary>
        ///     背景色。
        /// </summary>
        [SaveInfoMemberAttribute("Background", Description = "背景色")]
        public Brush Background
        {
            // Background and Foreground take TextContext.DefaultBackground and DefaultForeground,
            // each cast to the storage Brush.
            get { return this.background ?? (this.background = (Brush)TextContext.DefaultBackground); }
            set { this.background = value; }
        }

        private Brush foreground;
        /// <summary>
        ///     前景色。
        /// </summary>
        [SaveInfoMemberAttribute("Foreground", Description = "前景色")]
        public Brush Foreground
        {
            get { return this.foreground??(this.foreground =(Brush)TextContext.DefaultForeground); }
            set { this.foreground = value; }
        }

        /// <summary>
        ///     获取或者设置不透明度。
        /// </summary>
        [SaveInfoMemberAttribute("Opacity", Description = "不透明度", DefaultValue = 1.0)]
        public double Opacity { get; set; } = 1.0;

        private TextDecorationCollection decoration;

        /// <summary>
        /// 下划线。
        /// </summary>
        [SaveInfoMemberAttribute("Decoration", Description = "下划线")]
        public TextDecorationCollection Decoration
        {
            // Decoration and TextEffects start as empty containers on first read, so callers can
            // add to them without a null check.
            get { return this.decoration ??= new TextDecorationCollection(); }
            set { this.decoration = value; }
        }

        private List<EffectSaveInfo> textEffects;
        /// <summary>
        /// 艺术效果。
        /// </summary>
        [SaveInfoMemberAttribute("TextEffects", Description = "艺术效果")]
        public List<EffectSaveInfo> TextEffects
        {
            get { return this.textEffects ?? (this.textEffects = new List<EffectSaveInfo>()); }
            set { this.textEffects = value; }
        }


        /// <summary>
        /// Hyerlink is still serialized under its own key alongside Hyperlink, while Obsolete and
        /// EditorBrowsable Never keep it out of new code. The two values are independent, and
        /// nothing here copies one into the other.
        /// </summary>
        [Obsolete("拼写错误")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [SaveInfoMemberAttribute("Hyerlink", Description = "超链接(拼写错误)")]
        public String Hyerlink { get; set; }

        /// <summary>
        ///     超链接
        /// </summary>
        [SaveInfoMemberAttribute("Hyperlink", Description = "超链接")]
        public String Hyperlink { get; set; }

        /// <summary>
        ///     下划线画刷
        /// </summary>
        [SaveInfoMemberAttribute("UnderlineBrush", Description = "下划线画刷")]
        public Brush UnderlineBrush { get; set; }

        /// <summary>
        ///     获取或设置下划线样式属性。
        /// </summary>
        [SaveInfoMemberAttribute("DashStyle", Description = "下划线虚线样式")]
        public DashStyle UnderlineDashStyle { get; set; }
    }
}
