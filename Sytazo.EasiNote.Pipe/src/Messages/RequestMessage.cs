/*
 * Generic request with free-form parameters, forwarded to the target whiteboard.
 */
using Sytazo.Pipe.Protocol;

namespace Sytazo.EasiNote.Pipe.Messages
{
    [Message(MessageIds.Request)]
    public class RequestMessage : ParametersMessage
    {
    }
}
