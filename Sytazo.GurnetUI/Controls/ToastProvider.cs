using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;

namespace Sytazo.GurnetUI.Controls;

/// <summary>
/// The icon a toast shows before its message.
/// </summary>
public enum ToastIconType
{
    /// <summary>An information mark.</summary>
    None,
    Successful,
    Warning,
    Error,

    /// <summary>No icon, the message alone.</summary>
    Only_Text,
}

/// <summary>
/// Shows short messages that close by themselves, one at a time: a new toast replaces the one shown.
/// </summary>
public sealed class ToastProvider : IDisposable
{
    private static readonly TimeSpan Duration = TimeSpan.FromSeconds(3);
    private readonly DispatcherTimer _timer;
    private Action? _close;

    public ToastProvider()
    {
        _timer = new DispatcherTimer { Interval = Duration };
        _timer.Tick += (_, _) => Close();
    }

    /// <summary>
    /// Shows <paramref name="message"/> for three seconds, centred near the bottom of <paramref name="owner"/>.
    /// With <paramref name="isNeedUseSubWindow"/> or without an owner it is a top-most window of its own,
    /// else a popup over the owner. <paramref name="isDisplayMode"/> shows it large.
    /// </summary>
    public void Show(string message, Window? owner, ToastIconType iconType, bool isDisplayMode, bool isNeedUseSubWindow)
    {
        Close();
        var content = CreateContent(message, iconType, isDisplayMode ? 1.75 : 1.0);
        if (isNeedUseSubWindow || owner is null)
        {
            var window = new Window
            {
                Content = content,
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                Background = Brushes.Transparent,
                SizeToContent = SizeToContent.WidthAndHeight,
                ShowInTaskbar = false,
                ShowActivated = false,
                Topmost = true,
            };
            window.Loaded += (_, _) =>
            {
                var area = owner is null ? SystemParameters.WorkArea : new Rect(owner.Left, owner.Top, owner.ActualWidth, owner.ActualHeight);
                window.Left = area.Left + (area.Width - window.ActualWidth) / 2;
                window.Top = area.Bottom - window.ActualHeight - area.Height / 8;
            };
            window.Show();
            _close = window.Close;
        }
        else
        {
            var popup = new Popup
            {
                Child = content,
                AllowsTransparency = true,
                PlacementTarget = owner,
                Placement = PlacementMode.Center,
                IsOpen = true,
            };
            _close = () => popup.IsOpen = false;
        }

        _timer.Start();
    }

    public void Dispose() => Close();

    private void Close()
    {
        _timer.Stop();
        var close = _close;
        _close = null;
        close?.Invoke();
    }

    private static FrameworkElement CreateContent(string message, ToastIconType iconType, double scale)
    {
        var panel = new StackPanel { Orientation = Orientation.Horizontal };
        var (glyph, color) = iconType switch
        {
            ToastIconType.Successful => ("\u2714", Colors.LimeGreen),
            ToastIconType.Warning => ("!", Colors.Orange),
            ToastIconType.Error => ("\u2716", Colors.OrangeRed),
            ToastIconType.None => ("i", Colors.DeepSkyBlue),
            _ => (null, Colors.White),
        };
        if (glyph is not null)
        {
            panel.Children.Add(new TextBlock { Text = glyph, Foreground = new SolidColorBrush(color), FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 8 * scale, 0) });
        }

        panel.Children.Add(new TextBlock { Text = message, Foreground = Brushes.White, TextWrapping = TextWrapping.Wrap, MaxWidth = 480 * scale });
        var border = new Border
        {
            Child = panel,
            Background = new SolidColorBrush(Color.FromArgb(229, 25, 29, 38)),
            CornerRadius = new CornerRadius(4 * scale),
            Padding = new Thickness(16 * scale, 10 * scale, 16 * scale, 10 * scale),
        };
        TextElement.SetFontSize(border, 14 * scale);
        return border;
    }
}
