/*
 * Base exception for storage node errors; the parameterless constructor is protected, so only
 * subclasses can create one without a message.
 */
using System;

namespace Sytazo.Storage
{
    public class StorageNodeException : StorageException
    {
        protected StorageNodeException()
        {
        }

        public StorageNodeException(string message) : base(message)
        {
        }

        public StorageNodeException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
