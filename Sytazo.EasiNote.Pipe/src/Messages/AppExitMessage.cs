/*
 * Empty JSON-body notice that the sending app is shutting down.
 */
using System.Runtime.Serialization;
using Sytazo.Pipe.Protocol;

namespace Sytazo.EasiNote.Pipe.Messages
{
    [Message(MessageIds.AppExit)]
    [DataContract]
    public class AppExitMessage : JsonBodyMessage
    {
    }
}
