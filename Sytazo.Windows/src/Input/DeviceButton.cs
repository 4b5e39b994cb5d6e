namespace Sytazo.Windows.Input;

/// <summary>
///     表示产生输入的设备按键。触控笔的笔尖和触摸都记为主键。
/// </summary>
public enum DeviceButton
{
    /// <summary>
    ///     没有按键。
    /// </summary>
    None,

    /// <summary>
    ///     主键：鼠标左键、笔尖或手指。
    /// </summary>
    Left,

    /// <summary>
    ///     与 <see cref="Left" /> 相同。
    /// </summary>
    LeftButton = Left,

    /// <summary>
    ///     与 <see cref="Left" /> 相同。
    /// </summary>
    Primary = Left,

    /// <summary>
    ///     与 <see cref="Left" /> 相同。
    /// </summary>
    Button1 = Left,

    /// <summary>
    ///     上下文键：鼠标右键或笔杆键。
    /// </summary>
    Right,

    /// <summary>
    ///     与 <see cref="Right" /> 相同。
    /// </summary>
    Context = Right,

    /// <summary>
    ///     与 <see cref="Right" /> 相同。
    /// </summary>
    Button2 = Right,

    /// <summary>
    ///     鼠标中键。
    /// </summary>
    Middle,

    /// <summary>
    ///     与 <see cref="Middle" /> 相同。
    /// </summary>
    Button3 = Middle,

    /// <summary>
    ///     触控笔的橡皮擦端。
    /// </summary>
    Eraser,
}
