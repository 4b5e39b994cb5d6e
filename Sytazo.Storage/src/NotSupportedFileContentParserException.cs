/*
 * Exception naming an unsupported file content parser; Message returns Info, so reassigning Info
 * after construction also changes Message.
 */
namespace Sytazo.Storage
{
    public class NotSupportedFileContentParserException : StorageException
    {
        public string ParserName { get; }

        public NotSupportedFileContentParserException(string parserName)
        {
            ParserName = parserName;
            Info = "Not Support FileContentParser : " + parserName;
        }

        public override string Message
        {
            get { return Info; }
        }
    }
}
