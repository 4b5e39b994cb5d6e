/*
 * Contract for a disposable client pipe that connects to an ip and port, receives messages and
 * closes.
 */
using System;
namespace Sytazo.Pipe.Protocol
{
    public interface IMessageClient : IMessagePipe, IDisposable
    {
        string RemoteIp { get; }
        void Connect(string ip, int port);
        bool TryConnect(string ip, int port);
        void StartReceive();
        void Close();
    }
}
