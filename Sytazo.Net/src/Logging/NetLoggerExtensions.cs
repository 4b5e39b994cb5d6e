namespace Sytazo.Net.Logging;

/// <summary>按级别写一条文本日志。</summary>
public static class NetLoggerExtensions
{
    public static void LogDebug(this INetLogger logger, string message) => Log(logger, NetLogLevel.Debug, message);

    public static void LogInformation(this INetLogger logger, string message) => Log(logger, NetLogLevel.Information, message);

    public static void LogWarning(this INetLogger logger, string message) => Log(logger, NetLogLevel.Warning, message);

    public static void LogError(this INetLogger logger, string message) => Log(logger, NetLogLevel.Error, message);

    private static void Log(INetLogger logger, NetLogLevel level, string message) =>
        logger.Log(level, default, message, null, static (state, _) => state);
}
