namespace Sytazo.DordaVan.Controls;

using System.Windows;
using Sytazo.Windows.Notifications;

/// <summary>
/// Shows a content dialog for <see cref="EasiDialogProvider"/>; the program can hand in one that shows it
/// inside its own window.
/// </summary>
public interface IMessageBoxShow
{
    /// <summary>
    /// Shows <paramref name="contentDialog"/> over <paramref name="owner"/> and completes when it is closed.
    /// </summary>
    Task<ContentDialogResult> ShowAsync(Window? owner, ContentDialog contentDialog);
}

/// <summary>
/// Shows a content dialog on its own, as a modal window of its owner.
/// </summary>
public class ContentDialogMessageBoxShow : IMessageBoxShow
{
    public Task<ContentDialogResult> ShowAsync(Window? owner, ContentDialog contentDialog)
    {
        contentDialog.Owner = owner ?? contentDialog.Owner;
        return contentDialog.ShowAsync();
    }
}
