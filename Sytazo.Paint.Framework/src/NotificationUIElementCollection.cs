/*
 * A UIElementCollection that performs each mutation through the base class and then invokes an
 * optional callback, passing itself as sender. The callback runs after the base call returns, so
 * it sees the updated contents; if the base call throws, no notification is sent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Sytazo.Paint.Framework;

internal class NotificationUIElementCollection : UIElementCollection
{
    private readonly EventHandler? _onChanged;
    public NotificationUIElementCollection(UIElement visualParent, FrameworkElement logicalParent, EventHandler? onChanged)
        : base(visualParent, logicalParent) {
        _onChanged = onChanged;
    }

    /// <summary>
    /// Passes back the base index unchanged after notifying.
    /// </summary>
    public override int Add(UIElement element) {
        var index = base.Add(element);
        _onChanged?.Invoke(this, EventArgs.Empty);
        return index;
    }
    public override void Insert(int index, UIElement element) {
        base.Insert(index, element);
        _onChanged?.Invoke(this, EventArgs.Empty);
    }
    /// <summary>
    /// The base result is not checked, so the callback fires whether or not the element was
    /// present.
    /// </summary>
    public override void Remove(UIElement element) {
        base.Remove(element);
        _onChanged?.Invoke(this, EventArgs.Empty);
    }
    public override void RemoveAt(int index) {
        base.RemoveAt(index);
        _onChanged?.Invoke(this, EventArgs.Empty);
    }
    /// <summary>
    /// A range removal produces one notification, not one per element.
    /// </summary>
    public override void RemoveRange(int index, int count) {
        base.RemoveRange(index, count);
        _onChanged?.Invoke(this, EventArgs.Empty);
    }
    public override void Clear() {
        base.Clear();
        _onChanged?.Invoke(this, EventArgs.Empty);
    }
}
