namespace Sytazo.Pipe.Protocol
{
    /// <summary>
    /// A connected peer as the server sees it.
    /// </summary>
    public interface IMessageSession
    {
        string SessionId { get; set; }

        string RemoteIp { get; }

        int RemotePort { get; }
    }
}
