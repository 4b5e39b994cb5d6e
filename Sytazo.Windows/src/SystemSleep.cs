/*
 * Calls `SetThreadExecutionState` once to reset the idle timers. Without the continuous flag the
 * request is not held, so callers repeat it while sleep should be prevented.
 */
using System.Runtime.InteropServices;

namespace Sytazo.Windows;

/// <summary>
/// 阻止系统因空闲而休眠或关闭显示器（例如播放视频时）。
/// </summary>
public static class SystemSleep
{
    private const uint EsSystemRequired = 0x00000001;
    private const uint EsDisplayRequired = 0x00000002;

    /// <summary>
    /// 重置系统的空闲计时。
    /// </summary>
    /// <param name="keepDisplayOn">是否同时重置显示器的空闲计时。</param>
    public static void ResetIdle(bool keepDisplayOn)
        => SetThreadExecutionState(keepDisplayOn ? EsSystemRequired | EsDisplayRequired : EsSystemRequired);

    [DllImport("kernel32.dll")]
    private static extern uint SetThreadExecutionState(uint flags);
}
