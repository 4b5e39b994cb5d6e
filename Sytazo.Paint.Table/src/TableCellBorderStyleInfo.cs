/*
 * Holds a cell's border either as one line style for the whole border or as a custom
 * TableCellBorderStyle, with the parameterless constructor setting neither. HasBorder and IsNormal
 * read whichever field was set. Clone uses them to choose which constructor builds the copy, and
 * Equals compares both fields in turn.
 */
using System;
using Sytazo.Paint.Table.Utils;

namespace Sytazo.Paint.Table
{
    /// <summary>
    /// 单元格边框样式信息
    /// </summary>
    public class TableCellBorderStyleInfo : IEquatable<TableCellBorderStyleInfo>
    {
        /// <summary>
        /// Set only by the whole-style constructor and null otherwise.
        /// </summary>
        private readonly TableCellBorderLineStyle _normalTableCellBorderLine;
        /// <summary>
        /// Set only by the custom-style constructor and null otherwise.
        /// </summary>
        private readonly TableCellBorderStyle _tableCellBorderStyle;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="wholeStyle">表格线样式，不可为空</param>
        public TableCellBorderStyleInfo(TableCellBorderLineStyle wholeStyle)
        {
            _normalTableCellBorderLine = wholeStyle ?? throw new ArgumentNullException(nameof(wholeStyle));
            _tableCellBorderStyle = null;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="customStyle">自定义样式，不可为空</param>
        public TableCellBorderStyleInfo(TableCellBorderStyle customStyle)
        {
            _tableCellBorderStyle = customStyle ?? throw new ArgumentNullException(nameof(customStyle));
            _normalTableCellBorderLine = null;
        }

        /// <summary>
        /// Leaves both fields null, so HasBorder and IsNormal are both false.
        /// </summary>
        public TableCellBorderStyleInfo()
        {
            // empty
        }

        /// <summary>
        /// 获取是否存在边框样式
        /// </summary>
        public bool HasBorder =>
            _normalTableCellBorderLine != null ? !_normalTableCellBorderLine.IsEmpty : TableCellBorderStyle != null
                                                                                       && TableCellBorderStyle.HasLines;

        /// <summary>
        /// 获取是否单元格存在统一的边框样式
        /// </summary>
        public bool IsNormal => _normalTableCellBorderLine != null && !_normalTableCellBorderLine.IsEmpty;

        /// <summary>
        /// 获取单元格统一的边框样式线元组
        /// </summary>
        public TableCellBorderLineStyle NormalTableCellBorderLine => _normalTableCellBorderLine;

        /// <summary>
        /// 获取单元格的自定义边框样式
        /// </summary>
        public TableCellBorderStyle TableCellBorderStyle => _tableCellBorderStyle;

        /// <summary>
        /// 克隆 <see cref="TableCellBorderStyleInfo"/>
        /// </summary>
        /// <returns></returns>
        public TableCellBorderStyleInfo Clone()
        {
            // A line style that is set but empty counts as no border, so it is cloned as the empty
            // instance instead of being copied.
            if (!HasBorder)
                return new TableCellBorderStyleInfo();
            // When HasBorder holds but IsNormal does not, the line style field must be null, since
            // a set one would make the two properties agree, so the custom style is the one that
            // exists and is cloned.
            return IsNormal
                ? new TableCellBorderStyleInfo(NormalTableCellBorderLine.Clone())
                : new TableCellBorderStyleInfo(TableCellBorderStyle.Clone());
        }

        public bool Equals(TableCellBorderStyleInfo other)
        {
            if (other is null)
                return false;

            // Compares the stored fields themselves rather than HasBorder, so whether an empty
            // line style matches a missing one is left to the comparer.
            var lineComparer = new CommonEqualityComparer<TableCellBorderLineStyle>();
            if (!lineComparer.Equals(NormalTableCellBorderLine, other.NormalTableCellBorderLine))
                return false;

            var styleComparer = new CommonEqualityComparer<TableCellBorderStyle>();

            if (!styleComparer.Equals(TableCellBorderStyle, other.TableCellBorderStyle))
                return false;

            return true;
        }
    }
}
