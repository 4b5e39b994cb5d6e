using System;

namespace Sytazo
{
    /// <summary>
    /// 值改变事件的参数：旧值与新值。
    /// </summary>
    public class ValueChangeEventArgs<T> : EventArgs
    {
        public ValueChangeEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; }

        public T NewValue { get; }
    }

    /// <summary>
    /// 处理值改变事件的方法。
    /// </summary>
    public delegate void ValueChangedEventHandler<T>(object sender, ValueChangeEventArgs<T> e);
}
