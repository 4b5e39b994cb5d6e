/*
 * An immutable offset and length pair with value equality. Invalid is the (0, 0) instance, and
 * since == compares values, any segment at offset 0 with length 0 counts as Invalid. The
 * constructor bounds both numbers, which keeps the derived offsets in int range.
 */
namespace Sytazo.Windows.TextEditorPlus.Document
{
    using System;
    using System.Diagnostics;

    /// <summary>
    /// 简易类，存放段落指标
    /// </summary>
    public class SimpleSegment : ISegment, IEquatable<SimpleSegment>
    {
        #region 字段
        public static readonly SimpleSegment Invalid = new SimpleSegment(0, 0);
        /// <summary>
        /// With both values capped at this limit, EndOffset is at most 2,000,000,000, which fits in
        /// an int.
        /// </summary>
        public const int UpperLimit = 1000000000;  // 限定的长度上限

        private readonly int _offset;
        private readonly int _length;
        #endregion

        #region 构造器
        /// <summary>
        /// 构造简易类实例
        /// </summary>
        /// <param name="offset">每个段落开始的位置 SimpleSegment</param>
        /// <param name="length">每个段落的长度 SimpleSegment</param>
        [DebuggerStepThrough]
        public SimpleSegment(int offset, int length)
        {
            // Offset may be -1 but length never negative, so EndOffset is never below StartOffset;
            // FrontOffset is then StartOffset and BehindOffset is EndOffset. Out-of-range values
            // throw InvalidOperationException.
            if (offset < -1)
            {
                throw new InvalidOperationException($"{nameof(offset)} cannot less than -1");
            }

            if (length < 0)
            {
                throw new InvalidOperationException($"{nameof(length)} cannot less than 0");
            }

            if (offset > UpperLimit)
            {
                throw new InvalidOperationException($"{nameof(offset)} cannot larger than {UpperLimit}");
            }

            if (length > UpperLimit)
            {
                throw new InvalidOperationException($"{nameof(length)} cannot larger than {UpperLimit}");
            }

            _offset = offset;
            _length = length;
        }
        #endregion

        #region 属性
        /// <summary>
        /// 段落的起始位置
        /// </summary>
        public int StartOffset => _offset;

        /// <summary>
        /// 段落的长度
        /// </summary>
        public int Length => _length;

        /// <summary>
        /// 段落的结束位置
        /// </summary>
        public int EndOffset => this.StartOffset + this.Length;

        /// <summary>
        /// 段落的前部字符位置
        /// </summary>
        public int FrontOffset => this.StartOffset <= this.EndOffset ? this.StartOffset : this.EndOffset;

        /// <summary>
        /// 段落的后部字符位置
        /// </summary>
        public int BehindOffset => this.StartOffset <= this.EndOffset ? this.EndOffset : this.StartOffset;
        #endregion
        #region IEquatable
        /// <summary>
        /// Null-aware helper behind == and !=: two nulls are equal, and a single null is not.
        /// </summary>
        private static bool Equals(SimpleSegment left, SimpleSegment right)
        {
            if (left is null && right is null)
            {
                return true;
            }

            if (left is null || right is null)
            {
                return false;
            }

            return left.Equals(right);
        }
        public bool Equals(SimpleSegment other)
        {
            if (other is null)
            {
                return false;
            }

            return _offset == other._offset && _length == other._length;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return this.Equals((SimpleSegment)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Unchecked lets the multiply wrap instead of throwing in a checked build.
                return (_offset * 397) ^ _length;
            }
        }

        public static bool operator ==(SimpleSegment left, SimpleSegment right) => Equals(left, right);

        public static bool operator !=(SimpleSegment left, SimpleSegment right) => !Equals(left, right);
        #endregion
    }
}
