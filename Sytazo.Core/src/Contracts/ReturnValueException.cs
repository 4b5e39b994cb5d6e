using System;
using System.Runtime.Serialization;

namespace Sytazo.Contracts
{
    /// <summary>
    /// 当成员返回值不符合契约约束时，引发的异常。
    /// </summary>
    [Serializable]
    public class ReturnValueException : ContractException
    {
        /// <summary>
        /// 初始化 <see cref="ReturnValueException"/> 类的新实例。
        /// </summary>
        public ReturnValueException()
            : base("在获得成员的返回值时，返回值不符合契约约束。")
        {
        }

        /// <summary>
        /// 使用指定的错误信息初始化 <see cref="ReturnValueException"/> 类的新实例。
        /// </summary>
        /// <param name="message">描述错误的消息。</param>
        public ReturnValueException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// 使用指定的错误信息初始化 <see cref="ReturnValueException"/> 类的新实例。
        /// </summary>
        /// <param name="message">描述错误的消息。</param>
        /// <param name="memberName">导致异常的成员的名称</param>
        public ReturnValueException(string message, string memberName)
            : base(message)
        {
            // MemberName is set only by the overloads that take a member name. The other
            // constructors leave it null, so readers of the property must allow for null.
            this.MemberName = memberName;
        }

        /// <summary>
        /// 使用指定的错误信息和对作为此异常原因的内部异常的引用来初始化 
        /// <see cref="ReturnValueException"/> 类的新实例。
        /// </summary>
        /// <param name="message">解释异常原因的错误信息。</param>
        /// <param name="innerException">导致当前异常的异常。如果 innerException 参数不为空引用，则
        /// 在处理内部异常的 catch 块中引发当前异常。</param>
        public ReturnValueException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// 使用指定的错误信息和对作为此异常原因的内部异常的引用来初始化 
        /// <see cref="ReturnValueException"/> 类的新实例。
        /// </summary>
        /// <param name="message">解释异常原因的错误信息。</param>
        /// <param name="memberName">导致异常的成员的名称</param>
        /// <param name="innerException">导致当前异常的异常。如果 innerException 参数不为空引用，则
        /// 在处理内部异常的 catch 块中引发当前异常。</param>
        public ReturnValueException(string message, string memberName, Exception innerException)
            : base(message, innerException)
        {
            // Same rule as the two-argument overload. The inner exception is passed to the base
            // class and the member name is kept here.
            this.MemberName = memberName;
        }

        /// <summary>
        /// 使用序列化数据初始化 <see cref="ReturnValueException"/> 类的新实例。
        /// </summary>
        /// <param name="info">存有有关所引发异常的序列化对象数据的 System.Runtime.Serialization.SerializationInfo。</param>
        /// <param name="context">包含有关源或目标的上下文信息的
        /// System.Runtime.Serialization.StreamingContext。</param>
        protected ReturnValueException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// 获取导致异常的成员名称。
        /// </summary>
        public string MemberName { get; private set; }
    }
}
