namespace Sytazo.IO;

/// <summary>
/// Implementations append lines to a file; the caller does not wait for one call before starting
/// the next.
/// </summary>
internal interface IFileWriter
{
    /// <summary>
    /// 异步方式往文件中追加多行内容
    /// </summary>
    /// <param name="contentList"></param>
    /// <returns></returns>
    Task AppendAllLinesAsync(IEnumerable<string> contentList);
}
