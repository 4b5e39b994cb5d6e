/*
 * Gives a MessageClient a session id, which is a new GUID by default. A server can attach an
 * accepted socket later through SetSession.
 */
namespace Sytazo.EasiNote.Pipe.Core
{
    using Sytazo.Pipe.Protocol;
    using Sytazo.Pipe.Socket;
    using System;

    public class MessageSession : MessageClient, IMessageSession
    {
        public string SessionId { get; set; }
        /// <summary>
        /// Unlike the base class, this returns an empty string when no socket is attached, and
        /// RemotePort returns -1.
        /// </summary>
        public string RemoteIp => this.SocketClient != null ? this.SocketClient.RemoteIp : string.Empty;
        public int RemotePort => this.SocketClient != null ? this.SocketClient.RemotePort : -1;

        public MessageSession()
            : this(Guid.NewGuid().ToString())
        {
        }

        public MessageSession(string id)
        {
            // The implicit base() call still creates a default AsyncSocketClient, which SetSession
            // later replaces.
            this.SessionId = id;
        }

        public void SetSession(ISocketClient session)
        {
            // StartReceive subscribes to whichever socket is current, so call it after SetSession.
            this.SocketClient = session;
        }
    }
}
