/*
 * One connection accepted by the listener, given a fresh random GUID as its id and reading with
 * the socket's own receive buffer size.
 */
using System;

namespace Sytazo.Pipe.Socket
{
    /// <summary>
    /// 监听器接受的一个连接
    /// </summary>
    internal class AsyncSocketSession : AsyncSocketClient, ISocketSession
    {
        public string SessionId { get; set; }

        public AsyncSocketSession(System.Net.Sockets.Socket socket)
            : base(socket, socket.ReceiveBufferSize)
        {
            SessionId = Guid.NewGuid().ToString();
        }
    }
}
