using System;

namespace Sytazo.Pipe
{
    /// <summary>
    /// 数据读写通道
    /// </summary>
    public interface IBytePipe
    {
        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="data">数据</param>
        /// <param name="id">数据会话SessionId</param>
        void Send(byte[] data, string id);

        /// <summary>
        /// 发送数据给所有客户端
        /// </summary>
        /// <param name="data">数据</param>
        void SendToAll(byte[] data);

        /// <summary>
        /// 接收到数据事件
        /// </summary>
        event EventHandler<BytePipeEventArgs> Received;
    }
}
