namespace Sytazo.IO;

/// <summary>
/// 日志值格式化
/// </summary>
public interface ILogValuesFormatter
{
    /// <summary>
    /// 格式化一个Log
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    string Format(in LogValueContext context);
}
