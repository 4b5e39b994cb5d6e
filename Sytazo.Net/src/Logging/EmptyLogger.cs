namespace Sytazo.Net.Logging;

/// <summary>不输出任何内容的日志。</summary>
public sealed class EmptyLogger : INetLogger
{
    public static EmptyLogger Instance { get; } = new();

    private EmptyLogger()
    {
    }

    public void Log<TState>(NetLogLevel logLevel, NetEventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
    {
    }
}
