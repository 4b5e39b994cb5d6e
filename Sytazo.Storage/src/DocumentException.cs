/*
 * Parameterless base for the document-related storage exceptions, such as the bad, incomplete and
 * unknown-version ones.
 */
namespace Sytazo.Storage
{
    public class DocumentException : StorageException
    {
        public DocumentException()
        {
        }
    }
}
