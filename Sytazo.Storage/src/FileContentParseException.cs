/*
 * Storage exception for parse failures of file content, taking a message and optionally the
 * exception that caused it.
 */
using System;

namespace Sytazo.Storage
{
    public class FileContentParseException : StorageException
    {
        public FileContentParseException(string message) : base(message)
        {
        }

        public FileContentParseException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
