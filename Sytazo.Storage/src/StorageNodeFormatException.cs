/*
 * Subclass of the Obsolete-marked format exception that passes the type and value through
 * unchanged.
 */
using System;

namespace Sytazo.Storage
{
    public class StorageNodeFormatException : StorageNoteFormatException
    {
        public StorageNodeFormatException(Type type, string value) : base(type, value) { }
    }
}
