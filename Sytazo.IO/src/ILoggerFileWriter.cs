namespace Sytazo.IO;

/// <summary>
/// Receives batches of entries and writes only those it accepts.
/// </summary>
public interface ILoggerFileWriter
{
    /// <summary>
    /// 异步的方式记录日志
    /// </summary>
    /// <param name="contextList"></param>
    /// <returns></returns>
    Task LogAsync(IEnumerable<LogValueContext> contextList);
}
