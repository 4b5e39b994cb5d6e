/*
 * Document exception with no extra data, told apart from other document errors only by its type.
 */
namespace Sytazo.Storage
{
    public class IncompleteDocumentException : DocumentException
    {
        public IncompleteDocumentException()
        {
        }
    }
}
