/*
 * Base exception for the storage layer, with Info holding extra text that Message can fall back
 * to.
 */
using System;

namespace Sytazo.Storage
{
    public class StorageException : Exception
    {
        public string Info { get; set; }

        public override string Message
        {
            // Falls back to Info only when base.Message is blank, which happens when an empty or
            // whitespace message was passed to the constructor.
            get { return string.IsNullOrWhiteSpace(base.Message) ? Info : base.Message; }
        }

        public StorageException()
        {
        }

        public StorageException(string message) : base(message)
        {
        }

        public StorageException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
