namespace Sytazo.IO;

/// <summary>
/// 日志记录的工作线程
/// </summary>
public interface ILogWriterThreadDispatcher
{
    /// <summary>
    /// Runs writeLog on whatever thread the implementation chooses; the returned task finishes when
    /// that write does.
    /// </summary>
    Task Dispatch(Func<Task> writeLog);
}
