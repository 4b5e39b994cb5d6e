/*
 * Node format exception recording the expected type and the text that did not match it; it is
 * marked Obsolete in favour of StorageNodeFormatException.
 */
using System;

namespace Sytazo.Storage
{
    [Obsolete("拼写错误，请使用 " + nameof(StorageNodeFormatException) + "。")]
    public class StorageNoteFormatException : StorageNodeException
    {
        public Type Type { get; }

        public string Value { get; }

        public StorageNoteFormatException(Type type, string value)
        {
            Type = type;
            Value = value;
        }

        public override string Message
        {
            // Type must be non-null or reading Message throws; a null Value simply adds nothing to
            // the text.
            get { return Type.Name + "的格式不正确，值为" + Value + "。"; }
        }
    }
}
