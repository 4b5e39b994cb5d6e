/*
 * Document exception carrying the unrecognized document version as a settable string.
 */
namespace Sytazo.Storage
{
    public class UnknowDocumentVersionException : DocumentException
    {
        public string Version { get; set; }

        public UnknowDocumentVersionException()
        {
        }
    }
}
