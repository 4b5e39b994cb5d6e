/*
 * Wraps one TCP socket, either opened by Connect or handed in for a connection the listener
 * accepted. Start launches a receive loop on the thread pool, and that loop raises OnDataReceived
 * once per read. When the peer closes or an error occurs, the loop calls Close. Sends are
 * serialized by a lock and report failure through OnErrorHandle and a false result instead of
 * throwing. The _closed flag, shared by the loop and Close, makes Close run once per connection
 * and keeps errors caused by a local close from being reported.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Sytazo.Pipe.Socket
{
    /// <summary>
    /// TCP 客户端：Start 之后在后台按顺序接收数据，每次读到的字节通过 OnDataReceived 送出；
    /// 发送加锁按调用顺序写入，出错时触发 OnErrorHandle
    /// </summary>
    public class AsyncSocketClient : ISocketClient
    {
        /// <summary>
        /// The size of the receive buffer, so a single read delivers at most this many bytes.
        /// </summary>
        private readonly int _bufferSize;
        /// <summary>
        /// Serializes sends so the bytes of concurrent calls do not interleave.
        /// </summary>
        private readonly object _sendLocker = new object();
        private System.Net.Sockets.Socket _socket;
        private IPEndPoint _remoteEndPoint;
        /// <summary>
        /// 0 while open and 1 once closed; Close flips it atomically.
        /// </summary>
        private int _closed;

        public AsyncSocketClient(int bufferSize)
        {
            _bufferSize = bufferSize;
        }

        /// <summary>
        /// Used for accepted sockets; the remote endpoint is captured once here.
        /// </summary>
        internal AsyncSocketClient(System.Net.Sockets.Socket socket, int bufferSize) : this(bufferSize)
        {
            _socket = socket;
            _remoteEndPoint = socket.RemoteEndPoint as IPEndPoint;
        }

        /// <summary>
        /// Empty before any connection, as RemotePort is -1.
        /// </summary>
        public string RemoteIp => _remoteEndPoint?.Address.ToString() ?? string.Empty;

        public int RemotePort => _remoteEndPoint?.Port ?? -1;

        public event EventHandler<SocketClientDataReceivedEventArgs> OnDataReceived;

        public event EventHandler<SocketClientErrorEventArgs> OnErrorHandle;

        public event EventHandler OnClosed;

        public void Connect(IPAddress remoteIp, int remotePort)
        {
            var socket = new System.Net.Sockets.Socket(remoteIp.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            socket.Connect(remoteIp, remotePort);
            _socket = socket;
            _remoteEndPoint = new IPEndPoint(remoteIp, remotePort);
            // Resetting the flag lets Close run again for this new connection.
            _closed = 0;
        }

        public bool TryConnect(IPAddress remoteIp, int remotePort)
        {
            try
            {
                Connect(remoteIp, remotePort);
                return true;
            }
            catch (Exception e)
            {
                OnErrorHandle?.Invoke(this, new SocketClientErrorEventArgs(e));
                return false;
            }
        }

        public void SendData(byte[] data)
        {
            SendDataSync(data);
        }

        /// <summary>
        /// Any exception, including a send before any connection exists, raises OnErrorHandle and
        /// yields false.
        /// </summary>
        public bool SendDataSync(byte[] data)
        {
            try
            {
                lock (_sendLocker)
                {
                    _socket.Send(data);
                }
                return true;
            }
            catch (Exception e)
            {
                OnErrorHandle?.Invoke(this, new SocketClientErrorEventArgs(e));
                return false;
            }
        }

        public bool TrySendData(byte[] data)
        {
            return SendDataSync(data);
        }

        public void Start()
        {
            // Takes whatever _socket is at call time; each call starts another receive loop on it.
            Task.Run(() => ReceiveAsync(_socket));
        }

        private async Task ReceiveAsync(System.Net.Sockets.Socket socket)
        {
            var buffer = new byte[_bufferSize];
            try
            {
                int count;
                // A read of 0 bytes means the peer closed its side, which ends the loop.
                while ((count = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), SocketFlags.None)
                           .ConfigureAwait(false)) > 0)
                {
                    // Copies the bytes out because the buffer is reused by the next read.
                    var data = new byte[count];
                    Buffer.BlockCopy(buffer, 0, data, 0, count);
                    // Handlers run on the receive thread, so the next read waits until they
                    // return.
                    OnDataReceived?.Invoke(this, new SocketClientDataReceivedEventArgs(data));
                }
            }
            catch (Exception e)
            {
                // 自己关闭时的异常不是错误
                if (_closed == 0)
                    OnErrorHandle?.Invoke(this, new SocketClientErrorEventArgs(e));
            }
            // Reached after both a graceful end and an error, so OnClosed follows either.
            Close();
        }

        public void Close()
        {
            // Only the first caller goes on; later calls, such as the loop's own after a local
            // Close, return at once.
            if (Interlocked.Exchange(ref _closed, 1) == 1)
                return;

            try
            {
                // Shutdown fails on a socket already disconnected or disposed; those errors are
                // ignored so the socket is still closed.
                _socket?.Shutdown(SocketShutdown.Both);
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            _socket?.Close();
            OnClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
