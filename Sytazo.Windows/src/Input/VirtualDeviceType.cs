namespace Sytazo.Windows.Input;

/// <summary>
///     表示一次输入被模拟或标记成的虚拟设备类型。
/// </summary>
public enum VirtualDeviceType
{
    /// <summary>
    ///     没有虚拟设备，输入即真实设备的输入。
    /// </summary>
    None,

    /// <summary>
    ///     按鼠标处理。
    /// </summary>
    Mouse,

    /// <summary>
    ///     按触摸处理。
    /// </summary>
    Touch,

    /// <summary>
    ///     输入在容差内结束，是一次点击。
    /// </summary>
    Tap,

    /// <summary>
    ///     输入已移动超出容差，是一次拖动。
    /// </summary>
    Move,

    /// <summary>
    ///     按橡皮擦处理。
    /// </summary>
    Eraser,

    /// <summary>
    ///     被防误触拒绝的手掌输入。
    /// </summary>
    PalmReject,

    /// <summary>
    ///     输入已被取消。
    /// </summary>
    Cancel,

    /// <summary>
    ///     目标不能响应或已失去捕获。
    /// </summary>
    LostCapture,

    /// <summary>
    ///     由文字输入产生。
    /// </summary>
    TextInput,
}
