/*
 * Accepts TCP connections on Port for every local IPv4 address. Start binds the listener and
 * launches an accept loop on the thread pool that wraps each accepted socket in a session and
 * raises OnSessionAccepted. Stop clears IsListened and stops the TcpListener, which makes the
 * pending accept throw and ends the loop quietly.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Sytazo.Pipe.Socket
{
    /// <summary>
    /// 在本机所有地址的端口上监听 TCP 连接，每接受一个连接触发一次 OnSessionAccepted
    /// </summary>
    public class AsyncSocketListener : ISocketListener
    {
        /// <summary>
        /// The latest started listener, kept so Stop can end it.
        /// </summary>
        private TcpListener _listener;

        public AsyncSocketListener(int port, int backlog)
        {
            Port = port;
            Backlog = backlog;
        }

        public int Port { get; private set; }

        /// <summary>
        /// Clearing this alone ends the loop only after the next connection arrives; Stop also
        /// unblocks the pending accept.
        /// </summary>
        public bool IsListened { get; set; }

        public int Backlog { get; private set; }

        public event EventHandler<SocketChannelSessionAcceptedEventArgs> OnSessionAccepted;

        public void Start()
        {
            var listener = new TcpListener(IPAddress.Any, Port);
            // Backlog limits how many connections may wait before being accepted.
            listener.Start(Backlog);
            _listener = listener;
            IsListened = true;
            Task.Run(() => AcceptAsync(listener));
        }

        /// <summary>
        /// A SocketException, such as a port already in use, yields false; other exceptions still
        /// propagate.
        /// </summary>
        public bool TryStart()
        {
            try
            {
                Start();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        private async Task AcceptAsync(TcpListener listener)
        {
            try
            {
                while (IsListened)
                {
                    var socket = await listener.AcceptSocketAsync().ConfigureAwait(false);
                    // The session is not started here, so a handler must call Start on it to
                    // receive data.
                    OnSessionAccepted?.Invoke(this, new SocketChannelSessionAcceptedEventArgs(new AsyncSocketSession(socket)));
                }
            }
            catch (ObjectDisposedException)
            {
                // Stop 关闭了监听
            }
            catch (SocketException)
            {
            }
        }

        /// <summary>
        /// Safe to call before Start, since _listener is then null.
        /// </summary>
        public void Stop()
        {
            IsListened = false;
            _listener?.Stop();
        }

        public void Close()
        {
            Stop();
            _listener = null;
        }
    }
}
