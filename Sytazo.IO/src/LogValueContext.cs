/*
 * Captures one log entry as an immutable value: the level, the message and an optional exception,
 * plus the local time, managed thread id and thread name read when the constructor runs. ToString
 * renders all of these as a single line.
 */
namespace Sytazo.IO;

/// <summary>
/// 记录器所记录的一条日志所包含的值
/// </summary>
public readonly struct LogValueContext
{
    [System.Diagnostics.DebuggerStepThrough]
    public LogValueContext(LogLevel logLevel, string logMessage, Exception? exception = null)
    {
        this.logLevel = logLevel;
        this.logMessage = logMessage;
        this.exception = exception;
        // The time, thread id and thread name are read here, so the value has to be built on the
        // thread that logs. A context created on a writer thread would record that thread instead.
        this.dateTime = DateTime.Now;
        this.threadId = Thread.CurrentThread.ManagedThreadId;
        // Thread.Name is null for an unnamed thread, and ToString then prints nothing before the
        // colon.
        this.threadName = Thread.CurrentThread.Name;
    }

    private readonly LogLevel logLevel;

    /// <summary>
    /// 日志等级
    /// </summary>
    public LogLevel LogLevel => this.logLevel;

    private readonly string logMessage;

    /// <summary>
    /// 输出日志的消息
    /// </summary>
    public string LogMessage => this.logMessage;

    private readonly Exception? exception;

    /// <summary>
    /// 日志异常：如果有的话
    /// </summary>
    public Exception? Exception => this.exception;

    private readonly DateTime dateTime;

    /// <summary>
    /// 记录时间
    /// </summary>
    public DateTime DateTime => this.dateTime;

    private readonly int threadId;

    /// <summary>
    /// 记录时所在的线程ID
    /// </summary>
    public int ThreadId => this.threadId;

    private readonly string threadName;

    /// <summary>
    /// 记录时所在的线程名字
    /// </summary>
    public string ThreadName => this.threadName;

    /// <summary>
    /// 默认的ToString
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        // Both branches share the same prefix, and the exception text is appended after a space
        // only when an exception is present. Shape: [time,ms][level text][name:id] message.
        if (this.Exception != null)
            return
                $"[{this.DateTime:yyyy-MM-dd HH:mm:ss,fff}][{DefaultLogLevelConverter.LogLevelToText(this.LogLevel)}][{this.ThreadName}:{this.ThreadId}] {this.LogMessage} {this.Exception}";

        return
            $"[{this.DateTime:yyyy-MM-dd HH:mm:ss,fff}][{DefaultLogLevelConverter.LogLevelToText(this.LogLevel)}][{this.ThreadName}:{this.ThreadId}] {this.LogMessage}";
    }
}
