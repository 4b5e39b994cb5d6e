namespace Sytazo.Net.Logging;

/// <summary>日志级别，由低到高。</summary>
public enum NetLogLevel
{
    Trace,
    Debug,
    Information,
    Warning,
    Error,
    Critical,
    None,
}

/// <summary>日志事件标识。</summary>
public readonly record struct NetEventId(int Id, string? Name = null);
