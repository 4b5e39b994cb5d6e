namespace Sytazo.Windows.Notifications;

/// <summary>
///     表示一个消息弹窗：内容、标题、按钮命令和所属窗口。
/// </summary>
public class MessageDialog
{
    public MessageDialog(object content, string? title = null)
    {
        Content = content;
        Title = title;
    }

    /// <summary>
    ///     获取或设置弹窗标题。
    /// </summary>
    public string? Title { get; set; }

    /// <summary>
    ///     获取或设置弹窗内容，可以是文字或元素。
    /// </summary>
    public object Content { get; set; }

    /// <summary>
    ///     获取或设置弹窗的按钮命令，默认只有“确定”。
    /// </summary>
    public IList<IMessageCommand> Commands { get; set; } = new List<IMessageCommand> { new MessageCommand(MessageResult.Positive) { IsDefault = true } };

    /// <summary>
    ///     获取或设置弹窗所属的窗口。
    /// </summary>
    public Window? OwnerWindow { get; set; }
}

/// <summary>
///     表示处理 <typeparamref name="TSender" /> 发出、数据为 <typeparamref name="TResult" /> 的事件的方法。
/// </summary>
public delegate void TypedEventHandler<in TSender, in TResult>(TSender sender, TResult args);
