/*
 * Session that records which app it is and its identifier, both set at handshake.
 */
using Sytazo.EasiNote.Pipe.Core;

namespace Sytazo.EasiNote.Pipe
{
    public class ActionMessageSession : MessageSession
    {
        public AppFlag AppFlag { get; set; }

        public string Identifier { get; set; }
    }
}
