/*
 * Drag event arguments for selection. They copy an existing drag's id, device, button, positions
 * and offsets. They add the ids of selected elements, an adorner id and a point in slide
 * coordinates, all filled in through internal setters.
 */
using System.Collections.Generic;
using System.Windows;
using Sytazo.Windows.Input;

namespace Sytazo.Paint
{
    public class SelectEventArgs : ModeInputDragEventArgs
    {
        /// <summary>
        /// Copies each positional value from the given drag arguments by chaining to the full
        /// constructor.
        /// </summary>
        public SelectEventArgs(ModeInputDragEventArgs modeInputArgs) : this(modeInputArgs.Id,
                                                                            modeInputArgs.Type,
                                                                            modeInputArgs.Button,
                                                                            modeInputArgs.OriginPosition,
                                                                            modeInputArgs.Position,
                                                                            modeInputArgs.OffsetToOrigin,
                                                                            modeInputArgs.OffsetToLast)
        {
            //void
        }

        public SelectEventArgs(int id,
                               DeviceType type,
                               DeviceButton button,
                               Point originPosition,
                               Point currentPosition,
                               Vector offsetToOrigin,
                               Vector offsetToLast) : base(null, id,
                                                type,
                                                button,
                                                originPosition,
                                                currentPosition,
                                                offsetToOrigin,
                                                offsetToLast)
        {
            // The list starts empty, so readers of a freshly built instance get an empty list, not
            // null.
            SelectedElementIds = new List<string>();
        }

        public List<string> SelectedElementIds { get; internal set; }
        public string AdornerId { get; internal set; }

        /// <summary>
        /// 备注：此位置比较特殊，不是“被反锯齿”的“原始点”
        /// </summary>
        public Point PointInSlide { get; internal set; }
    }
}
