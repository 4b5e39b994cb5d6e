namespace Sytazo.IO;

/// <summary>
/// 日志的静态入口：调用 <see cref="Initialize"/> 之前记录的日志会被忽略
/// </summary>
public static class Log
{
    private static Logger? logger;

    /// <summary>
    /// 按配置构建日志文件记录器，之后的日志将写入这些文件
    /// </summary>
    /// <param name="configuration"></param>
    public static void Initialize(LoggerConfiguration configuration)
    {
        var newLogger = new Logger(configuration);
        foreach (var action in configuration.LoggerDisposerConfigurationList)
            action(newLogger);
        logger = newLogger;
    }

    public static void Debug(string message) => Write(LogLevel.Debug, message, null);

    public static void Info(string message) => Write(LogLevel.Information, message, null);

    public static void Warn(string message, Exception? exception = null) => Write(LogLevel.Warning, message, exception);

    public static void Error(string message, Exception? exception = null) => Write(LogLevel.Error, message, exception);

    public static void Error(Exception exception) => Write(LogLevel.Error, string.Empty, exception);

    private static void Write(LogLevel logLevel, string message, Exception? exception)
    {
        logger?.Write(new LogValueContext(logLevel, message, exception));
    }

    /// <summary>
    /// 把日志放入队列，再通过调度器在工作线程中批量写入文件，每次只有一批在写
    /// </summary>
    private sealed class Logger : ILoggerDisposer
    {
        private readonly LogLevel logLevel;
        private readonly List<ILoggerFileWriter> writerList;
        private readonly ILogWriterThreadDispatcher? dispatcher;
        private readonly object locker = new();
        private List<LogValueContext> queue = new();
        private Task writing = Task.CompletedTask;

        public Logger(LoggerConfiguration configuration)
        {
            this.logLevel = configuration.LogLevel;
            this.writerList = configuration.Build();
            this.dispatcher = configuration.LogWriterThreadDispatcher;
        }

        public void Write(LogValueContext context)
        {
            if (context.LogLevel < this.logLevel)
                return;

            lock (this.locker)
            {
                this.queue.Add(context);
                if (this.queue.Count > 1)
                    return; // 已经有一批等待写入，它会带上这一条

                this.writing = this.writing.ContinueWith(_ => this.dispatcher == null
                    ? Task.Run(this.WriteQueuedAsync)
                    : this.dispatcher.Dispatch(this.WriteQueuedAsync)).Unwrap();
            }
        }

        private Task WriteQueuedAsync()
        {
            List<LogValueContext> contextList;
            lock (this.locker)
            {
                contextList = this.queue;
                this.queue = new();
            }

            return Task.WhenAll(this.writerList.Select(writer => writer.LogAsync(contextList)));
        }

        public Task NotifyAndWaitLoggerDisposedAsync()
        {
            lock (this.locker)
                return this.writing;
        }
    }
}
