/*
 * A BasicMessageClient that also carries a SessionId and exposes its socket's remote endpoint. By
 * default the id is a new GUID string; without a socket, RemoteIp is empty and RemotePort is -1.
 */
using System;
using Sytazo.Pipe.Socket;

namespace Sytazo.Pipe.Protocol
{
    public class BasicMessageSession : BasicMessageClient, IMessageSession
    {
        public string SessionId { get; set; }

        public string RemoteIp => SocketClient != null ? SocketClient.RemoteIp : String.Empty;

        public int RemotePort => SocketClient?.RemotePort ?? -1;

        public BasicMessageSession() : this(Guid.NewGuid().ToString()) { }

        public BasicMessageSession(string id)
        {
            SessionId = id;
        }

        public void SetSession(ISocketClient session)
        {
            SocketClient = session;
        }
    }
}
