using System.Windows.Input;

namespace Sytazo.Windows.Input;

/// <summary>
///     表示与设备无关的一次输入（按下、移动、抬起或悬停）的数据。
/// </summary>
public class DeviceInputEventArgs : EventArgs
{
    private readonly IEnumerable<StylusPoint>? _stylusPoints;

    /// <summary>
    ///     使用设备编号、类型和按键初始化没有位置的输入数据。
    /// </summary>
    public DeviceInputEventArgs(int id, DeviceType type, DeviceButton button)
        : this(id, new Point(), type, button)
    {
    }

    /// <summary>
    ///     使用设备编号、位置、类型、按键、触摸点和原始事件初始化输入数据。
    /// </summary>
    /// <param name="id">设备输入编号，同一次按下到抬起的输入编号相同。</param>
    /// <param name="position">相对于输入容器的位置。</param>
    /// <param name="type">设备类型。</param>
    /// <param name="button">设备按键。</param>
    /// <param name="stylusPoints">触摸点数据；为 null 时由位置生成一个点。</param>
    /// <param name="originEventArgs">产生该输入的原始事件。</param>
    public DeviceInputEventArgs(int id, Point position, DeviceType type = DeviceType.Touch, DeviceButton button = DeviceButton.Left,
        IEnumerable<StylusPoint>? stylusPoints = null, InputEventArgs? originEventArgs = null)
    {
        Id = id;
        Position = position;
        Type = type;
        Button = button;
        _stylusPoints = stylusPoints;
        OriginEventArgs = originEventArgs;
    }

    /// <summary>
    ///     获取设备输入编号。
    /// </summary>
    public int Id { get; }

    /// <summary>
    ///     获取相对于输入容器的位置。
    /// </summary>
    public Point Position { get; }

    /// <summary>
    ///     获取设备类型。
    /// </summary>
    public DeviceType Type { get; }

    /// <summary>
    ///     获取设备按键。
    /// </summary>
    public DeviceButton Button { get; }

    /// <summary>
    ///     获取或设置该输入被模拟或标记成的虚拟设备类型。
    /// </summary>
    public VirtualDeviceType VirtualType { get; set; }

    /// <summary>
    ///     获取产生该输入的原始事件；模拟的输入没有原始事件。
    /// </summary>
    public InputEventArgs? OriginEventArgs { get; }

    /// <summary>
    ///     获取该输入的触摸点。没有触摸点数据时返回由位置生成的一个点。
    /// </summary>
    public StylusPointCollection GetStylusPoints()
        => _stylusPoints is null
            ? new StylusPointCollection(new[] { new StylusPoint(Position.X, Position.Y) })
            : new StylusPointCollection(_stylusPoints);
}
