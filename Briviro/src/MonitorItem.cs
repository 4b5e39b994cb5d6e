/*
 * Record of one monitored service call, serialized with snake_case names; the timestamp is set to
 * local time on construction and can be overwritten through its setter.
 */
using System;
using System.Runtime.Serialization;

namespace Briviro
{
    [DataContract]
    public class MonitorItem
    {
        /// <summary>
        /// 监控类型
        /// </summary>
        [DataMember(Name = "monitor_type")]
        public string Type { get; set; }

        /// <summary>
        /// http方法
        /// </summary>
        [DataMember(Name = "http_method")]
        public string Method { get; set; }

        /// <summary>
        /// 状态码
        /// </summary>
        [DataMember(Name = "status_code")]
        public int Code { get; set; }

        /// <summary>
        /// 服务地址
        /// </summary>
        [DataMember(Name = "service_address")]
        public string Url { get; set; }
        /// <summary>
        /// 耗时
        /// </summary>
        [DataMember(Name = "time_cost")]
        public long Cost { get; set; }

        /// <summary>
        /// 请求时间 yyyy-MM-dd HH:mm:ss
        /// </summary>
        [DataMember(Name = "date_time")]
        public string Time { get; set; }

        /// <summary>
        /// Left null unless the caller sets it; Code likewise defaults to 0, and Cost to 0.
        /// </summary>
        [DataMember(Name = "error_message")]
        public string Message { get; set; }

        public MonitorItem()
        {
            Time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
