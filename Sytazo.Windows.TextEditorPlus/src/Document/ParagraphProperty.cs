/*
 * Describes a paragraph's layout values (margin, indent, spacing, alignment, direction), a default
 * run property and an optional marker. SetParagraphProperty copies every value and clones the two
 * nested objects instead of sharing references, and Clone is built on it. Equals compares every
 * value, and GetHashCode hashes only the fields Equals compares exactly.
 */
using System.Windows;
using Sytazo.Windows.TextEditorPlus.Utils;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    /// <summary>
    /// 段落属性，两个段落属性的全部取值相同时相等，PropertyManager 据此复用已登记的段落属性
    /// </summary>
    public class ParagraphProperty
    {
        #region 属性

        /// <summary>
        /// 段落的默认字符属性，空段落和段首使用
        /// </summary>
        public RunProperty DefaultRunProperty { get; set; } = new RunProperty();

        /// <summary>
        /// 项目符号，没有时为 null
        /// </summary>
        public MarkerProperty MarkerProperty { get; set; }

        /// <summary>
        /// 文本之前的距离
        /// </summary>
        public double MarginLeft { get; set; }

        /// <summary>
        /// 首行缩进，负数为悬挂缩进
        /// </summary>
        public double Indent { get; set; }

        /// <summary>
        /// 缩进级别
        /// </summary>
        public int IndentLevel { get; set; }

        /// <summary>
        /// 倍数行距
        /// </summary>
        public double LineSpacing { get; set; } = 1;

        /// <summary>
        /// 固定值行距，NaN 表示不使用
        /// </summary>
        public double FixedLineSpacing { get; set; } = double.NaN;

        /// <summary>
        /// 水平对齐方式
        /// </summary>
        public TextAlignment TextAlignment { get; set; } = TextAlignment.Left;

        /// <summary>
        /// 段前间距
        /// </summary>
        public double ParagraphBefore { get; set; }

        /// <summary>
        /// 段后间距
        /// </summary>
        public double ParagraphAfter { get; set; }

        /// <summary>
        /// 段落方向
        /// </summary>
        public FlowDirection Direction { get; set; } = FlowDirection.LeftToRight;

        #endregion

        #region 方法

        /// <summary>
        /// 深拷贝，默认字符属性和项目符号也被拷贝
        /// </summary>
        public ParagraphProperty Clone()
        {
            var property = new ParagraphProperty();
            // Replaces the RunProperty made by the initializer, so a source with a null
            // DefaultRunProperty yields a copy with null as well.
            property.SetParagraphProperty(this);
            return property;
        }

        /// <summary>
        /// 从另一个段落属性拷贝全部取值
        /// </summary>
        public void SetParagraphProperty(ParagraphProperty paragraphProperty)
        {
            // The null-conditional clones keep null as null, so a paragraph without a marker
            // copies as one without a marker.
            DefaultRunProperty = paragraphProperty.DefaultRunProperty?.Clone();
            MarkerProperty = paragraphProperty.MarkerProperty?.Clone();
            MarginLeft = paragraphProperty.MarginLeft;
            Indent = paragraphProperty.Indent;
            IndentLevel = paragraphProperty.IndentLevel;
            LineSpacing = paragraphProperty.LineSpacing;
            FixedLineSpacing = paragraphProperty.FixedLineSpacing;
            TextAlignment = paragraphProperty.TextAlignment;
            ParagraphBefore = paragraphProperty.ParagraphBefore;
            ParagraphAfter = paragraphProperty.ParagraphAfter;
            Direction = paragraphProperty.Direction;
        }

        public override bool Equals(object o)
        {
            // Null and objects of any other type compare unequal.
            if (!(o is ParagraphProperty property))
            {
                return false;
            }

            // Doubles and nested objects go through Converter.AreEquals and the int and enums
            // through ==. FixedLineSpacing is NaN when unused, and NaN never equals NaN under
            // ordinary double comparison, so two NaN values are matched explicitly first.
            return Converter.AreEquals(DefaultRunProperty, property.DefaultRunProperty)
                   && Converter.AreEquals(MarkerProperty, property.MarkerProperty)
                   && Converter.AreEquals(MarginLeft, property.MarginLeft)
                   && Converter.AreEquals(Indent, property.Indent)
                   && IndentLevel == property.IndentLevel
                   && Converter.AreEquals(LineSpacing, property.LineSpacing)
                   && (double.IsNaN(FixedLineSpacing) && double.IsNaN(property.FixedLineSpacing)
                       || Converter.AreEquals(FixedLineSpacing, property.FixedLineSpacing))
                   && TextAlignment == property.TextAlignment
                   && Converter.AreEquals(ParagraphBefore, property.ParagraphBefore)
                   && Converter.AreEquals(ParagraphAfter, property.ParagraphAfter)
                   && Direction == property.Direction;
        }

        public override int GetHashCode()
        {
            // Equals compares IndentLevel, TextAlignment and Direction exactly, so equal
            // properties share a hash code whatever Converter.AreEquals does with the doubles.
            return System.HashCode.Combine(IndentLevel, TextAlignment, Direction);
        }

        #endregion
    }
}
