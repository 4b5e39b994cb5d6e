/*
 * Defines an abstract base for the library's exceptions and an aggregate variant that carries
 * several inner exceptions in an array. The sequence constructor turns its input into an array and
 * forwards to the private constructor, leaving the standard InnerException null. The params
 * constructor stores a lead exception both as InnerException and as element 0 of the array.
 * ToString appends the text of every stored exception after the base text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Linq;

namespace Sytazo.Paint
{
    /// <summary>
    /// Paint异常基类。
    /// </summary>
	public abstract class PaintException : Exception
	{
        /// <summary>
        /// Paint异常基类。
        /// </summary>
        protected PaintException()
        {
        }

        /// <summary>初始化Paint异常类的新实例。</summary>
        /// <param name="message">描述错误的消息。</param>
        protected PaintException(string message) : base(message)
        {
        }

        /// <summary>初始化Paint异常类的新实例。</summary>
        /// <param name="message">描述错误的消息。</param>
        /// <param name="innerException">导致当前异常的异常。</param>
        protected PaintException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// 表示包装一个或多个容器异常时发生的错误。
    /// </summary>
    public class PaintAggregateException:PaintException
    {
        /// <summary>创建Paint异常。</summary>
        /// <param name="message">描述错误的消息。</param>
        /// <param name="innerExceptions">导致当前异常的异常。</param>
        /// <exception cref="ArgumentNullException">参数<paramref name="message"/>为null;或<paramref name="innerExceptions"/>为null。</exception>
        public PaintAggregateException([NotNull] string message, [NotNull] IEnumerable<Exception> innerExceptions)
            : this(message, innerExceptions as Exception[] ?? innerExceptions.ToArray())
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            if (innerExceptions == null)
            {
                throw new ArgumentNullException(nameof(innerExceptions));
            }
        }

        /// <summary>创建Paint异常。</summary>
        /// <param name="message">描述错误的消息。</param>
        /// <param name="innerException">导致当前异常的异常。</param>
        /// <param name="innerExceptions">导致当前异常的异常。</param>
        /// <exception cref="ArgumentNullException">参数<paramref name="message"/>为null;或<paramref name="innerException"/>为null;或<paramref name="innerExceptions"/>为null。</exception>
        public PaintAggregateException
            ([NotNull] string message, [NotNull] Exception innerException, [NotNull] params Exception[] innerExceptions)
            : base(message, innerException)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            if (innerException == null)
            {
                throw new ArgumentNullException(nameof(innerException));
            }

            if (innerExceptions == null)
            {
                throw new ArgumentNullException(nameof(innerExceptions));
            }

            // One slot more than the params array: with innerException A and params B, C the array
            // becomes [A, B, C].
            InnerExceptions = new Exception[innerExceptions.Length + 1];
            InnerExceptions[0] = innerException;
            // Copies each params entry to the index after its own, keeping slot 0 for the lead
            // exception.
            innerExceptions.ForEach((e, i) => InnerExceptions[i + 1] = e);
        }

        /// <summary>创建Paint异常。</summary>
        /// <param name="message">描述错误的消息。</param>
        /// <param name="innerExceptions">内部异常集合。</param>
        private PaintAggregateException([NotNull] string message, [NotNull] params Exception[] innerExceptions)
            : base(message)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            if (innerExceptions == null)
            {
                throw new ArgumentNullException(nameof(innerExceptions));
            }

            // Stores the given array without copying, so an array passed in through the sequence
            // constructor is shared with the caller.
            InnerExceptions = innerExceptions;
        }

        /// <summary>
        /// 获取导致当前异常的内部异常集合。
        /// </summary>
        public Exception[] InnerExceptions { get; }

        /// <summary>
        /// 创建并返回表示当前异常的其他异常。
        /// </summary>
        public override string ToString()
        {
            // The heading is singular or plural by count: one exception gives "The inner exception
            // is:", two give "The inner exceptions are:"; entries are separated by a blank line.
            return $"{base.ToString()}{Environment.NewLine}{Environment.NewLine}The inner exception"
                   + $"{(InnerExceptions.Length > 1 ? "s are" : " is")}:{Environment.NewLine}{Environment.NewLine}"
                   + $"{string.Join(Environment.NewLine + Environment.NewLine, InnerExceptions.Select(e => e.ToString()))}";
        }
    }
}
