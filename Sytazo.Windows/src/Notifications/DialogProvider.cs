/*
 * Implements `IDialogProvider` with the WPF `MessageBox`, the WPF file dialogs and the Windows
 * Forms folder browser. All message dialogs go through `ShowCore`, which maps the dialog's
 * commands to a `MessageBox` button set, shows it synchronously and runs the command for the
 * clicked button; the async overloads only wrap that result in a finished task. File and folder
 * dialogs copy options in from the request object and copy the user's choice back into it only on
 * success. One loading window at a time is tracked in `_loadingWindow`; each call replaces it, and
 * it closes explicitly or by timer.
 */
using Microsoft.Win32;

namespace Sytazo.Windows.Notifications;

/// <summary>
///     默认的弹窗提供程序：用系统消息框、文件和目录对话框实现 <see cref="IDialogProvider" />。派生类可替换窗口查找和弹窗外观。
/// </summary>
public class DialogProvider : IDialogProvider
{
    /// <summary>
    /// The only loading window this provider tracks; `ShowLoadingDialog` closes the previous one
    /// before storing a new one.
    /// </summary>
    private Window? _loadingWindow;

    /// <summary>
    ///     获取弹窗的所属窗口：有 <paramref name="owner" /> 时取其所在窗口，否则取当前激活的窗口。
    /// </summary>
    protected virtual Window? GetWindow(DependencyObject? owner)
        => owner is null
            ? Application.Current?.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive)
            : Window.GetWindow(owner);

    /// <summary>
    /// Convenience overloads that wrap plain text in a `MessageDialog` with its default single
    /// positive command.
    /// </summary>
    public Task<IMessageCommand?> ShowAsync(string text) => ShowAsync(new MessageDialog(text));

    public Task<IMessageCommand?> ShowAsync(string text, string title) => ShowAsync(new MessageDialog(text, title));

    /// <summary>
    ///     显示消息框，返回用户选择的按钮对应的命令（并执行它）；关闭消息框视为取消。
    /// </summary>
    public virtual Task<IMessageCommand?> ShowAsync(MessageDialog md) => Task.FromResult(ShowCore(md));

    [Obsolete("请使用 ShowAsync 替代。")]
    public IMessageCommand? Show(string text) => ShowCore(new MessageDialog(text));

    [Obsolete("请使用 ShowAsync 替代。")]
    public IMessageCommand? Show(string text, string title) => ShowCore(new MessageDialog(text, title));

    [Obsolete("请使用 ShowAsync 替代。")]
    public IMessageCommand? Show(MessageDialog md) => ShowCore(md);

    /// <summary>
    ///     显示一条提示信息。
    /// </summary>
    public virtual void ShowInfo(string info) => ShowCore(new MessageDialog(info));

    /// <summary>
    /// `SaveFile` selects a save dialog; any other type gets an open dialog, and only that one
    /// honors `Multiselect`.
    /// </summary>
    public MessageResult ShowFileDialog(FileDialog fd)
    {
        Microsoft.Win32.FileDialog dialog = fd.Type == FileDialogType.SaveFile
            ? new SaveFileDialog()
            : new OpenFileDialog { Multiselect = fd.Multiselect };
        dialog.AddExtension = fd.AddExtension;
        dialog.DefaultExt = fd.DefaultExt;
        dialog.FileName = fd.FileName;
        dialog.Filter = fd.Filter;
        dialog.FilterIndex = fd.FilterIndex;
        dialog.InitialDirectory = fd.InitialDirectory;
        dialog.Title = fd.Title;
        // `ShowDialog` returns `bool?`; both `false` and `null` count as canceled.
        if (dialog.ShowDialog(GetWindow(null)) != true)
        {
            return MessageResult.Canceled;
        }

        // Results are written back only after the user confirms, so a canceled dialog leaves `fd`
        // with its input values.
        fd.FileName = dialog.FileName;
        fd.FileNames = dialog.FileNames;
        fd.SafeFileName = dialog.SafeFileName;
        fd.SafeFileNames = dialog.SafeFileNames;
        fd.FilterIndex = dialog.FilterIndex;
        return MessageResult.Positive;
    }

    /// <summary>
    /// The folder browser is disposed by `using` and shown without an owner window.
    /// </summary>
    public MessageResult ShowFolderDialog(FolderDialog properties)
    {
        using var dialog = new System.Windows.Forms.FolderBrowserDialog
        {
            Description = properties.Description,
            SelectedPath = properties.SelectedPath,
        };
        if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
        {
            return MessageResult.Canceled;
        }

        properties.SelectedPath = dialog.SelectedPath;
        return MessageResult.Positive;
    }

    /// <summary>
    ///     显示一个只有文字的等待窗口，到时自动关闭。
    /// </summary>
    public void ShowLoadingDialog(string message, int autoCloseSeconds = 3600)
    {
        // Closing any earlier window first keeps at most one loading window open.
        CloseLoadingDialog();
        var window = new Window
        {
            Content = message,
            Owner = GetWindow(null),
            SizeToContent = SizeToContent.WidthAndHeight,
            WindowStyle = WindowStyle.ToolWindow,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            ShowInTaskbar = false,
        };
        _loadingWindow = window;
        window.Show();
        // The delay completes on a thread-pool thread, so the close is marshaled back to the
        // window's dispatcher. The identity check stops an old timer from closing a newer window.
        // The default 3600 seconds is one hour.
        Task.Delay(TimeSpan.FromSeconds(autoCloseSeconds)).ContinueWith(_ => window.Dispatcher.InvokeAsync(() =>
        {
            if (_loadingWindow == window)
            {
                CloseLoadingDialog();
            }
        }));
    }

    /// <summary>
    /// When no window is open, this only resets the field.
    /// </summary>
    public void CloseLoadingDialog()
    {
        _loadingWindow?.Close();
        _loadingWindow = null;
    }

    private IMessageCommand? ShowCore(MessageDialog md)
    {
        // A null `Commands` list is treated as empty, which yields an OK button and a null
        // returned command.
        var commands = md.Commands ?? new List<IMessageCommand>();
        // Only the first command with each result is used; later duplicates are ignored.
        var positive = commands.FirstOrDefault(x => Equals(x.Result, MessageResult.Positive));
        var negative = commands.FirstOrDefault(x => Equals(x.Result, MessageResult.Negative));
        var canceled = commands.FirstOrDefault(x => Equals(x.Result, MessageResult.Canceled));
        // The button set depends only on negative and canceled commands: negative and canceled
        // give `YesNoCancel`, negative alone gives `YesNo`, canceled alone gives `OKCancel`,
        // neither gives `OK`.
        var button = negative is null
            ? canceled is null ? MessageBoxButton.OK : MessageBoxButton.OKCancel
            : canceled is null ? MessageBoxButton.YesNo : MessageBoxButton.YesNoCancel;
        // `MessageBox` shows only text, so element content is reduced to its `ToString()`.
        var text = md.Content?.ToString() ?? string.Empty;
        var owner = md.OwnerWindow ?? GetWindow(null);
        var result = owner is null
            ? MessageBox.Show(text, md.Title ?? string.Empty, button)
            : MessageBox.Show(owner, text, md.Title ?? string.Empty, button);
        // OK and Yes map to the positive command, No to the negative one, and every other result,
        // including Cancel, to the canceled one, which may be null.
        var command = result switch
        {
            MessageBoxResult.OK or MessageBoxResult.Yes => positive,
            MessageBoxResult.No => negative,
            _ => canceled,
        };
        // The command runs only if `CanExecute(null)` is true, but it is returned either way, so
        // callers learn the choice even when it did not execute.
        if (command is not null && command.CanExecute(null))
        {
            command.Execute(null);
        }

        return command;
    }
}
