/*
 * Event data that holds a value's old and new state, both fixed when it is built, plus a matching
 * handler delegate for plain CLR events.
 */
using System;

namespace Sytazo
{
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

    /// <summary>
    /// 处理值改变事件的方法。
    /// </summary>
    public delegate void ValueChangedEventHandler<T>(object sender, ValueChangeEventArgs<T> e);
}
