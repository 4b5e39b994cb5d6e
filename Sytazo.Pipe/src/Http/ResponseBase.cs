/*
 * Base for replies: the pipe sets ErrorCode when a call fails, and subclasses decide Succeed and
 * parse the reply text.
 */
using System.Runtime.Serialization;

namespace Sytazo.Pipe.Http
{
    [DataContract]
    public abstract class ResponseBase
    {
        public ErrorCode ErrorCode { get; set; }

        public string Html { get; protected set; }

        public abstract bool Succeed { get; }

        public abstract void ParseHtml(string html);
    }
}
