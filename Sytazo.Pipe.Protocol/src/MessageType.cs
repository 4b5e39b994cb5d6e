/*
 * Message categories with implicit values 0 through 4; Default is zero, so an unset field reads as
 * Default.
 */
namespace Sytazo.Pipe.Protocol
{
    public enum MessageType
    {
        Default,

        BoardElement,
        BoardOperate,

        Specific,

        SimulateEvent
    }
}
