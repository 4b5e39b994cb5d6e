namespace Sytazo.IO;

/// <summary>
/// Lets owners flush pending logs and release files before they exit.
/// </summary>
public interface ILoggerDisposer
{
    /// <summary>
    /// 通知记录器该清理资源了
    /// </summary>
    /// <returns></returns>
    Task NotifyAndWaitLoggerDisposedAsync();
}
