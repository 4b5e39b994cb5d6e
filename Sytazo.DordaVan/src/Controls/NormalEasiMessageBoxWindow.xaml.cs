/*
 * Shows a MessageDialog in a window owned by the dialog's owner window, with up to three buttons
 * bound to its positive, negative and canceled commands. Each button carries its command as its
 * DataContext, so a click stores that command in Result and closes the window. If the window
 * closes with no Result set, OnClosed falls back to Cancel and runs the dialog's canceled command.
 * Build the window with the MessageDialog constructor, because the button setup reads the dialog
 * from DataContext.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Sytazo.Windows.Localization;
using Sytazo.Windows.Notifications;

namespace Sytazo.DordaVan.Controls;

/// <summary>
/// NormalEasiMessageBoxWindow.xaml 的交互逻辑
/// </summary>
public partial class NormalEasiMessageBoxWindow : Window
{
    /// <summary>
    /// 对话框的操作结果。
    /// </summary>
    public IMessageCommand Result { get; private set; }

    public NormalEasiMessageBoxWindow()
    {
        InitializeComponent();
    }

    /// <summary>
    /// DataContext must be set before InitializeCommandButtons, which casts it to MessageDialog to
    /// find the commands.
    /// </summary>
    public NormalEasiMessageBoxWindow(MessageDialog md) : this()
    {
        this.DataContext = md;
        this.Owner = md.OwnerWindow;
        InitializeCommandButtons();
    }

    /// <summary>
    /// 声明按钮的 Click 事件，将 `Result` 设置为用户请求的结果。
    /// </summary>
    private void Button_Click(object sender, RoutedEventArgs e)
    {
        var btn = (Button)e.Source;
        // InitializeButton stored the command in each button's DataContext, so the clicked button
        // hands back its own command here.
        var cmd = (IMessageCommand)btn.DataContext;
        Result = cmd;
        // Result is set before Close so that OnClosed sees a value and skips the cancel fallback.
        this.Close();
    }

    private void OnClosed(object sender, EventArgs e)
    {
        // 当点击要求关闭窗口的「取消」时，结果将为null
        if (Result == null)
        {
            Result = MessageCommand.Cancel;
            // Only the first command whose Result is Canceled runs, with a null parameter, and
            // nothing runs if the dialog has no such command.
            var cmd = ((MessageDialog)this.DataContext).Commands.FirstOrDefault(x => Equals(x.Result, MessageResult.Canceled));
            cmd?.Execute(null);
        }
    }


    public void InitializeCommandButtons()
    {
        var commands = ((MessageDialog)this.DataContext).Commands;
        var ok = commands.FirstOrDefault(x => Equals(x.Result, MessageResult.Positive));
        var no = commands.FirstOrDefault(x => Equals(x.Result, MessageResult.Negative));
        var cancel = commands.FirstOrDefault(x => Equals(x.Result, MessageResult.Canceled));
        // The Tag becomes a localization key suffix when the positive command has no label. With a
        // negative command present the key is Lang.Windows.Yes, otherwise Lang.Windows.OK.
        PositiveButton.Tag = no == null ? "OK" : "Yes";
        InitializeButton(PositiveButton, ok, forceHide: false);
        InitializeButton(NegativeButton, no, forceHide: false);

        // An unlabeled cancel command is hidden when the positive or negative command has a label.
        // For example, with a labeled positive command and an unlabeled cancel command, the cancel
        // button is collapsed even though its command exists.
        InitializeButton(CancelButton, cancel, forceHide: cancel?.Label == null && ((ok?.Label != null) || (no?.Label != null)));
    }

    private void InitializeButton(Button button, IMessageCommand cmd, bool forceHide)
    {
        // DataContext is set even on hidden buttons, replacing any earlier command.
        button.DataContext = cmd;

        if (forceHide || cmd == null)
        {
            button.Visibility = Visibility.Collapsed;
        }
        else
        {
            button.Visibility = Visibility.Visible;
            if (cmd.Label != null)
            {
                button.Content = cmd.Label;
            }
            else
            {
                Lang.TryGet($"Lang.Windows.{button.Tag}", out string text);
                button.Content = text;
            }
        }
    }
}
