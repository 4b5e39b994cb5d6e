/*
 * Storage exception whose Message is Content, which the two-argument constructor fills from its
 * message.
 */
using System;

namespace Sytazo.Storage
{
    public class UnknowStorageException : StorageException
    {
        public string Content { get; set; }

        public UnknowStorageException()
        {
        }

        public UnknowStorageException(string message, Exception innerException)
            : base(message, innerException)
        {
            Content = message;
        }

        public override string Message
        {
            // After the parameterless constructor, Content stays null, so Message is null until
            // Content is set.
            get { return Content; }
        }
    }
}
