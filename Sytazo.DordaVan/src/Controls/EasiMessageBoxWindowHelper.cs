/*
 * Opens an EasiMessageBoxWindow for a dialog and awaits it, returning the chosen command.
 * ShowMessage builds a one-button dialog whose only command is a default Positive command with a
 * localized label, owned by the main window, and passes it to ShowMessageDialog. ShowMessageDialog
 * makes the window topmost, centers it on the given owner, and returns its Result after the
 * awaited show completes.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Sytazo.Windows.Localization;
using Sytazo.Windows;
using Sytazo.Windows.Notifications;
using Lang = Sytazo.Windows.Localization.Lang;

namespace Sytazo.DordaVan.Controls
{
    internal static class EasiMessageBoxWindowHelper
    {
        public static async Task<IMessageCommand> ShowMessage(string content, string title)
        {
            var commands = new IMessageCommand[] { new MessageCommand(MessageResult.Positive) { IsDefault = true, Label = Lang.Get("Lang.Ok") } };
            var ownerWindow = Application.Current.MainWindow;

            return await ShowMessageDialog(new MessageDialog(content, title) { Commands = commands, OwnerWindow = ownerWindow }, ownerWindow);
        }

        public static async Task<IMessageCommand> ShowMessageDialog(MessageDialog messageDialog, Window owner)
        {
            var messageBox = new EasiMessageBoxWindow(messageDialog)
            {
                Topmost = true,
                Owner = owner,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };

            // Result is read only after this await, when a click or closing the window has had the
            // chance to set it.
            await messageBox.ShowDialogAsync(DispatcherPriority.Normal);

            return messageBox.Result;
        }
    }
}
