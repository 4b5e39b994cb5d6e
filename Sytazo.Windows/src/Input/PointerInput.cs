/*
 * Defines three bubbling routed events for a left-button drag on an element and raises them from
 * that element's own mouse events. Adding the first drag handler to an element also hooks its
 * MouseDown, MouseMove and MouseUp, guarded by a private attached flag. MouseDown captures the
 * mouse and raises drag started, MouseMove raises delta only while captured, and MouseUp raises
 * completed and then releases capture, so mouse capture is the state that links the three.
 */
using System.Windows.Input;

namespace Sytazo.Windows.Input;

/// <summary>
///     表示处理指针拖动事件的方法。
/// </summary>
public delegate void DeviceDragEventHandler(object sender, DeviceDragEventArgs e);

/// <summary>
///     指针拖动事件的数据，位置取自产生它的鼠标事件（触摸和触控笔会被提升为鼠标事件）。
/// </summary>
public class DeviceDragEventArgs : RoutedEventArgs
{
    /// <summary>
    /// The originating mouse arguments are kept so handlers can ask for the position relative to
    /// any element.
    /// </summary>
    public DeviceDragEventArgs(RoutedEvent routedEvent, MouseEventArgs originEventArgs)
        : base(routedEvent)
    {
        OriginEventArgs = originEventArgs;
    }

    /// <summary>
    ///     获取产生该拖动的原始事件。
    /// </summary>
    public MouseEventArgs OriginEventArgs { get; }

    /// <summary>
    ///     获取指针相对于指定元素的位置。
    /// </summary>
    public Point GetPosition(IInputElement relativeTo) => OriginEventArgs.GetPosition(relativeTo);
}

/// <summary>
///     为二维或三维元素提供指针拖动事件：在元素上按下即捕获指针并开始拖动，移动为拖动，抬起结束拖动。
/// </summary>
public static class PointerInput
{
    public static readonly RoutedEvent PointerDragStartedEvent = EventManager.RegisterRoutedEvent(
        "PointerDragStarted", RoutingStrategy.Bubble, typeof(DeviceDragEventHandler), typeof(PointerInput));

    public static readonly RoutedEvent PointerDragDeltaEvent = EventManager.RegisterRoutedEvent(
        "PointerDragDelta", RoutingStrategy.Bubble, typeof(DeviceDragEventHandler), typeof(PointerInput));

    public static readonly RoutedEvent PointerDragCompletedEvent = EventManager.RegisterRoutedEvent(
        "PointerDragCompleted", RoutingStrategy.Bubble, typeof(DeviceDragEventHandler), typeof(PointerInput));

    /// <summary>
    /// Marks elements whose mouse events are already hooked, so adding handlers for several drag
    /// events subscribes the three mouse handlers only once per element.
    /// </summary>
    private static readonly DependencyProperty IsHookedProperty = DependencyProperty.RegisterAttached(
        "IsHooked", typeof(bool), typeof(PointerInput), new PropertyMetadata(false));

    public static void AddPointerDragStartedHandler(DependencyObject element, DeviceDragEventHandler handler)
        => AddHandler(element, PointerDragStartedEvent, handler);

    public static void AddPointerDragDeltaHandler(DependencyObject element, DeviceDragEventHandler handler)
        => AddHandler(element, PointerDragDeltaEvent, handler);

    public static void AddPointerDragCompletedHandler(DependencyObject element, DeviceDragEventHandler handler)
        => AddHandler(element, PointerDragCompletedEvent, handler);

    /// <summary>
    ///     判断元素是否捕获了鼠标、触控笔或触摸。
    /// </summary>
    public static bool IsDeviceCaptured(IInputElement element)
        => element.IsMouseCaptured || element.IsStylusCaptured || element is UIElement { AreAnyTouchesCaptured: true }
           || element is UIElement3D { AreAnyTouchesCaptured: true };

    private static void AddHandler(DependencyObject element, RoutedEvent routedEvent, Delegate handler)
    {
        // The cast throws for a DependencyObject that is not an input element; the routed handler
        // is added before the flag check, so every call registers its own handler.
        var input = (IInputElement)element;
        input.AddHandler(routedEvent, handler);
        if ((bool)element.GetValue(IsHookedProperty))
        {
            return;
        }

        element.SetValue(IsHookedProperty, true);
        input.AddHandler(Mouse.MouseDownEvent, new MouseButtonEventHandler(OnMouseDown));
        input.AddHandler(Mouse.MouseMoveEvent, new MouseEventHandler(OnMouseMove));
        input.AddHandler(Mouse.MouseUpEvent, new MouseButtonEventHandler(OnMouseUp));
    }

    private static void OnMouseDown(object sender, MouseButtonEventArgs e)
    {
        var element = (IInputElement)sender;
        // Nothing is raised when the button is not left, the element already holds capture, or
        // CaptureMouse fails; short-circuiting means capture is attempted only in the last case.
        if (e.ChangedButton != MouseButton.Left || element.IsMouseCaptured || !element.CaptureMouse())
        {
            return;
        }

        // Marking the event handled keeps hooked ancestors from also starting a drag, since their
        // mouse handlers were added without handledEventsToo.
        e.Handled = true;
        element.RaiseEvent(new DeviceDragEventArgs(PointerDragStartedEvent, e));
    }

    private static void OnMouseMove(object sender, MouseEventArgs e)
    {
        var element = (IInputElement)sender;
        if (element.IsMouseCaptured)
        {
            element.RaiseEvent(new DeviceDragEventArgs(PointerDragDeltaEvent, e));
        }
    }

    private static void OnMouseUp(object sender, MouseButtonEventArgs e)
    {
        var element = (IInputElement)sender;
        if (e.ChangedButton != MouseButton.Left || !element.IsMouseCaptured)
        {
            return;
        }

        e.Handled = true;
        // Completed is raised while capture is still held and released only afterwards, so
        // completed handlers still see IsMouseCaptured as true.
        element.RaiseEvent(new DeviceDragEventArgs(PointerDragCompletedEvent, e));
        element.ReleaseMouseCapture();
    }
}
