/*
 * Document exception naming a missing content file; Message is rebuilt from MissingName on each
 * read, so changing MissingName changes Message.
 */
namespace Sytazo.Storage
{
    public class ContentFileMissingException : DocumentException
    {
        public ContentFileMissingException(string missingName)
        {
            MissingName = missingName;
        }

        public override string Message
        {
            get { return MissingName + "文件未找到"; }
        }

        public string MissingName { get; set; }
    }
}
