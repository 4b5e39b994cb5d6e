/*
 * Base for each group of board settings: it holds the owning Board and raises PropertyChanged when
 * a subclass changes a value through SetValue.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Framework.Settings
{
    public abstract class BoardSettings : INotifyPropertyChanged
    {
        public Board Board { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Shallow copy: reference-type members such as pens, cursors or dictionaries are shared
        /// with the source. The copy has no PropertyChanged subscribers.
        /// </summary>
        public BoardSettings MemberwiseClone()
        {
            var clone = (BoardSettings) base.MemberwiseClone();
            // Clearing the copied delegate keeps the source's listeners from being notified of
            // changes made to the clone.
            clone.PropertyChanged = null;
            return clone;
        }

        [NotifyPropertyChangedInvocator]
        protected bool SetValue<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Uses object.Equals, so assigning an equal value leaves the field alone, returns
            // false and raises no event.
            if (Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
