/*
 * Undo and redo for a change to the table's column widths. Both width lists are copied on
 * construction, and each direction assigns a fresh copy of the matching list before rearranging
 * the table.
 */
using System.Collections.Generic;
using System.Linq;

using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Table
{
    /// <summary>
    /// 批注附着操作
    /// </summary>
    internal class InsertRemarkAttachOperation : ElementOperation
    {
        /// <summary>
        /// 表格对象
        /// </summary>
        private readonly TableElement _element;

        /// <summary>
        /// 原始宽度信息
        /// </summary>
        private readonly List<double> _oldColumnWidths;

        /// <summary>
        /// 现在宽度信息
        /// </summary>
        private readonly List<double> _newColumnWidths;

        /// <inheritdoc />
        public InsertRemarkAttachOperation(TableElement element, List<double> oldColumnWidths, List<double> newColumnWidths) : base(element)
        {
            _element = element;
            // Copying here and again on each assignment keeps the stored lists from being changed
            // through the table, so repeated undo and redo give the same widths.
            _oldColumnWidths = oldColumnWidths.ToList();
            _newColumnWidths = newColumnWidths.ToList();
        }

        /// <inheritdoc />
        protected override void OnRedo()
        {
            _element.ColumnWidths = _newColumnWidths.ToList();
            _element.RearrangeTable();
        }

        /// <inheritdoc />
        protected override void OnUndo()
        {
            _element.ColumnWidths = _oldColumnWidths.ToList();
            _element.RearrangeTable();
        }
    }
}
