using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Utils;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    /// <summary>
    /// Formatting data for a whole document. Every list starts empty, not null, so callers can add
    /// items without a null check.
    /// </summary>
    public class RichTextProperty 
    {
        /// <summary>
        /// 自适应大小
        /// </summary>
        public SizeToContent SizeToContent { get; set; }

        public ArrangingType ArrangingType { get; set; }
        public VerticalAlignment VerticalTextAlignment { get; set; }

        /*
         * Terminology: http://en.wikipedia.org/wiki/Typographic_unit
         *
         * Some key typographic units to remember:
         *   pt (point, also known as PostScript point) - 1/72 of an inch
         *   pc (pica) - 12 points
         *   em (reference value) - the width of the "M" glyph (tracking is measured in ems)
         *   en - 1/2 em
         *   px (pixel unit) - equal to 1/96 of an inch
         *   sp (scaled point) - a TeX unit equal to 2^-16 (1/65536) of a typographic point
         *   dip (device-independent pixel) - unit with which WPF works internally
         */

        /// <summary>
        ///     段落属性
        /// </summary>
        public List<ParagraphProperty> ParagraphProperties { get; set; } = new List<ParagraphProperty>();
        /// <summary>
        /// This is a public field, not a property, so it is created with the object and cannot be
        /// replaced through a setter or observed on assignment.
        /// </summary>
        public Dictionary<int, List<LineProperty>> ParagraphLineInfo = new Dictionary<int, List<LineProperty>>();
        
        /// <summary>
        ///     事件捕获到所有的 Char
        /// </summary>
        public List<ICharObject> CharObjects { get; set; } = new List<ICharObject>();

        /// <summary>
        ///     RunProperties for RunText
        /// </summary>
        public List<RunProperty> RunProperties { get; set; } = new List<RunProperty>();

    }
}
