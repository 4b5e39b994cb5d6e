/*
 * Delivery modes with implicit values 0, 1 and 2; Default is zero, so an unset field reads as
 * Default.
 */
namespace Sytazo.Pipe.Protocol
{
    public enum MessageMode
    {
        Default,
        PeerToAll,
        PeerToPeerOrMulti
    }
}
