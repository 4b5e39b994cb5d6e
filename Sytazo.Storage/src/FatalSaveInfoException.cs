/*
 * Wraps an inner exception and copies its message into both Message and Info; innerException must
 * not be null.
 */
using System;

namespace Sytazo.Storage
{
    public class FatalSaveInfoException : StorageException
    {
        public FatalSaveInfoException(Exception innerException)
            : base(innerException.Message, innerException)
        {
            Message = innerException.Message;
            Info = innerException.Message;
        }

        public override string Message { get; }
    }
}
