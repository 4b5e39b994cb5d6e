/*
 * Turns a button and the device type it came from into a fixed English label, so input from mouse,
 * touch and stylus can be named in one consistent way.
 */
#nullable enable


namespace Sytazo.Windows.Input;

/// <summary>
///     设备按键扩展类型。它是一个静态类，这表明其内部仅包含扩展方法，你不能且没有任何理由创建该类型的实例。
///     你可以通过调用 <see cref="M:Sytazo.Windows.Input.DeviceButtonExtensions.GetName(Sytazo.Windows.Input.DeviceButton,Sytazo.Windows.Input.DeviceType)" /> 方法，获取输入设备的内嵌按键的描述名称。
/// </summary>
public static class DeviceButtonExtensions
{
    #region 公共方法

    /// <summary>
    ///     获取执行指定按键的设备名称。
    /// </summary>
    /// <param name="button">指定的按键。</param>
    /// <param name="type">类型。</param>
    /// <returns>表示指定按键的名称。</returns>
    public static string GetName(this DeviceButton button, DeviceType type)
    {
        // The device type is checked first and the button second. Touch ignores the button
        // entirely. For a mouse, every button other than LeftButton gives "RightButton", so
        // Context on a mouse yields "RightButton". For a stylus, only LeftButton, Context and
        // Eraser have labels. Any other pairing, including any other device type, falls back to
        // "Unknown", so the result is never null.
        return type switch
        {
            DeviceType.Mouse   => button == DeviceButton.LeftButton ? "LeftButton" : "RightButton",
            DeviceType.Touch   => "Touch",
            DeviceType.Stylus  => button switch
            {
                DeviceButton.LeftButton => "Stylus",
                DeviceButton.Context    => "Barrel",
                DeviceButton.Eraser     => "Eraser",
                _                       => "Unknown"
            },
            _ => "Unknown"
        };
    }

    #endregion
}
