/*
 * Attaches behaviour objects to an element through a collection that is created on first access.
 * Adding an action to an element's collection attaches it to that element and calls OnAttached.
 * Removing, replacing or clearing detaches it and calls OnDetaching while the element is still
 * set. ReleaseDeviceCapture stands apart from this and drops every input capture an element holds.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Sytazo.Windows.Input;

/// <summary>
///     表示附加到元素上、处理该元素设备输入的动作。通过 <see cref="DeviceInput.GetDeviceActions" /> 的集合附加或移除。
/// </summary>
public abstract class DeviceAction : DependencyObject
{
    /// <summary>
    ///     获取动作附加到的元素；未附加时为 null。
    /// </summary>
    public DependencyObject? AssociatedObject { get; private set; }

    internal void Attach(DependencyObject element)
    {
        // One instance serves one element. Adding it to a second collection, or a second time to
        // the same one, throws here.
        if (AssociatedObject is not null)
        {
            throw new InvalidOperationException("一个设备动作只能附加到一个元素上。");
        }

        AssociatedObject = element;
        OnAttached();
    }

    internal void Detach()
    {
        // Detaching an action that is not attached does nothing, so detaching twice is allowed.
        if (AssociatedObject is null)
        {
            return;
        }

        // The hook runs while AssociatedObject still refers to the element, so an override can
        // unhook its handlers from it.
        OnDetaching();
        AssociatedObject = null;
    }

    /// <summary>
    ///     在附加到元素之后调用。
    /// </summary>
    protected virtual void OnAttached()
    {
    }

    /// <summary>
    ///     在从元素移除之前调用。
    /// </summary>
    protected virtual void OnDetaching()
    {
    }
}

/// <summary>
///     表示附加到一个元素上的设备动作集合；加入集合即附加，移出即移除。
/// </summary>
public sealed class DeviceActionCollection : Collection<DeviceAction>
{
    private readonly DependencyObject _owner;

    internal DeviceActionCollection(DependencyObject owner) => _owner = owner;

    protected override void InsertItem(int index, DeviceAction item)
    {
        base.InsertItem(index, item);
        item.Attach(_owner);
    }

    protected override void SetItem(int index, DeviceAction item)
    {
        // The old action is detached before the new one is stored and attached.
        this[index].Detach();
        base.SetItem(index, item);
        item.Attach(_owner);
    }

    protected override void RemoveItem(int index)
    {
        this[index].Detach();
        base.RemoveItem(index);
    }

    protected override void ClearItems()
    {
        // Every item is detached while it can still be enumerated. Once base.ClearItems has run,
        // the items are no longer reachable through the collection.
        foreach (var item in this)
        {
            item.Detach();
        }

        base.ClearItems();
    }
}

/// <summary>
///     设备输入的附加属性与帮助方法。
/// </summary>
public static class DeviceInput
{
    /// <summary>
    /// The property is private, so a collection is created only through GetDeviceActions and is
    /// always bound to the element it sits on.
    /// </summary>
    private static readonly DependencyProperty DeviceActionsProperty = DependencyProperty.RegisterAttached(
        "DeviceActions", typeof(DeviceActionCollection), typeof(DeviceInput), new PropertyMetadata(null));

    /// <summary>
    ///     获取元素的设备动作集合，第一次获取时创建。
    /// </summary>
    public static DeviceActionCollection GetDeviceActions(DependencyObject element)
    {
        // A missing or null value creates the collection. The first call on an element allocates
        // it, and later calls return that same instance.
        if (element.GetValue(DeviceActionsProperty) is not DeviceActionCollection collection)
        {
            collection = new DeviceActionCollection(element);
            element.SetValue(DeviceActionsProperty, collection);
        }

        return collection;
    }

    /// <summary>
    ///     释放元素持有的鼠标、触控笔和所有触摸捕获。
    /// </summary>
    public static void ReleaseDeviceCapture(UIElement element)
    {
        // Each kind of capture is released only if the element holds it, so calling this on an
        // element with no capture does nothing.
        if (element.IsMouseCaptured)
        {
            element.ReleaseMouseCapture();
        }

        if (element.IsStylusCaptured)
        {
            element.ReleaseStylusCapture();
        }

        if (element.AreAnyTouchesCaptured)
        {
            element.ReleaseAllTouchCaptures();
        }
    }
}
