/*
 * Wraps one socket client and moves typed messages over it in both directions. Outgoing messages
 * are turned into bytes by the injected parser and framed by BytesBuilder before going to the
 * socket. Incoming socket data goes through a MessageReader into entities, and each entity is
 * parsed back into a message and raised through Received. SetParser must be called before any send
 * or receive, because the parser is null until then. The expected order is to connect, call
 * StartReceive, and later call Close or Dispose.
 */
namespace Sytazo.EasiNote.Pipe.Core
{
    using Sytazo.Pipe.Protocol;
    using Sytazo.Pipe.Socket;
    using System;
    using System.Collections.Generic;
    using System.Net;

    public class MessageClient : IMessageClient, IMessagePipe, IDisposable
    {
        /// <summary>
        /// Buffer size in bytes handed to the AsyncSocketClient that the parameterless constructor
        /// creates.
        /// </summary>
        private const int DefaultBufferSize = 32768;
        /// <summary>
        /// Not readonly because SetParser can replace it at any time; both packing and HandleData
        /// read it.
        /// </summary>
        private IMessageParser _messageParser;
        private readonly IMessageReader _messageReader;

        protected ISocketClient SocketClient { get; set; }
        public event EventHandler<MessageEventArgs> Received;
        /// <summary>
        /// Falls back to the loopback address when no socket is attached.
        /// </summary>
        public string RemoteIp => SocketClient != null ? SocketClient.RemoteIp : "127.0.0.1";
        public bool IsConnected { get; set; }

        public MessageClient()
            : this(new AsyncSocketClient(DefaultBufferSize))
        {
        }

        public MessageClient(ISocketClient client)
        {
            this.SocketClient = client;
            this._messageReader = new MessageReader();
            this.IsConnected = false;
        }

        public void SetParser(IMessageParser parser)
        {
            this._messageParser = parser;
        }

        public void Connect(string ip, int port)
        {
            // TryConnect already stores the result, so IsConnected is false whenever this throws.
            this.IsConnected = this.TryConnect(ip, port);
            if (!this.IsConnected)
            {
                throw new InvalidOperationException("Unable to connect to " + ip + ":" + port);
            }
        }

        public bool TryConnect(string ip, int port)
        {
            // IPAddress.Parse throws FormatException on a malformed address string before any
            // connection attempt.
            this.IsConnected = this.SocketClient.TryConnect(System.Net.IPAddress.Parse(ip), port);
            return this.IsConnected;
        }

        public void StartReceive()
        {
            // Removing the handler first keeps repeated StartReceive calls from attaching
            // HandleData twice, which would raise Received twice per message.
            this.SocketClient.OnDataReceived -= this.HandleData;
            this.SocketClient.OnDataReceived += this.HandleData;
            this.SocketClient.Start();
        }

        public void Close()
        {
            this.SocketClient.OnDataReceived -= this.HandleData;
            this.SocketClient.Close();
        }

        public void Dispose()
        {
            this.Close();
        }

        public bool TrySendDataSync(byte[] data)
        {
            // Returns false without touching the socket when not connected.
            return this.IsConnected && this.SocketClient.SendDataSync(data);
        }

        public void TrySend(IMessage message)
        {
            byte[] messageData = this.PackMessageData(message);
            // Unlike TrySendDataSync, this does not check IsConnected.
            this.SocketClient.TrySendData(messageData);
        }

        public void SendSync(IMessage message, string id)
        {
            byte[] messageData = this.PackMessageData(message);
            this.SocketClient.SendDataSync(messageData);
        }

        public void Send(IMessage message, string id)
        {
            byte[] messageData = this.PackMessageData(message);
            this.SocketClient.TrySendData(messageData);
        }

        public void Send(IEnumerable<IMessage> messages, string id)
        {
            foreach (var message in messages)
            {
                this.Send(message, id);
            }
        }

        public void Send(IMessage message, IEnumerable<string> ids)
        {
            // A null id list sends nothing. Otherwise the message is packed and sent once per id,
            // so three ids put three copies on the socket.
            if(ids == null)
            {
                return;
            }
            foreach (string id in ids)
            {
                this.Send(message, id);
            }
        }

        public void SendToAll(IMessage message)
        {
            byte[] messageData = this.PackMessageData(message);
            this.SocketClient.SendData(messageData);
        }

        private byte[] PackMessageData(IMessage message)
        {
            byte[] data = this._messageParser.ParseData(message);
            BytesBuilder builder = new BytesBuilder();
            // The parser output is wrapped by AppendWithLength, so the wire carries this framed
            // buffer rather than the raw parser bytes.
            builder.AppendWithLength(data);
            return builder.ToBytes();
        }

        private void HandleData(object sender, SocketClientDataReceivedEventArgs e)
        {
            IList<IMessageEntity> messageEntities = this._messageReader.Read(e.Data);
            // A null result from the reader ends handling of this chunk.
            if (messageEntities == null)
            {
                return;
            }
            foreach (IMessageEntity mess in messageEntities)
            {
                IMessage message = this._messageParser.ParseMessage(mess.MessageData);
                // Entities that the parser turns into null are dropped without an event.
                if (message != null)
                {
                    // Copying the delegate to a local keeps a handler that unsubscribes between
                    // the check and the call from causing a null invocation.
                    EventHandler<MessageEventArgs> received = this.Received;
                    if (received != null)
                    {
                        // The socket event's sender is passed on, and the id is always empty.
                        received(sender, new MessageEventArgs(string.Empty, message));
                    }
                }
            }
        }
    }
}
