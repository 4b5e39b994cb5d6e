/*
 * Storage exception for deparse failures of file content, taking a message and optionally the
 * exception that caused it.
 */
using System;

namespace Sytazo.Storage
{
    public class FileContentDeparseException : StorageException
    {
        public FileContentDeparseException(string message) : base(message)
        {
        }

        public FileContentDeparseException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
