/*
 * Empty JSON-body notice that clears the foreground app on the server.
 */
using System.Runtime.Serialization;
using Sytazo.Pipe.Protocol;

namespace Sytazo.EasiNote.Pipe.Messages
{
    [Message(MessageIds.AppDeactivate)]
    [DataContract]
    public class AppDeactivateMessage : JsonBodyMessage
    {
    }
}
