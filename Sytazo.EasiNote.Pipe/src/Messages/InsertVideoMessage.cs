/*
 * Video insert command whose first parameter is the file path, checked with File.Exists.
 */
using Sytazo.Pipe.Protocol;

namespace Sytazo.EasiNote.Pipe.Messages
{
    [Message(MessageIds.InsertVideoMessage)]
    public class InsertVideoMessage : ParametersMessage
    {
        public string FilePath
        {
            get { return GetParameter(0); }
        }
    }
}
