/*
 * Wraps a VisualCollection, which makes the given parent the visual parent of each added item,
 * behind IList<Visual>. It invokes an optional handler, passing itself as sender, after every
 * mutation: indexer set, Add, Insert, Remove, RemoveAt and Clear. Reads go straight to the wrapped
 * collection and send no notification.
 */
using System.Collections;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Framework;

internal class NotificationVisualCollection : IList<Visual>
{
    private readonly VisualCollection _items;
    private readonly EventHandler? _handler;
    public NotificationVisualCollection(Visual parent, EventHandler? onChanged) {
        _items = new VisualCollection(parent ?? throw new ArgumentNullException(nameof(parent)));
        _handler = onChanged;
    }

    /// <summary>
    /// The setter notifies after replacing the item; the getter never notifies.
    /// </summary>
    public Visual this[int index] { get => _items[index]; set { _items[index] = value; _handler?.Invoke(this, EventArgs.Empty); } }

    public int Count => _items.Count;

    public bool IsReadOnly => false;

    public void Add(Visual item) { _items.Add(item); _handler?.Invoke(this, EventArgs.Empty); }

    public void Clear() { _items.Clear(); _handler?.Invoke(this, EventArgs.Empty); }

    public bool Contains(Visual item) { return _items.Contains(item); }

    public void CopyTo(Visual[] array, int arrayIndex) { _items.CopyTo(array, arrayIndex); }

    public IEnumerator<Visual> GetEnumerator() {
        foreach (var item in _items) yield return item;
    }

    public int IndexOf(Visual item) { return _items.IndexOf(item); }

    public void Insert(int index, Visual item) { _items.Insert(index, item); _handler?.Invoke(this, EventArgs.Empty); }

    /// <summary>
    /// The Contains check lets Remove return false and skip the notification for an item not in the
    /// list, whereas the other mutators notify on every call that does not throw.
    /// </summary>
    public bool Remove(Visual item) {
        if (_items.Contains(item)) {
            _items.Remove(item); _handler?.Invoke(this, EventArgs.Empty);
            return true;
        }

        return false;
    }

    public void RemoveAt(int index) { _items.RemoveAt(index); _handler?.Invoke(this, EventArgs.Empty); }

    IEnumerator IEnumerable.GetEnumerator() { return _items.GetEnumerator(); }
}
