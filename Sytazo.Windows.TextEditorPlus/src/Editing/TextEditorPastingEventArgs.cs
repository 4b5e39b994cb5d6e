using System;
using System.Windows;
using System.Windows.Forms;
using IDataObject = System.Windows.Forms.IDataObject;

namespace Sytazo.Windows.TextEditorPlus.Editing
{
  /// <summary>
  /// 编辑器粘贴事件参数
  /// </summary>
  public class TextEditorPastingEventArgs : EventArgs
  {
    /// <summary>
    /// Fixed at construction; the pasting code decides whether the clipboard content is rich text
    /// before raising the event.
    /// </summary>
    private readonly bool _isRichText;
    private readonly IDataObject _dataObject;
    /// <summary>
    /// Starts true so a paste goes ahead unless some handler sets it to false.
    /// </summary>
    private           bool _canPaste = true;

    /// <summary>
    /// 构造函数
    /// </summary>
    internal TextEditorPastingEventArgs(bool isRichText, IDataObject dataObject)
    {
      _isRichText = isRichText;
      _dataObject = dataObject;
    }

    /// <summary>
    /// 获取一个值，是否为富文本
    /// </summary>
    public bool IsRichText => _isRichText;

    /// <summary>
    /// 获取或设置一个值，是否能够粘贴
    /// 如果设置为 false, 则会忽略此次粘贴
    /// </summary>
    public bool CanPaste
    {
      get => _canPaste;
      set => _canPaste = value;
    }

    /// <summary>
    /// 获取一个值，剪贴板的数据
    /// </summary>
    public IDataObject DataObject => _dataObject;
  }

  /// <summary>
  /// 编辑器粘贴事件参数
  /// </summary>
  public class TextEditorPastingRoutedEventArgs : RoutedEventArgs
  {
    /// <summary>
    /// Shared with the plain event args, so a routed handler that sets CanPaste writes into the
    /// same object the caller reads afterwards.
    /// </summary>
    private readonly TextEditorPastingEventArgs _args;

    /// <summary>
    /// 构造函数
    /// </summary>
    public TextEditorPastingRoutedEventArgs(RoutedEvent routedEvent, TextEditorPastingEventArgs args)
      : base(routedEvent)
    {
      _args = args;
    }

    /// <summary>
    /// 获取一个值，是否为富文本
    /// </summary>
    public bool IsRichText => _args.IsRichText;

    /// <summary>
    /// 获取或设置一个值，是否能够粘贴
    /// 如果设置为 false, 则会忽略此次粘贴
    /// </summary>
    public bool CanPaste
    {
      get => _args.CanPaste;
      // Writes through to the wrapped args rather than keeping a copy, so a cancel made along the
      // route is seen by the code that raised the event.
      set => _args.CanPaste = value;
    }

    /// <summary>
    /// 获取一个值，剪贴板的数据
    /// </summary>
    public IDataObject DataObject => _args.DataObject;

    /// <summary>
    /// Invokes handler event
    /// </summary>
    /// <param name="genericHandler">Event handler to invoke</param>
    /// <param name="genericTarget">Current object along the route</param>
    protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
      => ((EventHandler<TextEditorPastingRoutedEventArgs>) genericHandler)(genericTarget, this);
  }
}
