/*
 * Document exception with no extra data; it is told apart from other document errors only by its
 * type.
 */
namespace Sytazo.Storage
{
    public class BadDocumentException : DocumentException
    {
        public BadDocumentException()
        {
        }
    }
}
