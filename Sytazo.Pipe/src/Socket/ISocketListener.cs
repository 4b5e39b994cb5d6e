using System;

namespace Sytazo.Pipe.Socket
{
    /// <summary>
    /// 监听端口数据包
    /// </summary>
    public interface ISocketListener
    {
        /// <summary>
        /// 监听的端口
        /// </summary>
        int Port { get; }

        /// <summary>
        /// 是否正在监听任务
        /// </summary>
        bool IsListened { get; set; }

        /// <summary>
        /// 队列长度
        /// </summary>
        int Backlog { get; }

        /// <summary>
        /// 开始监听
        /// </summary>
        void Start();

        /// <summary>
        /// 尝试开始监听
        /// </summary>
        /// <returns>是否正确监听，true表示正确监听</returns>
        bool TryStart();

        /// <summary>
        /// 停止监听
        /// </summary>
        void Stop();

        /// <summary>
        /// 关闭监听的端口并释放资源
        /// </summary>
        void Close();

        /// <summary>
        /// 当一个会话被接受的时候
        /// </summary>
        event EventHandler<SocketChannelSessionAcceptedEventArgs> OnSessionAccepted;
    }
}
