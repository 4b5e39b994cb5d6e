/*
 * Event payloads for sockets: the bytes of one read, the exception behind an error, and a session
 * the listener accepted.
 */
using System;

namespace Sytazo.Pipe.Socket
{
    /// <summary>
    /// 接收到数据事件参数：Data 为本次读到的字节
    /// </summary>
    public class SocketClientDataReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// A fresh array sized to exactly the bytes of one read.
        /// </summary>
        public byte[] Data { get; private set; }

        public SocketClientDataReceivedEventArgs(byte[] data)
        {
            Data = data;
        }
    }

    /// <summary>
    /// 连接出错事件参数
    /// </summary>
    public class SocketClientErrorEventArgs : EventArgs
    {
        /// <summary>
        /// The exception caught during a connect, send or receive.
        /// </summary>
        public Exception Exception { get; private set; }

        public SocketClientErrorEventArgs(Exception exception)
        {
            Exception = exception;
        }
    }

    /// <summary>
    /// 监听器接受了一个会话
    /// </summary>
    public class SocketChannelSessionAcceptedEventArgs : EventArgs
    {
        public ISocketSession Session { get; private set; }

        public SocketChannelSessionAcceptedEventArgs(ISocketSession session)
        {
            Session = session;
        }
    }
}
