/*
 * Carries the outcome of AlignLines: the line snapped to, if any, and the signed offset needed to
 * reach it, with CloseLevel as the offset's size. An offset of -2.5 gives CloseLevel 2.5, and a
 * result with no line has both at 0.
 */
using System;

namespace Sytazo.Paint
{
    /// <summary>
    /// 表示经过对齐的结果。
    /// </summary>
    public class AlignmentResult
    {
        public AlignmentResult(AlignmentLine line, double offset)
        {
            Line = line;
            Offset = offset;
            CloseLevel = Math.Abs(offset);
        }

        /// <summary>
        /// 被参考的对齐线。
        /// </summary>
        public AlignmentLine Line { get; private set; }
        /// <summary>
        /// 是否对齐的判定。
        /// </summary>
        public double CloseLevel { get; private set; }
        /// <summary>
        /// 相对于被参考对齐线的差值。
        /// </summary>
        public double Offset { get; private set; }

        /// <summary>
        /// 表明是否有对齐。
        /// </summary>
        public bool IsAligned
        {
            get { return Line != null; }
        }
    }
}
