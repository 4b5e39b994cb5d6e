namespace Sytazo.Windows.Input;

/// <summary>
///     表示产生输入的设备类型。
/// </summary>
public enum DeviceType
{
    /// <summary>
    ///     鼠标。
    /// </summary>
    Mouse,

    /// <summary>
    ///     触摸。
    /// </summary>
    Touch,

    /// <summary>
    ///     手指，与 <see cref="Touch" /> 相同。
    /// </summary>
    Finger = Touch,

    /// <summary>
    ///     触控笔。
    /// </summary>
    Stylus,

    /// <summary>
    ///     键盘。
    /// </summary>
    KeyBoard,

    /// <summary>
    ///     键盘，与 <see cref="KeyBoard" /> 相同。
    /// </summary>
    Keyboard = KeyBoard,
}
