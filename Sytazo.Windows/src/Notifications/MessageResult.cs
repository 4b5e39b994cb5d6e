using System;
using System.Runtime.InteropServices;

namespace Sytazo.Windows.Notifications
{
    /// <summary>
    /// 表示一个消息结果。
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
    public sealed class MessageResult : IEquatable<MessageResult>
    {
        private readonly int _id;

        /// <summary>
        /// 初始化 <see cref="MessageResult" /> 类的新实例。
        /// </summary>
        /// <param name="id">消息结果的标识符。</param>
        public MessageResult(int id)
        {
            _id = id;
        }


        /// <summary>
        /// 获取用于识别消息结果的标识符。
        /// </summary>
        public int Id
        {
            get => _id;
        }

        /// <summary>
        /// Equality uses Id only, so separate instances with the same Id compare equal, e.g. new
        /// MessageResult(1) equals Positive.
        /// </summary>
        public override bool Equals(object obj)
            => obj is MessageResult && Equals((MessageResult)obj);

        /// <summary>
        /// The hash is the Id, which matches Id-based equality.
        /// </summary>
        public override int GetHashCode() => _id;

        public bool Equals(MessageResult other)
            => !(other is null) && this.Id.Equals(other.Id);

        /// <summary>
        /// 第一个结果是否等于第二个结果？
        /// </summary>
        /// <param name="a">第一个结果。</param>
        /// <param name="b">第二个结果。</param>
        /// <returns>结果。</returns>
        public static bool operator ==(MessageResult a, MessageResult b)
        {
            // Covers the case where both are null, so null == null is true.
            if (ReferenceEquals(a, b))
                return true;

            // The casts to object avoid calling this operator again and recursing.
            if (((object)a == null) || ((object)b == null))
                return false;

            return a.Id == b.Id;
        }


        /// <summary>
        /// 第一个结果是否不等于第二个结果？
        /// </summary>
        /// <param name="a">第一个结果。</param>
        /// <param name="b">第二个结果。</param>
        /// <returns>结果。</returns>
        public static bool operator !=(MessageResult a, MessageResult b)
        {
            return !(a == b);
        }


        /// <summary>
        /// 将特定整数转换为的<see cref="MessageResult" />。
        /// </summary>
        /// <param name="id">整数。</param>
        /// <returns><see cref="MessageResult" />。</returns>
        public static implicit operator MessageResult(int id)
        {
            // Each conversion creates a new instance, e.g. 1 becomes a new object equal to
            // Positive but not the same reference.
            return new MessageResult(id);
        }


        /// <summary>
        /// 将特定的<see cref="MessageResult" />转换为整数。
        /// </summary>
        /// <param name="result">消息结果。</param>
        /// <returns>整数。</returns>
        public static explicit operator int(MessageResult result)
        {
            // Throws NullReferenceException if result is null.
            return result.Id;
        }

        /// <summary>
        /// 已取消。
        /// </summary>
        public static readonly MessageResult Canceled = new(0);

        /// <summary>
        /// 消极的。
        /// </summary>
        public static readonly MessageResult Negative = new(-1);

        /// <summary>
        /// 积极。
        /// </summary>
        public static readonly MessageResult Positive = new(1);
    }
}
