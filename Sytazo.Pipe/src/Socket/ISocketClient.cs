using System;
using System.Net;

namespace Sytazo.Pipe.Socket
{
    /// <summary>
    ///  Socket客户端
    /// </summary>
    public interface ISocketClient
    {
        /// <summary>
        /// 远程设备IP地址
        /// </summary>
        string RemoteIp { get; }

        /// <summary>
        /// 远程设备端口
        /// </summary>
        int RemotePort { get; }

        /// <summary>
        /// 连接到IP地址
        /// </summary>
        /// <param name="remoteIp">远程IP</param>
        /// <param name="remotePort">远程端口</param>
        void Connect(IPAddress remoteIp, int remotePort);

        /// <summary>
        /// 尝试连接到IP地址
        /// </summary>
        /// <param name="remoteIp">远程IP</param>
        /// <param name="remotePort">远程端口</param>
        /// <returns>结果</returns>
        bool TryConnect(IPAddress remoteIp, int remotePort);

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="data">数据</param>
        void SendData(byte[] data);

        /// <summary>
        /// 同步发送数据
        /// </summary>
        /// <param name="data">数据</param>
        bool SendDataSync(byte[] data);

        /// <summary>
        /// 尝试发送数据
        /// </summary>
        /// <param name="data">数据</param>
        /// <returns>结果</returns>
        bool TrySendData(byte[] data);

        /// <summary>
        /// 开始客户端
        /// </summary>
        void Start();

        /// <summary>
        /// 关闭客户端
        /// </summary>
        void Close();

        /// <summary>
        /// 接收到数据回调
        /// </summary>
        event EventHandler<SocketClientDataReceivedEventArgs> OnDataReceived;

        /// <summary>
        /// 连接出错通知
        /// </summary>
        event EventHandler<SocketClientErrorEventArgs> OnErrorHandle;

        /// <summary>
        /// 当前会话已经关闭触发
        /// </summary>
        event EventHandler OnClosed;
    }
}
