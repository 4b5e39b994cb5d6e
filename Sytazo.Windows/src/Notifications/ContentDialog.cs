/*
 * Shows this control as the content of a new modal `Window` and reports the close through a
 * `Task`. `ShowAsync` creates the task source, builds the host, wires its `Closing` and `Closed`
 * events, then blocks in `ShowDialog`. `Hide` and a user-initiated close both go through
 * `RaiseClosing`, so a `Closing` handler can veto either one. The host's `Closed` event runs
 * `Complete`, which detaches the control, resets the fields and finishes the task. The three
 * instance fields describe at most one showing at a time.
 */
using System.Windows.Controls;

namespace Sytazo.Windows.Notifications;

/// <summary>
///     表示一个内容弹窗。<see cref="ShowAsync" /> 把它放进一个属于 <see cref="Owner" /> 的模态窗口中显示，
///     直到 <see cref="Hide" /> 或用户关闭窗口；<see cref="Closing" /> 可以取消关闭。
/// </summary>
public class ContentDialog : ContentControl
{
    /// <summary>
    /// The value's `ToString()` becomes the host window's title, so non-string titles show only as
    /// text there.
    /// </summary>
    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
        nameof(Title), typeof(object), typeof(ContentDialog), new PropertyMetadata(null));

    /// <summary>
    ///     标识承载弹窗的元素（如宿主窗口）所承载的弹窗的附加属性。
    /// </summary>
    public static readonly DependencyProperty DialogProperty = DependencyProperty.RegisterAttached(
        "Dialog", typeof(ContentDialog), typeof(ContentDialog), new PropertyMetadata(null));

    /// <summary>
    /// `_host` is set while the dialog is displayed. `_showing` is non-null from `ShowAsync` until
    /// `Complete`. `_isClosing` marks a close started by `Hide`, so `OnHostClosing` does not raise
    /// `Closing` a second time.
    /// </summary>
    private Window? _host;
    private TaskCompletionSource<ContentDialogResult>? _showing;
    private bool _isClosing;

    public static ContentDialog? GetDialog(DependencyObject element) => (ContentDialog?)element.GetValue(DialogProperty);

    public static void SetDialog(DependencyObject element, ContentDialog? value) => element.SetValue(DialogProperty, value);

    /// <summary>
    ///     获取或设置弹窗标题。
    /// </summary>
    public object? Title
    {
        get => GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    /// <summary>
    ///     获取或设置弹窗所属的窗口。
    /// </summary>
    public Window? Owner { get; set; }

    /// <summary>
    ///     在弹窗显示之后发生。
    /// </summary>
    public event TypedEventHandler<ContentDialog, ContentDialogOpenedEventArgs>? Opened;

    /// <summary>
    ///     在弹窗关闭之前发生，可以取消。
    /// </summary>
    public event TypedEventHandler<ContentDialog, ContentDialogClosingEventArgs>? Closing;

    /// <summary>
    ///     在弹窗关闭之后发生。
    /// </summary>
    public event TypedEventHandler<ContentDialog, ContentDialogClosedEventArgs>? Closed;

    /// <summary>
    ///     显示弹窗，在它关闭时返回关闭的方式。弹窗已在显示时返回同一个任务。
    /// </summary>
    public Task<ContentDialogResult> ShowAsync()
    {
        // A second call while showing returns the pending task instead of opening another window.
        if (_showing is not null)
        {
            return _showing.Task;
        }

        _showing = new TaskCompletionSource<ContentDialogResult>();
        // An owner is used only if it has loaded, because WPF refuses a window that has never been
        // shown as `Owner`.
        var host = new Window
        {
            Owner = Owner is { IsLoaded: true } ? Owner : null,
            Title = Title?.ToString() ?? string.Empty,
            SizeToContent = SizeToContent.WidthAndHeight,
            ResizeMode = ResizeMode.NoResize,
            ShowInTaskbar = false,
            WindowStartupLocation = Owner is null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner,
            Content = this,
        };
        SetDialog(host, this);
        host.Closing += OnHostClosing;
        // Every close, whether from `Hide` or from the user, completes the task with
        // `ContentDialogResult.None`.
        host.Closed += (_, _) => Complete(ContentDialogResult.None);
        host.ContentRendered += (_, _) => Opened?.Invoke(this, new ContentDialogOpenedEventArgs());
        _host = host;
        // The task is captured first because `Complete` clears `_showing` while `ShowDialog` is
        // still running.
        var task = _showing.Task;
        // `ShowDialog` runs a nested message loop until the host has closed. By the time
        // `ShowAsync` returns, `Complete` has already run and the task is finished.
        host.ShowDialog();
        return task;
    }

    /// <summary>
    ///     关闭弹窗；<see cref="Closing" /> 取消时弹窗保持打开。
    /// </summary>
    public void Hide()
    {
        // Does nothing when no dialog is displayed or a `Hide`-initiated close is already under
        // way.
        if (_host is null || _isClosing)
        {
            return;
        }

        if (RaiseClosing(ContentDialogResult.None))
        {
            // Set before `Close` so the host's `Closing` event, handled by `OnHostClosing`, does
            // not ask the handlers again.
            _isClosing = true;
            _host.Close();
        }
    }

    /// <summary>
    /// Handles closes the user starts, such as the title-bar button; a handler that cancels keeps
    /// the window open.
    /// </summary>
    private void OnHostClosing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        if (!_isClosing)
        {
            e.Cancel = !RaiseClosing(ContentDialogResult.None);
        }
    }

    private bool RaiseClosing(ContentDialogResult result)
    {
        var args = new ContentDialogClosingEventArgs(result);
        Closing?.Invoke(this, args);
        return !args.Cancel;
    }

    /// <summary>
    /// Clearing the host's `Content` releases this control as the window's child, so a later
    /// `ShowAsync` can place it in a new host. `Closed` handlers run before the task completes and
    /// already see the reset state.
    /// </summary>
    private void Complete(ContentDialogResult result)
    {
        if (_host is not null)
        {
            _host.Content = null;
            SetDialog(_host, null);
        }

        _host = null;
        _isClosing = false;
        var showing = _showing;
        _showing = null;
        Closed?.Invoke(this, new ContentDialogClosedEventArgs(result));
        // `TrySetResult` does not throw when `showing` is already complete; the null check covers
        // a `Complete` with no pending show.
        showing?.TrySetResult(result);
    }
}
