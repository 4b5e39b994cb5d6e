using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Sytazo.Contracts
{
    /// <summary>
    /// 集合参数中的项不符合预期。
    /// </summary>
    [Serializable]
    public class ArgumentItemNullException : ArgumentException
    {
        /// <summary>
        /// 初始化 <see cref="ArgumentItemNullException"/> 类的新实例。
        /// </summary>
        public ArgumentItemNullException()
            : base("集合参数中有一项或多项为 null。")
        {
        }

        /// <summary>
        /// 初始化 <see cref="ArgumentItemNullException"/> 类的新实例。
        /// </summary>
        /// <param name="paramName">导致当前异常的参数名。</param>
        public ArgumentItemNullException(string paramName)
            : base("集合参数中有一项或多项为 null，参数名是 " + paramName + "。", paramName)
        {
        }

        /// <summary>
        /// 初始化 <see cref="ArgumentItemNullException"/> 类的新实例。
        /// </summary>
        /// <param name="paramName">导致当前异常的参数名。</param>
        /// <param name="message">描述错误的消息。</param>
        public ArgumentItemNullException(string paramName, string message)
            : base(message, paramName)
        {
        }

        /// <summary>
        /// 初始化 <see cref="ArgumentItemNullException"/> 类的新实例。
        /// </summary>
        public ArgumentItemNullException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// 初始化 <see cref="ArgumentItemNullException"/> 类的新实例。
        /// </summary>
        protected ArgumentItemNullException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {

        }
    }
}
