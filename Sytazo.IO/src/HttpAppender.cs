/*
 * Holds a URL and a debug flag as plain settable properties with no other behavior; the class and
 * both properties are marked obsolete and hidden from editor completion.
 */
using System;

namespace Sytazo.IO
{
    /// <summary>
    /// Http 日志监控器
    /// </summary>
    [Obsolete($"当前 {HTTP_URL} 已停止维护，请更换使用 Sytazo.DotNet.DataCollection 库代替，此类毫无作用")]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class HttpAppender
    {
        /// <summary>
        /// The constant supplies the default Url and is interpolated into every Obsolete message,
        /// so changing it changes those warnings too.
        /// </summary>
        const string HTTP_URL = "http://logs-dev.example:8888/add";

        private string _url = HTTP_URL;

        /// <summary>
        /// <para>Http 地址</para>
        /// <para>最终 POST 日志的地址</para>
        /// </summary>
        [Obsolete($"当前 {HTTP_URL} 已停止维护，请更换使用 Sytazo.DotNet.DataCollection 库代替，此类毫无作用")]
        public string Url { get => _url; set => _url = value; }

        private bool _isDebug = false;
        /// <summary>
        /// <para>Debug 模式</para>
        /// <para>如果是调试模式的发包，则不会发送到生产环境，而会发送到测试环境的 Http 服务器</para>
        /// <para>而读日志模块会从所有服务器读取日志</para>
        /// </summary>
        [Obsolete($"当前 {HTTP_URL} 已停止维护，请更换使用 Sytazo.DotNet.DataCollection 库代替，此类毫无作用")]
        public bool IsDebug { get => _isDebug; set => _isDebug = value; }
    }
}
