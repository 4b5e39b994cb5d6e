namespace Sytazo.DordaVan.Controls;

using System.Windows;
using Sytazo.GurnetUI.EasiNote;

/// <summary>
/// The program's own messages: toasts, prompt and question windows and content dialogs, and hooks that run
/// before a dialog shows. It sits beside <see cref="Sytazo.Windows.Notifications.IDialogProvider"/>, which
/// keeps the older message boxes.
/// </summary>
public interface IEasiDialogProvider
{
    void RegisterActionFilter(Action beforeShowDialogAction);

    void UnregisterActionFilter(Action beforeShowDialogAction);

    void ShowToast(string message, Window? owner, bool isDisplayMode, bool isNeedUseSubWindow);

    void ShowSuccessfulToast(string message, Window? owner, bool isDisplayMode, bool isNeedUseSubWindow);

    void ShowWarningToast(string message, Window? owner, bool isDisplayMode, bool isNeedUseSubWindow);

    void ShowErrorToast(string message, Window? owner, bool isDisplayMode, bool isNeedUseSubWindow);

    void ShowOnlyTextToast(string message, Window? owner, bool isDisplayMode, bool isNeedUseSubWindow);

    Task<GurnetMessageResult> ShowMessageWindowAsync(GurnetMessageViewModel viewModel, Window? owner);

    Task<GurnetCommonMessageResult> ShowCommonMessageWindowAsync(GurnetCommonMessageViewModel viewModel, Window? owner);

    Task<GurnetMessageResult> ShowMessageContentDialogAsync(GurnetMessageViewModel viewModel, Window? owner = null);

    Task<GurnetCommonMessageResult> ShowCommonMessageContentDialogAsync(GurnetCommonMessageViewModel viewModel, Window? owner = null);

    Task<GurnetMessageResult> ShowHintMessageContentDialogAsync(string title, string content = "", Window? owner = null, bool isDisplayModel = false);
}
