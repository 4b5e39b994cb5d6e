/*
 * Handshake whose first parameter is the app name, matched case-insensitively against AppFlag by
 * its handler.
 */
using Sytazo.Pipe.Protocol;

namespace Sytazo.EasiNote.Pipe.Messages
{
    [Message(MessageIds.AppHandshake)]
    public class AppHandshakeMessage : ParametersMessage
    {
        public string AppName
        {
            get { return GetParameter(0); }
            set { SetParameter(value, 0); }
        }
    }
}
