/*
 * Carries state for one stylus stroke from its first raw input onward: the start time, first and
 * latest timestamps, device id, latest input, collected points, attached user data and flags. The
 * renderer that creates it passes itself in, and drawing attributes are read through that renderer
 * on each access. Timestamps, input, device and flags have internal setters, so code outside the
 * assembly can only read them. Cancel only sets a flag and does no work itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Input.StylusPlugIns;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Inks;

/// <summary>
/// 表示一条笔画在书写过程中的上下文信息。
/// </summary>
public class WritingContext
{
    private readonly DateTime _writingStartTime;
    private readonly WritingDynamicRenderer _writingDynamicRenderer;
    private readonly int _deviceId;
    private int _firstTimestamp;
    private int _latestTimestamp;
    private RawStylusInput? _latestStylusInput = null;
    private StylusDevice? _stylusDevice = null;
    private readonly List<StylusPoint> _collectedStylusPoints;
    private bool _isDynamicUpTriggered = default;
    private object? _data = null;
    private bool _isCanceled = default;
    private bool _isProcessedByUI = default;

    internal WritingContext(RawStylusInput rawStylusInput, WritingDynamicRenderer writingDynamicRenderer)
    {
        // Both timestamps start at the first input's timestamp, so a single-sample stroke has zero
        // span between them.
        FirstTimestamp = rawStylusInput.Timestamp;
        LatestTimestamp = rawStylusInput.Timestamp;
        _writingDynamicRenderer = writingDynamicRenderer;
        _deviceId = rawStylusInput.StylusDeviceId;
        _collectedStylusPoints = new List<StylusPoint>();
        // Taken from the wall clock, separately from the input timestamps above.
        _writingStartTime = DateTime.Now;
    }

    /// <summary>
    /// 获取书写开始的时间。
    /// </summary>
    public DateTime WritingStartTime => _writingStartTime;

    /// <summary>
    /// 获取笔画第一个时间戳。
    /// </summary>
    public int FirstTimestamp
    {
        get => _firstTimestamp;
        internal set => _firstTimestamp = value;
    }

    /// <summary>
    /// 获取目前笔画最新的时间戳。
    /// </summary>
    public int LatestTimestamp
    {
        get => _latestTimestamp;
        internal set => _latestTimestamp = value;
    }

    /// <summary>
    /// 获取最新的输入源。
    /// </summary>
    public RawStylusInput? LatestStylusInput
    {
        get => _latestStylusInput;
        internal set => _latestStylusInput = value;
    }

    /// <summary>
    /// 获取或设置与这条笔画关联的 <see cref="StylusDevice"/>。
    /// 可能为 <see langword="null"/>。
    /// </summary>
    [CanBeNull]
    public StylusDevice? StylusDevice
    {
        get => _stylusDevice;
        internal set => _stylusDevice = value;
    }

    /// <summary>
    /// 获取笔画的 <see cref="WritingDynamicRenderer"/> 的引用。
    /// </summary>
    internal WritingDynamicRenderer WritingDynamicRenderer => _writingDynamicRenderer;

    /// <summary>
    /// 获取笔画绘制时所用的绘制属性对象的引用。
    /// </summary>
    public DrawingAttributes? DrawingAttributes => WritingDynamicRenderer?.DrawingAttributes;

    internal int DeviceId => _deviceId;

    /// <summary>
    /// 获取此条笔画采集到的样本点（目前）。
    /// </summary>
    /// <remarks>
    /// 由于事件中会通知被异步执行，这些事件处理程序获取的一定会是当次写字事件中最新的值。
    /// </remarks>
    public List<StylusPoint> CollectedStylusPoints => _collectedStylusPoints;

    internal bool IsDynamicUpTriggered
    {
        get => _isDynamicUpTriggered;
        set => _isDynamicUpTriggered = value;
    }

    /// <summary>
    /// 获取或设置绑定到这条笔画的附加数据。
    /// </summary>
    public object? Data
    {
        get => _data;
        set => _data = value;
    }


    /// <summary>
    /// 取消墨迹呈现器的响应(动态笔画、静态笔画、落下或抬起的渲染器都被忽略)。
    /// </summary>
    [Obsolete("此API极不稳定，请避免使用（小明除外）。此方法仅在WritingStarting时有效。")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void Cancel()
    {
        // Only marks the context; the flag is readable inside the assembly but cannot be cleared,
        // because its setter is private.
        IsCanceled = true;
    }

    internal bool IsCanceled
    {
        get => _isCanceled;
        private set => _isCanceled = value;
    }

    /// <summary>
    /// 获取或设置指示当前比、划墨迹是否已经被独占模式的高亮笔画处理。
    /// </summary>
    internal bool IsProcessedByUI
    {
        get => _isProcessedByUI;
        set => _isProcessedByUI = value;
    }
}
