/*
 * Shows legacy message dialogs, modal message windows, content dialogs and toasts, filling both
 * the DialogProvider base and IEasiDialogProvider. Every async method first resumes on the
 * application dispatcher. It then fills a missing owner from GurnetWindowHelper, so the WPF
 * objects are created on the UI thread. The content-dialog methods run every registered
 * before-show action, hand the dialog to the injected IMessageBoxShow and read the result from the
 * dialog afterwards. The legacy ShowAsync builds on that path and maps its three-state result onto
 * MessageDialog commands. All toast methods forward to one ToastProvider, which Dispose releases.
 */
namespace Sytazo.DordaVan.Controls;

using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Sytazo.GurnetUI.Controls;
using Sytazo.GurnetUI.EasiNote;
using Sytazo.IO;
using Sytazo.Windows;
using Sytazo.Windows.Notifications;
using Sytazo.Windows.Threading;
using MessageBox = System.Windows.MessageBox;

/// <summary>
/// DordaVan 实现 IDialogProvider
/// </summary>
/// <remarks>
/// 为了支持UWP与WPF风格的对话框，特意分为两个接口。
/// </remarks>
public class EasiDialogProvider : DialogProvider, IEasiDialogProvider, IDisposable
{
    /// <summary>
    /// Hooks added by RegisterActionFilter; both content-dialog methods call them in registration
    /// order before building a dialog. Duplicates are kept, and Remove drops only the first match.
    /// </summary>
    private readonly List<Action> _beforeShowDialogActions = new();

    /// <summary>
    /// Owned by this provider, shared by every toast method and disposed in Dispose.
    /// </summary>
    private readonly ToastProvider _toast = new();

    /// <summary>
    /// Displays the content dialogs; the ShowAsync extension also uses it when the provider is this
    /// type.
    /// </summary>
    public IMessageBoxShow MessageBoxShow { get; }

    public EasiDialogProvider(IMessageBoxShow messageBoxShow)
    {
        this.MessageBoxShow = messageBoxShow;
    }

    /// <summary>
    /// Shows content dialogs as modal windows of their owners.
    /// </summary>
    public EasiDialogProvider() : this(new ContentDialogMessageBoxShow())
    {
    }

    /// <summary>
    /// On the UI thread, the window containing the owner wins, else the active application window,
    /// or null if none is active. Off the UI thread only the owner's window is returned, and null
    /// without an owner.
    /// </summary>
    protected override Window GetWindow(DependencyObject? owner)
    {
        if (Application.Current.Dispatcher == Dispatcher.CurrentDispatcher)
        {
            // Runs before the owner check, so the window list is enumerated even when an owner is
            // given.
            var currentActiveWindow = Application.Current.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive);
            {
                if (owner != null)
                {
                    return Window.GetWindow(owner);
                }

                return currentActiveWindow;
            }
        }

        if (owner != null)
        {
            return Window.GetWindow(owner);
        }

        return null;
    }

    [Obsolete("旧的UI消息框，应删尽删。你不应该使用这部分代码，而应该使用ShowMessageContentDialogAsync，EN5中还引用这部分代码的唯一原因就是要实现Cvte.Windows里的IDialogProvider接口。")]
    public override async Task<IMessageCommand?> ShowAsync(MessageDialog md)
    {
        // Switches to the application dispatcher so the WPF objects below are used on the UI
        // thread. The hooks run inside the content dialog method.
        var callBackAwaiter = Application.Current.Dispatcher.ResumeForegroundAsync();
        await callBackAwaiter;

        // Fills the owner only when the caller left it null, and writes it back onto md.
        md.OwnerWindow ??= this.GetOwnerWindow();
        Log.Info($@"[Dialog] start ShowAsync {md.Title} {md.Content} Id {md.GetHashCode()}");
        var args = new GurnetCommonMessageViewModel
        {
            Title = md.Title,
            Content = md.Content,
            IsCloseButtonVisible = true
        };

        GurnetCommonMessageResult result = await this.ShowCommonMessageContentDialogAsync(args, md.OwnerWindow);
        Log.Info($@"[Dialog] end ShowAsync {md.Title} {md.Content} Id {md.GetHashCode()}");

        // True picks the Positive command, false the Negative and null the Canceled. The result is
        // null when Commands is null or holds no command with that result.
        return result.Result == true
            ? md.Commands?.FirstOrDefault(x => object.Equals(x.Result, MessageResult.Positive))
            : result.Result == false
                ? md.Commands?.FirstOrDefault(x => object.Equals(x.Result, MessageResult.Negative))
                : md.Commands?.FirstOrDefault(x => object.Equals(x.Result, MessageResult.Canceled));
    }

    [Obsolete("旧的UI消息框，应删尽删。你不应该使用这部分代码，而应该使用Show(Toast/Success/Warning/Error/OnlyText)，EN5中还引用这部分代码的唯一原因就是要实现Cvte.Windows里的IDialogProvider接口。")]
    public override void ShowInfo(string info)
    {
        // Text-only toast with no owner, normal mode and no sub-window.
        this.ShowOnlyTextToast(info, owner: null, isDisplayMode: false, isNeedUseSubWindow: false);
    }

    /// <summary>
    /// The same delegate may be registered more than once and then runs once per registration.
    /// </summary>
    public void RegisterActionFilter(Action beforeShowDialogAction)
    {
        if (beforeShowDialogAction == null)
        {
            throw new ArgumentNullException(nameof(beforeShowDialogAction));
        }

        this._beforeShowDialogActions.Add(beforeShowDialogAction);
    }

    /// <summary>
    /// Removes one matching registration; a delegate that was never added is ignored.
    /// </summary>
    public void UnregisterActionFilter(Action beforeShowDialogAction)
    {
        if (beforeShowDialogAction == null)
        {
            throw new ArgumentNullException(nameof(beforeShowDialogAction));
        }

        this._beforeShowDialogActions.Remove(beforeShowDialogAction);
    }

    /// <summary>
    /// The toast methods differ only in the ToastIconType passed to the shared provider.
    /// </summary>
    public void ShowToast(string message, Window? owner, bool isDisplayMode, bool isNeedUseSubWindow)
    {
        this._toast.Show(message, owner, ToastIconType.None, isDisplayMode, isNeedUseSubWindow);
    }

    public void ShowSuccessfulToast(string message, Window? owner, bool isDisplayMode, bool isNeedUseSubWindow)
    {
        this._toast.Show(message, owner, ToastIconType.Successful, isDisplayMode, isNeedUseSubWindow);
    }

    public void ShowWarningToast(string message, Window? owner, bool isDisplayMode, bool isNeedUseSubWindow)
    {
        this._toast.Show(message, owner, ToastIconType.Warning, isDisplayMode, isNeedUseSubWindow);
    }

    public void ShowErrorToast(string message, Window? owner, bool isDisplayMode, bool isNeedUseSubWindow)
    {
        this._toast.Show(message, owner, ToastIconType.Error, isDisplayMode, isNeedUseSubWindow);
    }

    public void ShowOnlyTextToast(string message, Window? owner, bool isDisplayMode, bool isNeedUseSubWindow)
    {
        this._toast.Show(message, owner, ToastIconType.Only_Text, isDisplayMode, isNeedUseSubWindow);
    }

    [Obsolete("在多标签之后的版本，不建议直接使用该方法，而应该使用更安全的 EasiNotificationExtensions.ShowMessageModalWindowAsync。[此方法会作为后备方法被调用] ")]
    public async Task<GurnetMessageResult> ShowMessageWindowAsync(GurnetMessageViewModel viewModel, Window? owner)
    {
        #region 仍需要等待主线程完成所有任务
        // The window and its Owner are WPF objects, so they are created after resuming on the
        // dispatcher thread.
        var callbackAwaiter = Application.Current.Dispatcher.ResumeForegroundAsync();
        await callbackAwaiter;
        #endregion

        owner ??= this.GetOwnerWindow();

        var win = new GurnetMessageWindow(viewModel)
        {
            Owner = owner,
            FontFamily = EnFontFamily.YaHeiUi
        };

        // Flagged as modal before showing; the result is read from win.Result once ShowDialogAsync
        // completes.
        GurnetWindowHelper.SetIsModalWindow(win, true);
        await win.ShowDialogAsync(DispatcherPriority.Normal);
        return win.Result;
    }

    [Obsolete("在多标签之后的版本，不建议直接使用该方法，而应该使用更安全的 EasiNotificationExtensions.ShowCommonMessageModalWindowAsync。[此方法会作为后备方法被调用] ")]
    public async Task<GurnetCommonMessageResult> ShowCommonMessageWindowAsync(GurnetCommonMessageViewModel viewModel, Window? owner)
    {
        #region 仍需要等待主线程完成所有任务
        var callbackAwaiter = Application.Current.Dispatcher.ResumeForegroundAsync();
        await callbackAwaiter;
        #endregion

        owner ??= this.GetOwnerWindow();

        var win = new GurnetCommonMessageWindow(viewModel)
        {
            Owner = owner,
            FontFamily = EnFontFamily.YaHeiUi
        };

        GurnetWindowHelper.SetIsModalWindow(win, true);
        await win.ShowDialogAsync(DispatcherPriority.Normal);
        return win.Result;
    }


    public async Task<GurnetMessageResult> ShowMessageContentDialogAsync(
        GurnetMessageViewModel viewModel,
        Window? owner = null)
    {
        // Resumes on the dispatcher so the owner lookup, hooks and dialog construction run on the
        // UI thread.
        var callbackAwaiter = Application.Current.Dispatcher.ResumeForegroundAsync();
        await callbackAwaiter;

        owner ??= this.GetOwnerWindow();
        // 弹出前执行可能需要的代码
        foreach (var x in this._beforeShowDialogActions.ToArray())
        {
            // Iterates a snapshot, so a hook that registers or unregisters filters does not break
            // the loop. An exception from a hook ends the call before any dialog is created.
            x();
        }

        Log.Info($@"[Dialog] start ShowAsync {viewModel.Title} {viewModel.Content} Id {viewModel.GetHashCode()}");
        var contentDialog = new GurnetMessageContentDialog(viewModel) { Owner = owner, FontFamily = EnFontFamily.YaHeiUi };
        // With ConfigureAwait(false), the lines after this await do not have to resume on the
        // dispatcher.
        await MessageBoxShow.ShowAsync(owner, contentDialog).ConfigureAwait(false);

        Log.Info($@"[Dialog] end ShowAsync {viewModel.Title} {viewModel.Content} Id {viewModel.GetHashCode()}");
        // The result is taken from the dialog itself after IMessageBoxShow has finished showing
        // it.
        return contentDialog.Result;
    }

    /// <summary>
    /// Same sequence as ShowMessageContentDialogAsync, with the common-message view model, dialog
    /// and result.
    /// </summary>
    public async Task<GurnetCommonMessageResult> ShowCommonMessageContentDialogAsync(
        GurnetCommonMessageViewModel viewModel,
        Window? owner = null)
    {
        var callbackAwaiter = Application.Current.Dispatcher.ResumeForegroundAsync();
        await callbackAwaiter;

        owner ??= this.GetOwnerWindow();
        // 弹出前执行可能需要的代码
        foreach (var x in this._beforeShowDialogActions.ToArray())
        {
            x();
        }

        Log.Info($@"[Dialog] start ShowAsync {viewModel.Title} {viewModel.Content} Id {viewModel.GetHashCode()}");
        var contentDialog = new GurnetCommonMessageContentDialog(viewModel) { Owner = owner, FontFamily = EnFontFamily.YaHeiUi };
        await MessageBoxShow.ShowAsync(owner, contentDialog).ConfigureAwait(false);

        Log.Info($@"[Dialog] end ShowAsync {viewModel.Title} {viewModel.Content} Id {viewModel.GetHashCode()}");
        return contentDialog.Result;
    }

    /// <summary>
    /// Builds a OneButtonVB view model and picks the Display window mode when isDisplayModel is
    /// true, Normal otherwise. It then delegates to ShowMessageContentDialogAsync, which resolves
    /// the owner and runs the hooks.
    /// </summary>
    public Task<GurnetMessageResult> ShowHintMessageContentDialogAsync(
        string title,
        string content = "",
        Window? owner = null,
        bool isDisplayModel = false)
    {
        var args = new GurnetMessageViewModel
        {
            Title = title,
            Content = content,
            Layout = PromptBoxLayout.OneButtonVB,
            WindowMode = isDisplayModel ? GurnetMessageWindowMode.Display : GurnetMessageWindowMode.Normal
        };

        return this.ShowMessageContentDialogAsync(args, owner);
    }


    /// <summary>
    /// Supplies the default owner wherever a caller passes null.
    /// </summary>
    private Window? GetOwnerWindow()
    {
        return GurnetWindowHelper.GetOwnerWindow();
    }

    public void Dispose()
    {
        this._toast.Dispose();
    }
}
