/*
 * Describes the borders of a group of table cells, either as one TableCellBorderStyleInfo shared
 * by every cell or as a TableCellBorderStyleInfoCollection of custom styles. It also provides a
 * factory for a default dashed black style. Only the field passed to a constructor is set,
 * HasBorder and IsNormal delegate to it, and Clone rebuilds through the matching constructor.
 * Equals treats all borderless instances as equal, whatever they hold.
 */
using System;
using System.Windows.Media;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Table
{
    /// <summary>
    /// 表格单元格边框信息
    /// </summary>
    public class TableCellsBorderStyleInfo : IEquatable<TableCellsBorderStyleInfo>
    {
        /// <summary>
        /// 获取默认的表格线样式
        /// </summary>
        /// <returns></returns>
        public static TableCellsBorderStyleInfo CreateDefaultTableCellsBorderStyleInfo()
        {
            // The default is one shared style with a black stroke, a thickness of 1 and long
            // dashes shifted by an offset of 2.
            return new TableCellsBorderStyleInfo(
                new TableCellBorderStyleInfo(
                    new TableCellBorderLineStyle
                    {
                        Stroke = Brushes.Black,
                        Thickness = 1,
                        DashStyle = new DashStyle
                        {
                            Dashes = DashCollection.LongDash,
                            Offset = 2
                        }
                    }));
        }

        /// <summary>
        /// Set only by the shared-style constructor and null otherwise.
        /// </summary>
        private readonly TableCellBorderStyleInfo _normalStyleInfo;
        /// <summary>
        /// Set only by the collection constructor and null otherwise.
        /// </summary>
        private readonly TableCellBorderStyleInfoCollection _dicTableCellBorderStyleInfo;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="wholeStyle">单元格统一的边框样式，不可为空</param>
        public TableCellsBorderStyleInfo(TableCellBorderStyleInfo wholeStyle)
        {
            _normalStyleInfo = wholeStyle ?? throw new ArgumentNullException(nameof(wholeStyle));
            _dicTableCellBorderStyleInfo = null;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="customStyle">自定义的单元格样式</param>
        public TableCellsBorderStyleInfo(TableCellBorderStyleInfoCollection customStyle)
        {
            _dicTableCellBorderStyleInfo = customStyle ?? throw new ArgumentNullException(nameof(customStyle));
            _normalStyleInfo = null;
        }

        /// <summary>
        /// Leaves both fields null, which reads as having no border.
        /// </summary>
        public TableCellsBorderStyleInfo()
        {
            // empty
        }

        /// <summary>
        /// 获取是否存在边框样式
        /// </summary>
        public bool HasBorder =>
            _normalStyleInfo != null ? _normalStyleInfo.HasBorder
            : _dicTableCellBorderStyleInfo != null && _dicTableCellBorderStyleInfo.HasBorder;

        /// <summary>
        /// 获取是否单元格存在统一的边框样式
        /// </summary>
        public bool IsNormal => _normalStyleInfo != null && _normalStyleInfo.HasBorder;

        /// <summary>
        /// 获取单元格统一的边框样式
        /// </summary>
        public TableCellBorderStyleInfo NormalTableCellBorderStyleInfo => _normalStyleInfo;

        /// <summary>
        /// 获取单元格的自定义边框样式集合
        /// </summary>
        public TableCellBorderStyleInfoCollection TableCellBorderStyleInfos => _dicTableCellBorderStyleInfo;

        /// <summary>
        /// 克隆 <see cref="TableCellsBorderStyleInfo"/>
        /// </summary>
        /// <returns></returns>
        public TableCellsBorderStyleInfo Clone()
        {
            // A shared style or collection that reports no border is cloned as the empty instance
            // and is not copied.
            if (!HasBorder)
                return new TableCellsBorderStyleInfo();
            // IsNormal means the shared style exists and has a border, even if that style itself
            // holds a custom TableCellBorderStyle. When HasBorder holds without IsNormal, the
            // shared field is null, so the collection is cloned.
            return IsNormal
                ? new TableCellsBorderStyleInfo(NormalTableCellBorderStyleInfo.Clone())
                : new TableCellsBorderStyleInfo(TableCellBorderStyleInfos.Clone());
        }

        public bool Equals(TableCellsBorderStyleInfo other)
        {
            if (other is null)
                return false;

            // Two borderless instances are equal even if one wraps an empty style and the other
            // holds nothing, while a bordered instance never equals a borderless one.
            if (HasBorder && other.HasBorder)
            {
                if (IsNormal && other.IsNormal)
                {
                    return NormalTableCellBorderStyleInfo.Equals(other.NormalTableCellBorderStyleInfo);
                }

                // A shared style compared with a collection gives false, and otherwise the two
                // collections decide.
                return IsNormal || other.IsNormal ? false : TableCellBorderStyleInfos.Equals(other.TableCellBorderStyleInfos);
            }
            else if (HasBorder || other.HasBorder)
                return false;

            return true;
        }
    }
}
