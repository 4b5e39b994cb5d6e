/*
 * Holds a selection as two caret offsets in either order. FrontOffset and BehindOffset pick the
 * lower and higher one, and ToSegment turns the pair into a character range. Equality compares the
 * start and end in order, so a selection and its reverse are not equal.
 */
using System;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    /// <summary>
    /// 选区，由两个光标位置构成，光标偏移是光标前一个字符的偏移
    /// </summary>
    public class Selection : ISelection, IEquatable<Selection>
    {
        public Selection(CaretOffset startOffset, CaretOffset endOffset)
        {
            StartOffset = startOffset;
            EndOffset = endOffset;
        }

        public CaretOffset StartOffset { get; set; }

        public CaretOffset EndOffset { get; set; }

        /// <summary>
        /// Uses the absolute difference, so a backwards selection from 9 to 4 has length 5, the
        /// same as one from 4 to 9.
        /// </summary>
        public int Length => Math.Abs(EndOffset.Offset - StartOffset.Offset);

        public bool IsEmpty => Length == 0;

        /// <summary>
        /// On a tie both offsets are equal, and the start offset is returned by the front and the
        /// end offset by the behind property.
        /// </summary>
        public CaretOffset FrontOffset => StartOffset.Offset <= EndOffset.Offset ? StartOffset : EndOffset;

        public CaretOffset BehindOffset => StartOffset.Offset <= EndOffset.Offset ? EndOffset : StartOffset;

        /// <summary>
        /// 选中的字符范围，从前一个光标之后的字符开始
        /// </summary>
        public ISegment ToSegment()
        {
            // A caret offset names the character before the caret, so the range starts one past
            // the front caret. For example, carets at 3 and 7 give SimpleSegment(4, 4), which
            // covers characters 4 to 7.
            return new SimpleSegment(FrontOffset.Offset + 1, Length);
        }

        /// <summary>
        /// 获取文本框全部内容的选区
        /// </summary>
        public static Selection GetFullSelection(TextEditor textEditor)
        {
            return textEditor.GetAllDocumentSelection();
        }

        public bool Equals(Selection other)
        {
            return other != null && StartOffset.Equals(other.StartOffset) && EndOffset.Equals(other.EndOffset);
        }

        public override bool Equals(object obj) => Equals(obj as Selection);

        public override int GetHashCode()
        {
            // Combines both offsets in order, which matches Equals: swapped start and end usually
            // hash differently.
            return HashCode.Combine(StartOffset, EndOffset);
        }

        public override string ToString() => $"Selection {StartOffset.Offset} - {EndOffset.Offset}";
    }
}
