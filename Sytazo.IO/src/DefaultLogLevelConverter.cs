using System.Runtime.CompilerServices;

namespace Sytazo.IO
{
    /// <summary>
    /// 默认的日志级别转换器
    /// </summary>
    public static class DefaultLogLevelConverter
    {
        /// <summary>
        /// 日志等级转为文本
        /// </summary>
        /// <param name="logLevel"></param>
        /// <returns></returns>
        public static string LogLevelToText(LogLevel logLevel) => logLevel switch
        {
            LogLevel.Critical => "Fatal",
            LogLevel.Error => "Error",
            LogLevel.Warning => "Warn",
            LogLevel.Information => "Info",
            LogLevel.Debug => "Debug",
            LogLevel.Trace => "Trace",
            LogLevel.None => "None",
            _ => string.Empty,
        };
    }
}
