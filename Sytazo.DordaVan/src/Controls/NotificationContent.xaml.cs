/*
 * Notification body with a main text and, as its detail, either a string or a caller-supplied
 * element. The string constructor collapses an empty detail and sets an optional tooltip that also
 * caps the detail width. It also makes this control the detail block's data context. Both
 * constructors apply optional minimum panel sizes and record a log string for ToString.
 */
namespace Sytazo.DordaVan.Controls;

using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

/// <summary>
/// NotificationContent.xaml 的交互逻辑
/// </summary>
public partial class NotificationContent : UserControl
{
    /// <summary>
    /// Width cap in device-independent pixels, applied to the detail text only when a tooltip is
    /// given.
    /// </summary>
    private const double SubMessageMaxWidth = 360;

    public static readonly DependencyProperty ToolTipTextProperty = DependencyProperty.Register(
        nameof(ToolTipText), typeof(string), typeof(NotificationContent), new PropertyMetadata(OnToolTipTextChanged));

    public string ToolTipText
    {
        get => (string)this.GetValue(ToolTipTextProperty);
        set => this.SetValue(ToolTipTextProperty, value);
    }

    /// <summary>
    /// Writes the string form of the new value back to ToolTipText and skips null new values.
    /// </summary>
    private static void OnToolTipTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is NotificationContent content && e.NewValue != null)
        {
            content.ToolTipText = e.NewValue.ToString();
        }
    }


    /// <summary>
    /// Filled by each constructor and returned through ToString.
    /// </summary>
    private string _logMessage = "";

    /// <summary>
    /// 用与告知的Content和Details通知内容
    /// </summary>
    /// <param name="content">TextBlock的内容,直接赋值</param>
    /// <param name="detail">SubTextBlock的内容, 为空时折叠</param>
    /// <param name="minHight">该值>0时设置消息面板的最小高度</param>
    /// <param name="minWith">该值>0时设置消息面板的最小宽度</param>
    /// <param name="toolTip">SubTextBlock的提示文字，设置后同时限制其最大宽度</param>
    public NotificationContent(string content, string detail, int minHight = 0, int minWith = 0, string toolTip = null)
    {
        this.InitializeComponent();

        this._logMessage = content + ";" + detail + ";";
        // Makes this control the data context of the detail block, so bindings on it resolve
        // against properties here.
        this.SubMessageTextBlock.DataContext = this;

        this.MessageTextBlock.Text = content;

        // Uses IsNullOrEmpty, so a whitespace-only detail stays visible, unlike the
        // IsNullOrWhiteSpace tooltip test below.
        if (string.IsNullOrEmpty(detail))
        {
            this.SubMessageTextBlock.Visibility = Visibility.Collapsed;
        }
        else
        {
            this.SubMessageTextBlock.Visibility = Visibility.Visible;
            this.SubMessageTextBlock.Text = detail;
        }

        if (!string.IsNullOrWhiteSpace(toolTip))
        {
            this.ToolTipText = toolTip;
            this.SubMessageTextBlock.MaxWidth = SubMessageMaxWidth;
        }
        else
        {
            // Without a tooltip the detail block's ToolTip is cleared and its width is left
            // uncapped.
            this.SubMessageTextBlock.ToolTip = null;
        }

        this.SetMinimumPanel(minHight, minWith);
    }

    /// <summary>
    /// 某些显示较复杂的情况使用一个UIControl传递进来
    /// </summary>
    /// <param name="content">TextBlock的内容,直接赋值</param>
    /// <param name="detail">展示细节的UIControl，传进来的输入</param>
    /// <param name="minHight">该值>0时设置消息面板的最小高度</param>
    /// <param name="minWith">该值>0时设置消息面板的最小宽度</param>
    public NotificationContent(string content, UIElement detail, int minHight = 0, int minWith = 0)
    {
        this.InitializeComponent();

        // The element is formatted through its ToString, so the log holds whatever the element
        // reports.
        this._logMessage = $"{content};{detail};";

        this.MessageTextBlock.Text = content;

        // A null detail leaves CustomGrid as the markup set it. A non-null element is added as a
        // child, so it must not already have a parent.
        if (detail != null)
        {
            this.CustomGrid.Visibility = Visibility.Visible;
            this.CustomGrid.Children.Add(detail);
        }

        this.SetMinimumPanel(minHight, minWith);
    }

    /// <summary>
    /// 是否设置了最小宽度和高度
    /// </summary>
    /// <param name="minHight">设置高度</param>
    /// <param name="minWith">设置宽度</param>
    private void SetMinimumPanel(int minHight, int minWith)
    {
        // Zero or negative values leave the existing minimum untouched; for example, (0, 200) sets
        // only MinWidth to 200.
        if (minHight > 0)
        {
            this.MessageStackPanel.MinHeight = minHight;
        }

        if (minWith > 0)
        {
            this.MessageStackPanel.MinWidth = minWith;
        }
    }

    public override string ToString() => "[" + base.ToString() + "] " + this._logMessage;
}
