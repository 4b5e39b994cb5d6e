/*
 * Board-level selection: a tap and a drag start call CurrentSlide.ClearAndSelect with no argument,
 * and the tapped element is not passed on, while a finished drag hands the hit elements to
 * CurrentSlide.Select.
 */
using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 选择工具绑定于画板时使用的操作
    /// </summary>
    public sealed class SelectionForBoardModeOperation : SelectionForBoardModeOperationBase
    {
        /// <inheritdoc />
        protected override void ClearSelection()
        {
            CurrentSlide.ClearAndSelect();
        }

        /// <inheritdoc />
        protected override void TapSelect(Element element)
        {
            CurrentSlide.ClearAndSelect();
        }

        /// <inheritdoc />
        protected override void DragSelect(ICollection<Element> elements)
        {
            CurrentSlide.Select(elements);
        }
    }
}
