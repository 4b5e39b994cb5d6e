/*
 * Every call is passed on immediately. The text-only overloads start the provider's asynchronous
 * message and return without waiting for it. The overload with buttons blocks until the user
 * answers.
 */
using System.Windows;

namespace Sytazo.EasiNote.Foundation.Services
{
    /// <summary>
    /// The program's messages, through the dialog provider of Sytazo.Windows; a message with buttons is a message
    /// box over the main window.
    /// </summary>
    public class DialogService
    {
        public static DialogService Current { get; } = new DialogService();

        private static Sytazo.Windows.Notifications.IDialogProvider Provider => Sytazo.Windows.Notifications.DialogService.Current;

        public void Show(string text)
        {
            // The returned task is discarded, so this returns before the message is closed.
            _ = Provider.ShowAsync(text);
        }

        public void Show(string text, string caption)
        {
            // A null caption is sent as an empty string.
            _ = Provider.ShowAsync(text, caption ?? string.Empty);
        }

        public MessageBoxResult Show(string text, string caption, MessageBoxButton button)
        {
            var owner = Application.Current?.MainWindow;
            // Without an application or a main window, the box is shown with no owner.
            return owner == null
                ? MessageBox.Show(text, caption ?? string.Empty, button)
                : MessageBox.Show(owner, text, caption ?? string.Empty, button);
        }

        public void ShowLoadingDialog(string message, int autoCloseSeconds = 3600)
        {
            // The default of 3600 seconds is passed to the provider unchanged.
            Provider.ShowLoadingDialog(message, autoCloseSeconds);
        }

        public void CloseLoadingDialog()
        {
            Provider.CloseLoadingDialog();
        }
    }
}
