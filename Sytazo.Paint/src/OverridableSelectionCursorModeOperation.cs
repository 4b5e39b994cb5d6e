using System.Windows.Input;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint;

/// <summary>
/// 支持自定义 悬停光标的默认空操作SelectionCursorModeOperation
/// </summary>
public class OverridableSelectionCursorModeOperation : IModePrepareOperation, IModeOperation, IModeInputPrepareOperation, IModeHoverOperation
{
    /// <summary>
    /// SelectionCursorModeOperation实例
    /// </summary>
    private SelectionCursorModeOperation defaultOperation = new SelectionCursorModeOperation();

    /// <summary>
    /// 当前幻灯片对象
    /// </summary>
    public Slide CurrentSlide
    {
        // Kept on the wrapped default operation, so both always share one slide.
        get => this.defaultOperation.CurrentSlide;
        set => this.defaultOperation.CurrentSlide = value;
    }

    /// <summary>
    /// 响应模式切换的函数
    /// </summary>
    public void OnSwitchOn() => this.defaultOperation.OnSwitchOn();

    /// <summary>
    /// 响应模式切换的函数
    /// </summary>
    public void OnSwitchOff() => this.defaultOperation.OnSwitchOff();

    /// <summary>
    /// 响应指针悬浮的函数，支持修改画布上鼠标指针光标
    /// </summary>
    public void OnHover(ModeInputEventArgs e)
    {
        // 取得 悬停光标
        var cursor = GetHoverCursor(e);

        // 如果 悬停光标存在：修改 光标
        if (cursor != null)
        {
            // A non-null cursor replaces the default hover logic entirely, and the default
            // operation's OnHover is skipped for this event.
            CurrentSlide.Canvas.Cursor = cursor;
        }
        // 否则：默认逻辑
        else
        {
            // Null, the base result, keeps the plain SelectionCursorModeOperation hover behavior.
            this.defaultOperation.OnHover(e);
        }
    }

    /// <summary>
    /// 获取 悬停光标
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    protected virtual Cursor? GetHoverCursor(ModeInputEventArgs e) => null;

    /// <summary>
    /// 输入开始的事件函数
    /// </summary>
    public void OnInputStarting(ModeInputEventArgs e) => this.defaultOperation.OnInputStarting(e);

    /// <summary>
    /// 输入完成的事件函数
    /// </summary>
    public void OnInputCompleted(ModeInputEventArgs e) => this.defaultOperation.OnInputCompleted(e);
}
