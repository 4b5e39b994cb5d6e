/*
 * Turns taps and drags into selection-erase events without selecting anything. A tap reports a
 * Point erase with its position and device type. A drag reports a Path erase with the enclosed
 * geometry or a Rect erase with the enclosed bounds. Each event carries the current slide and is
 * raised through EraseEventHelper with this operation as sender.
 */
using Sytazo.Paint.Framework;
using Sytazo.Windows.Input;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 选择模式下进行擦除的操作
    /// </summary>
    internal sealed class SelectionEraseModeEventOperation : SelectionForBoardModeOperationBase
    {
        protected override void Tapped(Point position, DeviceType deviceType)
        {
            // The base handler runs first, and only then is the Point event raised.
            base.Tapped(position, deviceType);

            EraseEventHelper.OnSelectionEraseInvoked(this,
                new SelectionEraseEventArgs(SelectionEraseEventArgs.SelectionEraseType.Point)
                {
                    AttachedSlide = CurrentSlide,
                    TappedPosition = position,
                    DeviceType = deviceType
                });
        }

        protected override void DragSelected(Geometry containedGeometry)
        {
            base.DragSelected(containedGeometry);
            EraseEventHelper.OnSelectionEraseInvoked(this,
                new SelectionEraseEventArgs(SelectionEraseEventArgs.SelectionEraseType.Path)
                {
                    AttachedSlide = CurrentSlide,
                    ContainedGeometry = containedGeometry
                });
        }

        protected override void DragSelected(Rect containedBounds)
        {
            base.DragSelected(containedBounds);

            EraseEventHelper.OnSelectionEraseInvoked(this,
                new SelectionEraseEventArgs(SelectionEraseEventArgs.SelectionEraseType.Rect)
                {
                    AttachedSlide = CurrentSlide,
                    ContainedBounds = containedBounds
                });
        }

        /// <summary>
        /// These three overrides are empty, so in this operation a tap or drag changes no selection
        /// and removes no element. What gets erased is left to the event handlers.
        /// </summary>
        protected override void ClearSelection()
        {
        }

        protected override void TapSelect(Element element)
        {
        }

        protected override void DragSelect(System.Collections.Generic.ICollection<Element> elements)
        {
        }
    }
}
