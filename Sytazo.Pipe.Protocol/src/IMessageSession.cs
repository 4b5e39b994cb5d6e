namespace Sytazo.Pipe.Protocol
{
    /// <summary>
    /// Marker of a connected peer as the server sees it; handlers are given it.
    /// </summary>
    public interface IMessageSession
    {
    }
}
