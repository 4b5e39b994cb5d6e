/*
 * Bit-flag enums for moving the caret and extending the selection. The low four bits encode Left,
 * Right, Up and Down, 0b10000 marks Control and 0b100000 marks Shift, matching DirectionMask.
 * Higher bits name whole moves such as line start or document end, and the bit assigned to each
 * named move differs between CaretMoveType and SelectionType.
 */
using System;

namespace Sytazo.Windows.TextEditorPlus.Editing
{
    [Flags]
    internal enum Direction
    {
        None = 0,
        Left = 0b1,
        Right = 0b10,
        Up = 0b100,
        Down = 0b1000
    }

    /// <summary>
    /// Not a flags enum; it holds masks. For example, ControlShiftUp (0b110100) &amp; DirectionMask
    /// (0b1111) = 0b100, which is Up.
    /// </summary>
    internal enum DirectionMask
    {
        DirectionMask = 0b1111,
        Control = 0b10000,
        Shift = 0b100000
    }

    [Flags]
    public enum CaretMoveType
    {
        None = 0,
        Left = 0b1,
        Right = 0b10,
        Up = 0b100,
        Down = 0b1000,
        LineStart = 0b100000000,
        LineEnd = 0b1000000000,
        DocumentStart = 0b10000000000,
        DocumentEnd = 0b100000000000,
        PageDown = 0b1000000000000,
        PageUp = 0b10000000000000,

        /// <summary>
        /// The Control bit added to a direction, so ControlLeft is 0b10001.
        /// </summary>
        ControlLeft = 0b10000 | Left,
        ControlRight = 0b10000 | Right,
        ControlUp = 0b10000 | Up,
        ControlDown = 0b10000 | Down,
        /// <summary>
        /// These bits differ from the SelectionType moves of the same name: LeftByCharacter is 1
        /// &lt;&lt; 14 here but 1 &lt;&lt; 8 there, and 1 &lt;&lt; 8 here is LineStart. Converting
        /// one enum to the other by value therefore changes the meaning.
        /// </summary>
        LeftByCharacter = 0b100000000000000,
        RightByCharacter = 0b1000000000000000,
        LeftByWord = 0b10000000000000000,
        RightByWord = 0b100000000000000000,
        UpByLine = 0b1000000000000000000,
        DownByLine = 0b10000000000000000000
    }

    /// <summary>
    /// 文档选中类型
    /// </summary>
    [Flags]
    public enum SelectionType
    {
        LeftByCharacter = 0b100000000,
        RightByCharacter = 0b1000000000,
        LeftByWord = 0b10000000000,
        RightByWord = 0b100000000000,
        UpByLine = 0b1000000000000,
        DownByLine = 0b10000000000000,
        LineStart = 0b100000000000000,
        LineEnd = 0b1000000000000000,
        DocumentStart = 0b10000000000000000,
        DocumentEnd = 0b100000000000000000,
        /// <summary>
        /// ~255 sets every bit from 8 upward, so it covers every named move but none of the Shift
        /// and Control combinations, which all lie below 256.
        /// </summary>
        All = ~((1 << 8) - 1),

        /// <summary>
        /// Direction bit plus the Shift bit, for example ShiftLeft = 0b100001 (33).
        /// </summary>
        ShiftLeft = 0b1 | 0b100000,
        ShiftRight = 0b10 | 0b100000,
        ShiftUp = 0b100 | 0b100000,
        ShiftDown = 0b1000 | 0b100000,
        ControlShiftLeft = 0b10000 | 0b1 | 0b100000,
        ControlShiftRight = 0b10000 | 0b10 | 0b100000,
        ControlShiftUp = 0b10000 | 0b100 | 0b100000,
        ControlShiftDown = 0b10000 | 0b1000 | 0b100000
    }
}
