/*
 * Shows a MessageDialog in a window with up to three buttons (positive, negative, cancel). Each
 * button is bound to the dialog command whose Result matches it, and the command the user picked
 * is kept in Result. The constructor that takes a dialog sets it as DataContext before calling
 * InitializeCommandButtons, which reads the commands back from DataContext, so that order matters.
 * A button click stores that button's command and closes the window. When OnClosed runs with no
 * result yet, it records Cancel and executes the dialog's cancel command.
 */
namespace Sytazo.DordaVan.Controls
{
    using System.Linq;
    using Sytazo.Windows.Localization;
    using Sytazo.Windows.Notifications;

    /// <summary>
    /// EasiMessageBoxWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EasiMessageBoxWindow
    {
        /// <summary>
        /// 对话框操作结果
        /// </summary>
        public IMessageCommand Result { get; private set; }

        /// <summary>
        /// 默认初始化 <see cref="EasiMessageBoxWindow"/> 类的新实例。
        /// </summary>
        public EasiMessageBoxWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 使用指定的通知对话框初始化 <see cref="EasiMessageBoxWindow"/> 类的新实例。
        /// </summary>
        /// <param name="md">通知对话框</param>
        public EasiMessageBoxWindow(MessageDialog md) : this()
        {
            DataContext = md;
            // Owner comes from the dialog here, but ShowMessageDialog in the helper sets Owner
            // again in its object initializer, which runs after this constructor and so wins.
            Owner = md.OwnerWindow;
            InitializeCommandButtons();
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The button's DataContext holds the command set by InitializeButton, so the click
            // maps straight to its command.
            var button = (System.Windows.Controls.Button)e.Source;
            var cmd = (IMessageCommand)button.DataContext;

            Result = cmd;

            Close();
        }

        private void OnClosed(object sender, System.EventArgs e)
        {
            // 这一段代码是拿来处理对话框被强制关掉时的逻辑的。
            if (Result == null)
            {
                // Closing without a button click, such as from the title bar, leaves Result null,
                // so it is replaced with Cancel and the caller does not get null.
                Result = MessageCommand.Cancel;
                var commands = ((MessageDialog)DataContext).Commands;
                // Only the first command whose Result is Canceled is executed, with a null
                // parameter; if the dialog has no such command, nothing runs.
                commands.FirstOrDefault(x => Equals(x.Result, MessageResult.Canceled))?.Execute(null);
            }
        }

        /// <summary>
        /// 初始化命令相关按钮
        /// </summary>
        public void InitializeCommandButtons()
        {
            var cmds = ((MessageDialog)DataContext).Commands;
            var positiveCmd = cmds.FirstOrDefault(x => Equals(x.Result, MessageResult.Positive));
            var negativeCmd = cmds.FirstOrDefault(x => Equals(x.Result, MessageResult.Negative));
            var cancelCmd = cmds.FirstOrDefault(x => Equals(x.Result, MessageResult.Canceled));

            // Tag is the localization key suffix used when the command has no label: "Yes" when a
            // negative command exists, and "OK" otherwise.
            PositiveButton.Tag = negativeCmd == null ? "OK" : "Yes";
            InitializeButton(PositiveButton, positiveCmd, false);
            InitializeButton(NegativeButton, negativeCmd, false);
            // The cancel button is hidden when its command has no label but the positive or
            // negative command has one. For example, a labeled "Save" positive command with an
            // unlabeled cancel command shows only Save; when every label is null, the cancel
            // button shows localized text.
            InitializeButton(CancelButton, cancelCmd, cancelCmd?.Label == null && (positiveCmd?.Label != null || negativeCmd?.Label != null));
        }

        private void InitializeButton(System.Windows.Controls.Button button, IMessageCommand cmd, bool forceHide)
        {
            // DataContext is set even on buttons that end up hidden, and Button_Click casts it
            // back to the command.
            button.DataContext = cmd;
            if (forceHide || cmd == null)
            {
                button.Visibility = System.Windows.Visibility.Collapsed;
                return;
            }
            button.Visibility = System.Windows.Visibility.Visible;

            if (cmd.Label != null)
            {
                button.Content = cmd.Label;
                return;
            }
            var result = "";
            // The key is built from the button's Tag, e.g. "Lang.Windows.Yes" for the positive
            // button when a negative command exists.
            Lang.TryGet($"Lang.Windows.{button.Tag}", out result);
            button.Content = result;
        }
    }
}
