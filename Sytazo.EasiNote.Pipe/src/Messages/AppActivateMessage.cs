/*
 * Empty JSON-body notice that the sending app came to the front.
 */
using System.Runtime.Serialization;
using Sytazo.Pipe.Protocol;

namespace Sytazo.EasiNote.Pipe.Messages
{
    [Message(MessageIds.AppActivate)]
    [DataContract]
    public class AppActivateMessage : JsonBodyMessage
    {
    }
}
