/*
 * Reply whose Code in slot 0 is 0 when there is no whiteboard target and 1 when the command was
 * forwarded.
 */
using Sytazo.Pipe.Protocol;

namespace Sytazo.EasiNote.Pipe.Messages
{
    [Message(MessageIds.Response)]
    public class ResponseMessage : ParametersMessage
    {
        public string Code
        {
            get { return GetParameter(0); }
            set { SetParameter(value, 0); }
        }
    }
}
