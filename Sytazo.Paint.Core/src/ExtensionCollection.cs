/*
 * Collection of extensions bound to one owner. Each insert, replace, removal and clear calls
 * Attached or Detached on the affected extensions with that owner, after the underlying list has
 * changed.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Sytazo.Windows.Annotations;

namespace Sytazo.Paint
{
    public class ExtensionCollection<T> : System.Collections.ObjectModel.Collection<IExtension<T>> where T : IExtensible<T>
    {
        private readonly T _owner;

        public ExtensionCollection(T owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// This constructor does not attach extensions already in the wrapped list. Only later
        /// changes made through the collection notify them.
        /// </summary>
        public ExtensionCollection([NotNull]IList<IExtension<T>> list, T owner)
            : base(list)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, IExtension<T> item)
        {
            base.InsertItem(index, item);
            item.Attached(_owner);
        }

        protected override void RemoveItem(int index)
        {
            var item = Items[index];
            base.RemoveItem(index);
            item.Detached(_owner);
        }

        protected override void ClearItems()
        {
            // The items are copied first because clearing empties the list that the Detached calls
            // would otherwise enumerate.
            var items = new List<IExtension<T>>(Items);
            base.ClearItems();
            foreach (var item in items)
                item.Detached(_owner);
        }

        protected override void SetItem(int index, IExtension<T> item)
        {
            var oldItem = Items[index];
            base.SetItem(index, item);
            oldItem.Detached(_owner);
            item.Attached(_owner);
        }
    }
}
