namespace Sytazo.IO;

/// <summary>
/// 错误日志的旧入口，转给 <see cref="Log"/>
/// </summary>
public static class LogService
{
    public static void WriteError(string message, Exception exception) => Log.Error(message, exception);
}
