namespace Sytazo.IO;

internal class LoggerFileWriter : ILoggerFileWriter
{
    private readonly IFileWriter fileWriter;
    private readonly Func<LogValueContext, bool> matchFunc;
    private readonly ILogValuesFormatter logValuesFormatter;

    public LoggerFileWriter(IFileWriter fileWriter, Func<LogValueContext, bool> matchFunc
        , ILogValuesFormatter logValuesFormatter)
    {
        this.fileWriter = fileWriter;
        this.matchFunc = matchFunc;
        this.logValuesFormatter = logValuesFormatter;
    }

    public IFileWriter FileWriter => this.fileWriter;

    private Func<LogValueContext, bool> MatchFunc => this.matchFunc;

    public ILogValuesFormatter LogValuesFormatter => this.logValuesFormatter;

    /// <summary>
    /// The Where/Select query is lazy, so matching and formatting happen while AppendAllLinesAsync
    /// enumerates it. An empty or fully filtered batch still reaches the file writer as an empty
    /// sequence.
    /// </summary>
    public Task LogAsync(IEnumerable<LogValueContext> contextList)
    {
        // 选择出满足情况的内容，并将其格式化为字符串
        var contentList = contextList.Where(this.MatchFunc)
            .Select(context => this.LogValuesFormatter.Format(context));

        // 将日志写入到文件
        return this.FileWriter.AppendAllLinesAsync(contentList);
    }
}
