using System.Runtime.Serialization;

namespace Briviro
{
    [DataContract]
    public class BasicResponse
    {
        /// <summary>
        /// 参数为 success 或者 fail 字符串
        /// </summary>
        [DataMember(Order = 0, Name = "code")]
        public string Code { get; set; }

        /// <summary>
        /// success 表示成功, 其他表示说明的错误原因
        /// </summary>
        [DataMember(IsRequired = true, Order = 1, Name = "message")]
        public string Message { get; set; }

        /// <summary>
        /// 根据 message == success 判断成功与否
        /// </summary>
        public bool Success
        {
            // The comparison is exact and case-sensitive; only the message field counts, and the
            // code is ignored.
            get { return !string.IsNullOrEmpty(Message) && Message.Equals("success"); }
        }
    }
}
