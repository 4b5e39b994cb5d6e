/*
 * Lets any IDialogProvider show a ContentDialog. An EasiDialogProvider routes it through its
 * IMessageBoxShow with the dialog's own Owner; any other provider falls back to the dialog's own
 * ShowAsync.
 */
namespace Sytazo.DordaVan.Controls;

using Sytazo.Windows.Notifications;

public static class EasiDialogProviderExtensions
{
    public static async Task<ContentDialogResult> ShowAsync(this IDialogProvider provider, ContentDialog contentDialog)
    {
        if (provider is EasiDialogProvider easiDialogProvider)
        {
            return await easiDialogProvider.MessageBoxShow.ShowAsync(contentDialog.Owner, contentDialog)
                .ConfigureAwait(continueOnCapturedContext: false);
        }

        return await contentDialog.ShowAsync().ConfigureAwait(continueOnCapturedContext: false);
    }
}
