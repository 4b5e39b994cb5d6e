using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Sytazo.Contracts
{
    /// <summary>
    /// 当方法的调用的外部环境不符合预期时，引发的异常。
    /// </summary>
    [Serializable]
    public class ContractException : Exception
    {
        /// <summary>
        /// 初始化 <see cref="ContractException"/> 类的新实例。
        /// </summary>
        public ContractException()
            : this("没有按照契约来使用相关的应用程序编程接口。")
        {

        }

        /// <summary>
        /// 初始化 <see cref="ContractException"/> 类的新实例。
        /// </summary>
        public ContractException(string message)
            : base(message)
        {

        }

        /// <summary>
        /// 初始化 <see cref="ContractException"/> 类的新实例。
        /// </summary>
        public ContractException(string message, System.Exception innerException)
            : base(message, innerException)
        {

        }

        /// <summary>
        /// 初始化 <see cref="ContractException"/> 类的新实例。
        /// </summary>
        protected ContractException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {

        }
    }

    /// <summary>
    /// 实例尚未初始化时引发的契约异常。
    /// </summary>
    [Serializable]
    public class InstanceNotReadyException : ContractException
    {
        /// <summary>
        /// 初始化 <see cref="InstanceNotReadyException"/> 类的新实例。
        /// </summary>
        public InstanceNotReadyException()
            : base()
        {

        }

        /// <summary>
        /// 初始化 <see cref="InstanceNotReadyException"/> 类的新实例。
        /// </summary>
        public InstanceNotReadyException(string message)
            : base(message)
        {

        }

        /// <summary>
        /// 初始化 <see cref="InstanceNotReadyException"/> 类的新实例。
        /// </summary>
        public InstanceNotReadyException(string message, System.Exception innerException)
            : base(message, innerException)
        {

        }

        /// <summary>
        /// 初始化 <see cref="InstanceNotReadyException"/> 类的新实例。
        /// </summary>
        protected InstanceNotReadyException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {

        }
    }

    /// <summary>
    /// 类型的成员呈现 null 值时引发的异常。
    /// </summary>
    [Serializable]
    public class MemberNullException : InstanceNotReadyException
    {
        /// <summary>
        /// 获取当前异常引发对应的成员的名称。
        /// </summary>
        public string MemberName { get; }

        /// <summary>
        /// 初始化 <see cref="MemberNullException"/> 类的新实例。
        /// </summary>
        public MemberNullException()
            : base("因为类型成员尚未初始化（为 null），此方法目前不可被调用。")
        {
        }

        /// <summary>
        /// 初始化 <see cref="MemberNullException"/> 类的新实例。
        /// </summary>
        /// <param name="memberName">引发异常的成员的名称。</param>
        public MemberNullException(string memberName)
            : base("因为类型成员尚未初始化（为 null），此方法目前不可被调用。成员名称是：" + memberName + "。")
        {
            // Only the constructors that take memberName assign MemberName; after any other
            // constructor it is null. The type derives from InstanceNotReadyException and
            // ContractException, so handlers for either also catch it.
            this.MemberName = memberName;
        }

        /// <summary>
        /// 初始化 <see cref="MemberNullException"/> 类的新实例。
        /// </summary>
        public MemberNullException(string message, System.Exception innerException)
            : base(message, innerException)
        {

        }

        /// <summary>
        /// 初始化 <see cref="MemberNullException"/> 类的新实例。
        /// </summary>
        public MemberNullException(string memberName, string message)
            : base(message)
        {
            // memberName comes first here, unlike the (message, innerException) overload. The
            // message is used as given, without memberName appended.
            this.MemberName = memberName;
        }

        /// <summary>
        /// 初始化 <see cref="MemberNullException"/> 类的新实例。
        /// </summary>
        protected MemberNullException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }


    /// <summary>
    /// 类型的成员的返回值为 <see langword="null"/>，但是返回 <see langword="null"/> 值是不符合契约约束的情形下引发的异常。
    /// </summary>
    [Serializable]
    public class ReturnNullException : ReturnValueException
    {
        /// <summary>
        /// 初始化 <see cref="ReturnNullException"/> 类的新实例。
        /// </summary>
        public ReturnNullException()
            : base("成员的返回值为 null，但 null 返回值不符合契约约束。")
        {
        }

        /// <summary>
        /// 初始化 <see cref="ReturnNullException"/> 类的新实例。
        /// </summary>
        public ReturnNullException(string memberName)
            : base("成员的返回值为 null，但 null 返回值不符合契约约束。成员名称是：" + memberName + "。", memberName)
        {
        }

        /// <summary>
        /// 初始化 <see cref="ReturnNullException"/> 类的新实例。
        /// </summary>
        public ReturnNullException(string message, System.Exception innerException)
            : base(message, innerException)
        {

        }

        /// <summary>
        /// 初始化 <see cref="ReturnNullException"/> 类的新实例。
        /// </summary>
        public ReturnNullException(string memberName, string message)
            : base(message, memberName)
        {
        }

        /// <summary>
        /// 初始化 <see cref="ReturnNullException"/> 类的新实例。
        /// </summary>
        protected ReturnNullException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }

}
