using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Sytazo.DordaVan.Helper;
using Sytazo.Windows.Localization;
using Sytazo.Windows.Notifications;

namespace Sytazo.DordaVan.Controls
{
    /// <summary>
    /// Interaction logic for MessageBox.xaml
    /// </summary>
    public partial class EasiMessageBox : ContentDialog
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageBox" /> class.
        /// </summary>
        /// <param name="md">The md.</param>
        public EasiMessageBox(MessageDialog md)
            : this(md, false)
        {
        }

        /// <summary>
        /// 初始化一个新实例<see cref="EasiMessageBox" /> classes
        /// </summary>
        /// <param name="md">MessageDialog</param>
        /// <param name="isColourDefaultButton">默认按钮是否需要突出</param>
        public EasiMessageBox(MessageDialog md, bool isColourDefaultButton)
            :this(md, isColourDefaultButton, true)
        {
        }


        /// <summary>
        /// 初始化一个新实例<see cref="EasiMessageBox" /> classes
        /// </summary>
        /// <param name="md">MessageDialog</param>
        /// <param name="isColourDefaultButton">默认按钮是否需要突出</param>
        /// <param name="isShowCloseButton">是否显示关闭按钮</param>
        public EasiMessageBox(MessageDialog md, bool isColourDefaultButton, bool isShowCloseButton)
        {
            // Set before InitializeComponent and InitializeCommandButtons, because
            // InitializeButton reads it to decide on the highlighted style.
            IsColourDefaultButton = isColourDefaultButton;

            // The command lookups here and in the key, click and closing handlers all cast
            // DataContext to MessageDialog. It must stay that type.
            DataContext = md;
            Owner = md.OwnerWindow;

            InitializeComponent();

            KeyDown += OnKeyDown;

            InitializeCommandButtons();

            // Content that isn't text or NotificationContent gets an automatic width, so it sizes
            // itself instead of using the fixed width.
            if (md.Content is not string && md.Content is not NotificationContent)
                ContentPresenter.Width = double.NaN;
            
            WindowHelper.SetShowCloseButton(this, isShowCloseButton);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// KeyDown event handler, forwards the execution of a matching command on this message dialog
        /// </summary>
        /// <param name="sender">The sender m<see cref="ContentDialog.ContentDialog.KeyDown"/> event</param>
        /// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs"/> instance containing the event data.</param>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            IMessageCommand cmd = null;

            if (e.Key == Key.Enter)
            {
                // Enter prefers a command marked IsDefault and falls back to the first Positive
                // one. If neither exists, Enter does nothing.
                var ccmd = ((MessageDialog)DataContext).Commands.OfType<MessageCommand>().FirstOrDefault(x => x.IsDefault);
                cmd = ccmd ?? ((MessageDialog)DataContext).Commands.FirstOrDefault(x => Equals(x.Result, MessageResult.Positive));
            }
            else if(e.Key == Key.Escape && !e.IsRepeat)
            {
                // Escape prefers IsCancel, then a Canceled result. IsRepeat is checked so one held
                // key doesn't fire repeatedly.
                var ccmd = ((MessageDialog)DataContext).Commands.OfType<MessageCommand>().FirstOrDefault(x => x.IsCancel);
                cmd = ccmd ?? ((MessageDialog)DataContext).Commands.FirstOrDefault(x => Equals(x.Result, MessageResult.Canceled));
                // With no cancel command, Escape still closes the dialog. Result stays null, so
                // OnClosing treats it as a cancel.
                if (cmd == null)
                    Hide();
            }
            
            // A command whose CanExecute returns false leaves the dialog open.
            if (cmd != null && cmd.CanExecute(null))
            {
                cmd.Execute(null);
                Result = cmd;
                Hide();
            }
        }

        /// <summary>
        /// Handles the common click event on the message dialogs button.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Each button's DataContext is its command, set in InitializeButton. Visible buttons
            // are the only ones that raise Click, and those always carry a non-null command.
            var cmd = (IMessageCommand)((Button)e.Source).DataContext;
            Result = cmd;
            Hide();
        }

        /// <summary>
        /// Handles the Closing event of the MessageDialog control.
        /// </summary>
        /// <param name="sender">The MessageDialog where the event originated.</param>
        /// <param name="e">The <see cref="ContentDialogClosingEventArgs"/> instance containing the event data.</param>
        private void OnClosing(ContentDialog sender, ContentDialogClosingEventArgs e)
        {
            // A null Result means the dialog closed without a button or key choice. That is
            // reported as Cancel, and the Canceled command runs if there is one.
            if (Result is null)
            {
                IsClickedCloseButton = true;
                Result = MessageCommand.Cancel;
                ((MessageDialog)DataContext).Commands.FirstOrDefault(x => Equals(x.Result, MessageResult.Canceled))?.Execute(null);
            }
        }
        #endregion

        /// <summary>
        /// 显式参数到Button上面
        /// </summary>
        private void InitializeCommandButtons()
        {
            var cmds = ((MessageDialog)DataContext).Commands;

            var positiveCmd = cmds.FirstOrDefault(x => Equals(x.Result, MessageResult.Positive));
            var negativeCmd = cmds.FirstOrDefault(x => Equals(x.Result, MessageResult.Negative));
            var cancelCmd = cmds.FirstOrDefault(x => Equals(x.Result, MessageResult.Canceled));

            // The tag picks the localized resource key. "OK" is used when there is no Negative
            // command, "Yes" when the dialog is a yes/no choice.
            PositiveButton.Tag = negativeCmd == null ? "OK" : "Yes";

            InitializeButton(PositiveButton, positiveCmd, false);
            InitializeButton(NegativeButton, negativeCmd, false);
            // The Cancel button is hidden when it has no label but another command does, so an
            // unlabeled cancel doesn't sit next to custom-labelled buttons.
            InitializeButton(CancelButton, cancelCmd, cancelCmd?.Label == null && (positiveCmd?.Label != null || negativeCmd?.Label != null));
        }

        private void InitializeButton(Button button, IMessageCommand cmd, bool forceHide)
        {
            // Assigned even when null, so Button_Click always reads the current command.
            button.DataContext = cmd;
            if (forceHide || cmd == null)
            {
                button.Visibility = Visibility.Collapsed;
                return;
            }

            button.Visibility = Visibility.Visible;

            if (cmd.Label != null)
            {
                button.Content = cmd.Label;
            }
            else
            {
                // Looks up the key "Lang.Windows.{Tag}". Only PositiveButton's tag is set here. If
                // the lookup fails, label is null and the button shows no text.
                Lang.TryGet($"Lang.Windows.{button.Tag}", out string label);
                button.Content = label;

            }

            if (cmd is MessageCommand {IsDefault: true} && IsColourDefaultButton)
            {
                if (TryFindResource("Style.Button.Dialog.Confirm.GreenText") is Style style)
                {
                    button.Style = style;
                }
            }
        }

        public IMessageCommand? Result { get; private set; }

        public bool IsColourDefaultButton { get; }

        public bool IsClickedCloseButton { get; private set; }
    }
}
