/*
 * Builds an icon notification body from constructor arguments: an optional image, the main text,
 * an optional detail line and an optional check box. The check box's checked state is bound
 * through a caller-supplied Binding. An empty or whitespace-only icon, detail or selection
 * collapses its element. The second constructor also sets the IsDetailWarning dependency property.
 */
namespace Sytazo.DordaVan.Controls;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media.Imaging;

/// <summary>
/// IconNotificationContent.xaml 的交互逻辑
/// </summary>
public partial class IconNotificationContent : UserControl
{
    /// <summary>
    /// Kept only for ToString, which joins them into a log line.
    /// </summary>
    private readonly string _content;
    private readonly string _detail;

    public IconNotificationContent(string iconUri, string content, string detail, string selection, Binding binding)
    {
        this._content = content;
        this._detail = detail;

        this.InitializeComponent();

        if (string.IsNullOrWhiteSpace(iconUri))
        {
            this.MessageImage.Visibility = Visibility.Collapsed;
        }
        else
        {
            this.MessageImage.Visibility = Visibility.Visible;
            // iconUri must be an absolute URI string, since the Uri constructor throws on a
            // relative one.
            this.MessageImage.Source = new BitmapImage(new Uri(iconUri));
        }

        this.MessageTextBlock.Text = content;
        if (string.IsNullOrWhiteSpace(detail))
        {
            this.SubMessageTextBlock.Visibility = Visibility.Collapsed;
        }
        else
        {
            this.SubMessageTextBlock.Visibility = Visibility.Visible;
            this.SubMessageTextBlock.Text = detail;
        }

        if (string.IsNullOrWhiteSpace(selection))
        {
            this.DialogCheckBox.Visibility = Visibility.Collapsed;
        }
        else
        {
            this.DialogCheckBox.Visibility = Visibility.Visible;
            this.DialogCheckBox.Content = selection;
            // The binding is applied only when a check-box label is given; with no selection the
            // binding argument goes unused.
            this.DialogCheckBox.SetBinding(ToggleButton.IsCheckedProperty, binding);
        }
    }

    public IconNotificationContent(string iconUri, string content, string detail, bool isDetailWarning, string selection, Binding binding) :
        this(iconUri, content, detail, selection, binding)
    {
        // Set after the chained constructor has filled in the content.
        this.IsDetailWarning = isDetailWarning;
    }

    /// <summary>
    /// Registered as an attached property but read and written here through the instance wrapper
    /// below; defaults to false.
    /// </summary>
    public static readonly DependencyProperty IsDetailWarningProperty =
        DependencyProperty.RegisterAttached(nameof(IsDetailWarning), typeof(bool), typeof(IconNotificationContent),
            new PropertyMetadata(defaultValue: false));

    public bool IsDetailWarning
    {
        get => (bool)this.GetValue(IsDetailWarningProperty);

        set => this.SetValue(IsDetailWarningProperty, value);
    }

    public override string ToString() => "[IconNotificationContent] " + this._content + " " + this._detail;
}
