/*
 * Describes a marker made of a symbol character (MarkerChar) or an auto-number, with a font that
 * falls back to a default and an optional colour. It supports emptiness checks, clearing, cloning
 * and value equality.
 */
using System;
using System.Runtime.CompilerServices;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Windows.TextEditorPlus.Api;
using Sytazo.Windows.TextEditorPlus.Utils;
using static Sytazo.Windows.TextEditorPlus.Utils.TextContext;
using System.Windows.Media;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    public class MarkerProperty 
    {
        private FontName _fontName;

        public AutoNumberProperty AutoNumber { get; set; }
        //特殊符号
        public ICharObject MarkerChar { get; set; }

        [Obsolete("为了有更好的字体回退策略，请使用 FontName 替代。", true)]
        public FontFamily FontFamily { get; set; }

        public FontName FontName
        {
            // An unset or null font reads as FontNameManager.DefaultFontName, so callers get the
            // default font rather than the stored null.
            get => _fontName ?? FontNameManager.DefaultFontName;
            set => _fontName = value;
        }

        /// <summary>
        /// 带颜色的圆点才使用   
        /// </summary>
        [CanBeNull]
        public Brush Foreground { get; set; } = null;

        /// <summary>
        /// 是否为空
        /// </summary>
        public bool IsEmpty() => MarkerChar == null &&
                                (AutoNumber == null || 
                                 AutoNumber.AutoNumberType == AutoNumberType.Nil);

        

        /// <summary>
        /// Clears only the marker content; FontName and Foreground are kept, and IsEmpty returns
        /// true afterwards.
        /// </summary>
        public void Clear()
        {
            MarkerChar = null;
            AutoNumber = null;
        }

        public MarkerProperty Clone()
        {
            // FontName is copied through its getter, so a marker with no font set yields a clone
            // whose font is explicitly the default; Foreground is shared, not cloned.
            return new MarkerProperty
            {
                AutoNumber = AutoNumber?.Clone(),
                MarkerChar = (ICharObject)MarkerChar?.Clone(),
                FontName = FontName,
                Foreground = Foreground
            };
        }

        public override bool Equals(object o)
        {
            var sa = o as MarkerProperty;
            if (sa == null)
            {
                return false;
            }

            // Foreground is not compared, so two markers differing only in colour are equal.
            if (!Converter.AreEquals(FontName, sa.FontName))
            {
                return false;
            }
            if (!Converter.AreEquals(MarkerChar, sa.MarkerChar))
            {
                return false;
            }

            if (!Converter.AreEquals(AutoNumber,sa.AutoNumber))
            {
                return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            // Hashes only AutoNumber, one of the fields Equals compares; a null AutoNumber gives
            // 0.
            return AutoNumber?.GetHashCode() ?? 0;
        }
    }
}
