/*
 * Client end of the message pipe. Outgoing messages are turned into bytes by the parser, prefixed
 * with their length, and sent over the socket client. Incoming bytes go through MessageReader into
 * entities, each entity is parsed back into a message, and the message is raised as Received.
 * SetParser must be called before sending or receiving, because both paths use the parser without
 * a null check.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Sytazo.Pipe.Socket;

namespace Sytazo.Pipe.Protocol
{
    internal class MessageClient : IMessageClient
    {
        /// <summary>
        /// Buffer size given to the default AsyncSocketClient.
        /// </summary>
        private const int DefaultBufferSize = 32768;

        private IMessageParser _messageParser;
        private readonly IMessageReader _messageReader;
        public event EventHandler<MessageEventArgs> Received;
        /// <summary>
        /// Falls back to the loopback address when no socket client is set.
        /// </summary>
        public string RemoteIp => SocketClient != null ? SocketClient.RemoteIp : "127.0.0.1";
        public int Port { get; private set; }
        public bool IsConnected { get; set; }
        internal ISocketClient SocketClient { get; set; }

        public MessageClient() : this(new AsyncSocketClient(DefaultBufferSize)) { }

        public MessageClient(ISocketClient client)
        {
            _messageReader = new MessageReader();
            IsConnected = false;
            SocketClient = client;
        }

        public void SetParser(IMessageParser parser)
        {
            _messageParser = parser;
        }

        public void Connect(string ip, int port)
        {
            // Port is recorded even when the connection fails, and then the exception is thrown.
            IsConnected = TryConnect(ip, port);
            Port = port;
            if (!IsConnected)
            {
                throw new InvalidOperationException("Unable to connect to " + ip + ":" + port);
            }
        }

        public bool TryConnect(string ip, int port)
        {
            // IPAddress.Parse throws on a string that is not an IP address, so host names are not
            // accepted.
            IsConnected = SocketClient.TryConnect(IPAddress.Parse(ip), port);
            Port = port;
            return IsConnected;
        }

        public void StartReceive()
        {
            // Removing the handler before adding it keeps repeated StartReceive calls from
            // delivering each message twice.
            SocketClient.OnDataReceived -= HandleData;
            SocketClient.OnDataReceived += HandleData;
            SocketClient.Start();
        }

        public void Close()
        {
            // Unsubscribing first stops data that arrives during shutdown from reaching
            // HandleData.
            SocketClient.OnDataReceived -= HandleData;
            SocketClient.Close();
        }

        public void Dispose()
        {
            Close();
        }

        public bool TrySendDataSync(byte[] data)
        {
            // Nothing is sent while disconnected; the method then returns false.
            return IsConnected && SocketClient.SendDataSync(data);
        }

        public bool TrySend(IMessage message)
        {
            // The message is packed before the connection check, so the parser runs even when
            // nothing is sent.
            var data = PackMessageData(message);
            return IsConnected && SocketClient.TrySendData(data);
        }

        public void Send(IMessage message, string id)
        {
            // Every Send overload forwards to TrySend, which sends to the one connected peer.
            TrySend(message);
        }

        public void Send(IEnumerable<IMessage> messages, string id)
        {
            foreach (var message in messages)
            {
                TrySend(message);
            }
        }

        public void Send(IMessage message, IEnumerable<string> ids)
        {
            TrySend(message);
        }

        public void SendToAll(IMessage message)
        {
            TrySend(message);
        }

        private byte[] PackMessageData(IMessage message)
        {
            var data = _messageParser.ParseData(message);

            var builder = new BytesBuilder();
            // The length prefix lets the receiving reader find where each message ends in the byte
            // stream.
            builder.AppendWithLength(data);

            return builder.ToBytes();
        }

        private void HandleData(object sender, SocketClientDataReceivedEventArgs e)
        {
            var entities = _messageReader.Read(e.Data);
            // A null result means there is nothing to deliver for this chunk of data.
            if (entities == null) return;
            foreach (var entity in entities)
            {
                var message = _messageParser.ParseMessage(entity.MessageData);
                // Entities that the parser turns into null are skipped without raising an event.
                if (message != null)
                {
                    // The id is always empty, and the sender is the socket client that raised the
                    // data event.
                    Received?.Invoke(sender, new MessageEventArgs(string.Empty, message));
                }
            }
        }
    }
}
