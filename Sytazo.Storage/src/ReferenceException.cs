/*
 * Parameterless base for reference errors, extended by the missing-reference exception.
 */
namespace Sytazo.Storage
{
    public class ReferenceException : StorageException
    {
        public ReferenceException()
        {
        }
    }
}
