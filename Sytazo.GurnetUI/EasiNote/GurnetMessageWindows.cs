using System.Windows;
using System.Windows.Media;
using Sytazo.Windows.Notifications;

namespace Sytazo.GurnetUI.EasiNote;

/// <summary>
/// A prompt in a window of its own; <see cref="Result"/> holds the answer once it is closed.
/// </summary>
public class GurnetMessageWindow : Window
{
    public GurnetMessageWindow(GurnetMessageViewModel viewModel)
    {
        var panel = new MessagePanel(viewModel.Title, viewModel.Content,
            viewModel.WindowMode == GurnetMessageWindowMode.Display, true, (MessagePanel.OkText, true));
        panel.Chosen += result =>
        {
            Result = new GurnetMessageResult(result);
            Close();
        };
        GurnetMessageWindows.Dress(this, viewModel.Title, panel);
    }

    public GurnetMessageResult Result { get; private set; } = new(null);
}

/// <summary>
/// A question with confirm and cancel in a window of its own; <see cref="Result"/> holds the answer once it is closed.
/// </summary>
public class GurnetCommonMessageWindow : Window
{
    public GurnetCommonMessageWindow(GurnetCommonMessageViewModel viewModel)
    {
        var panel = new MessagePanel(viewModel.Title, viewModel.Content, false, viewModel.IsCloseButtonVisible,
            (MessagePanel.OkText, true), (MessagePanel.CancelText, false));
        panel.Chosen += result =>
        {
            Result = new GurnetCommonMessageResult(result);
            Close();
        };
        GurnetMessageWindows.Dress(this, viewModel.Title, panel);
    }

    public GurnetCommonMessageResult Result { get; private set; } = new(null);
}

/// <summary>
/// A prompt shown as a content dialog; <see cref="Result"/> holds the answer once it is hidden.
/// </summary>
public class GurnetMessageContentDialog : ContentDialog
{
    public GurnetMessageContentDialog(GurnetMessageViewModel viewModel)
    {
        var panel = new MessagePanel(viewModel.Title, viewModel.Content,
            viewModel.WindowMode == GurnetMessageWindowMode.Display, false, (MessagePanel.OkText, true));
        panel.Chosen += result =>
        {
            Result = new GurnetMessageResult(result);
            Hide();
        };
        Content = panel;
    }

    public GurnetMessageResult Result { get; private set; } = new(null);
}

/// <summary>
/// A question with confirm and cancel shown as a content dialog; <see cref="Result"/> holds the answer once it is hidden.
/// </summary>
public class GurnetCommonMessageContentDialog : ContentDialog
{
    public GurnetCommonMessageContentDialog(GurnetCommonMessageViewModel viewModel)
    {
        var panel = new MessagePanel(viewModel.Title, viewModel.Content, false, viewModel.IsCloseButtonVisible,
            (MessagePanel.OkText, true), (MessagePanel.CancelText, false));
        panel.Chosen += result =>
        {
            Result = new GurnetCommonMessageResult(result);
            Hide();
        };
        Content = panel;
    }

    public GurnetCommonMessageResult Result { get; private set; } = new(null);
}

internal static class GurnetMessageWindows
{
    /// <summary>
    /// A borderless window sized to the panel, centred on its owner; the panel draws the title and close button.
    /// </summary>
    public static void Dress(Window window, string? title, MessagePanel panel)
    {
        window.Title = title ?? string.Empty;
        window.WindowStyle = WindowStyle.None;
        window.ResizeMode = ResizeMode.NoResize;
        window.SizeToContent = SizeToContent.WidthAndHeight;
        window.ShowInTaskbar = false;
        window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        window.BorderBrush = Brushes.Gray;
        window.BorderThickness = new Thickness(1);
        window.Content = panel;
    }
}
