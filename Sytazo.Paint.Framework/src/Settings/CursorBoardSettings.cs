/*
 * Holds the cursors shown for draggable, dragging and rotating states; both drag cursors default
 * to the Move style, and changes raise no notification.
 */
using System.Windows.Input;

namespace Sytazo.Paint.Framework.Settings
{
    public class CursorBoardSettings : BoardSettings
    {
        public Cursor DragableCursor { get; set; } = CustomCursors.GetCursor(CursorStyle.Move);

        public Cursor DraggingCursor { get; set; } = CustomCursors.GetCursor(CursorStyle.Move);
        
        public Cursor RotateCursor { get; set; } = CustomCursors.GetCursor(CursorStyle.Rotate);
    }
}
