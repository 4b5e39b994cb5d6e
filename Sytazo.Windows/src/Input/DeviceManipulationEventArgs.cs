using System.Windows;
using System.Windows.Input;

namespace Sytazo.Windows.Input;

/// <summary>
///     设备操作事件的伪事件基础类。它是该模型所有操作事件的基础类型，将已有的操作事件转为设备事件，可以有效地接近真实的工作环境。
///     你也可以通过 <see cref="P:Sytazo.Windows.Input.DeviceManipulationEventArgs.VirtualType" /> 为操作指定伪设备，从而实现模拟事件的目标，这些操作一般记录在回放文件或者其它远程事件源中。
/// </summary>
public class DeviceManipulationEventArgs
{
    #region 构造函数

    /// <summary>
    ///     使用指定的原始输入参数初始化 <see cref="T:Sytazo.Windows.Input.DeviceManipulationEventArgs" /> 类型的新实例。
    /// </summary>
    /// <param name="args">原始输入参数。</param>
    public DeviceManipulationEventArgs(InputEventArgs args)
    {
        // Nothing is copied, so handlers see and can change the same WPF args object the element
        // raised. The typed subclasses read this same storage through their own OriginEventArgs.
        OriginEventArgs = args;
    }

    #endregion

    #region 公共属性

    /// <summary>
    ///     获取或设置伪设备事件模拟的虚拟设备类型。
    /// </summary>
    public VirtualDeviceType VirtualType { get; set; }

    /// <summary>
    ///     获取或设置操作原始的事件数据。该事件数据是实现模拟操作的依据。
    /// </summary>
    public InputEventArgs OriginEventArgs { get; set; }

    #endregion
}

/// <summary>
///     带参数的设备操纵事件的伪事件参数类型。该事件参数类型是操纵事件伪设备事件中所有带参数的操纵事件的基类型。
/// </summary>
/// <typeparam name="T">他所能支持的操纵事件参数类型。</typeparam>
public class DeviceManipulationEventArgs<T> : DeviceManipulationEventArgs where T : InputEventArgs
{
    #region 构造函数

    /// <summary>
    ///     使用指定的参数初始化 <see cref="T:Sytazo.Windows.Input.DeviceManipulationEventArgs`1" /> 类型的新实例。
    /// </summary>
    /// <param name="args">原始的事件参数。</param>
    public DeviceManipulationEventArgs(InputEventArgs args)
        : base(args)
    {
    }

    #endregion

    #region 公共属性

    /// <summary>
    ///     获取或设置操作原始的事件数据。该事件数据是实现模拟操作的依据。
    /// </summary>
    public new T OriginEventArgs
    {
        // Both properties share the base storage. This cast throws InvalidCastException if
        // something other than a T was stored, either through this constructor, which accepts any
        // InputEventArgs, or by setting the base OriginEventArgs. The concrete subclasses below
        // always pass their matching WPF args type.
        get { return (T)base.OriginEventArgs; }
        // Writing through the typed property updates the base value too, so code holding the
        // object as DeviceManipulationEventArgs sees the same args.
        set { base.OriginEventArgs = value; }
    }

    #endregion
}

/// <summary>
///     表示操纵已经开始的事件参数。该类型相当于 <see cref="T:System.Windows.Input.ManipulationStartedEventArgs" />。
/// </summary>
public class DeviceManipulationStartedEventArgs : DeviceManipulationEventArgs<ManipulationStartedEventArgs>
{
    #region 构造函数

    /// <summary>
    ///     使用指定的操作事件参数来初始化 <see cref="T:Sytazo.Windows.Input.DeviceManipulationStartedEventArgs" /> 类型的新实例。
    /// </summary>
    /// <param name="args"></param>
    public DeviceManipulationStartedEventArgs(ManipulationStartedEventArgs args)
        : base(args)
    {
    }

    #endregion
}

/// <summary>
///     表示操纵中惯性启动的事件参数。相当于 <see cref="T:System.Windows.Input.ManipulationInertiaStartingEventArgs" />。
/// </summary>
public class DeviceManipulationInertiaStartingEventArgs :
    DeviceManipulationEventArgs<ManipulationInertiaStartingEventArgs>
{
    #region 构造函数

    /// <summary>
    ///     使用指定的操作事件参数来初始化 <see cref="T:Sytazo.Windows.Input.DeviceManipulationInertiaStartingEventArgs" /> 类型的新实例。
    /// </summary>
    /// <param name="args"></param>
    public DeviceManipulationInertiaStartingEventArgs(ManipulationInertiaStartingEventArgs args)
        : base(args)
    {
    }

    #endregion
}

/// <summary>
///     表示操纵即将开始的事件参数。该类型相当于 <see cref="T:System.Windows.Input.ManipulationStartingEventArgs" />。
/// </summary>
public class DeviceManipulationStartingEventArgs : DeviceManipulationEventArgs<ManipulationStartingEventArgs>
{
    #region 构造函数

    /// <summary>
    ///     使用指定的操作事件参数来初始化 <see cref="T:Sytazo.Windows.Input.DeviceManipulationStartingEventArgs" /> 类型的新实例。
    /// </summary>
    /// <param name="args"></param>
    public DeviceManipulationStartingEventArgs(ManipulationStartingEventArgs args)
        : base(args)
    {
    }

    #endregion
}

/// <summary>
///     表示操纵随时间发生的事件参数。该类型与 <see cref="T:System.Windows.Input.ManipulationDeltaEventArgs" /> 相当。
/// </summary>
public class DeviceManipulationDeltaEventArgs : DeviceManipulationEventArgs<ManipulationDeltaEventArgs>
{
    #region 构造函数

    /// <summary>
    ///     使用指定的操作事件参数来初始化 <see cref="T:Sytazo.Windows.Input.DeviceManipulationDeltaEventArgs" /> 类型的新实例。
    /// </summary>
    /// <param name="args"></param>
    public DeviceManipulationDeltaEventArgs(ManipulationDeltaEventArgs args)
        : base(args)
    {
    }

    #endregion
}

/// <summary>
///     表示操纵已经完成的事件参数。该类型相当于 <see cref="T:System.Windows.Input.ManipulationCompletedEventArgs" />。
/// </summary>
public class DeviceManipulationCompletedEventArgs : DeviceManipulationEventArgs<ManipulationCompletedEventArgs>
{
    #region 构造函数

    /// <summary>
    ///     使用指定的操作事件参数来初始化 <see cref="T:Sytazo.Windows.Input.DeviceManipulationCompletedEventArgs" /> 类型的新实例。
    /// </summary>
    /// <param name="args"></param>
    public DeviceManipulationCompletedEventArgs(ManipulationCompletedEventArgs args)
        : base(args)
    {
    }

    #endregion
}
