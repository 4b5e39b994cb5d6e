using System;

namespace Sytazo.Paint
{
    /// <summary>
    /// Plain old and new value pair for ordinary events.
    /// </summary>
    public class ValueChangeEventArgs<T> : EventArgs
    {
        public ValueChangeEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; private set; }

        public T NewValue { get; private set; }
    }
}
