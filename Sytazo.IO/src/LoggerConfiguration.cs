using System.Text;

namespace Sytazo.IO;

/// <summary>
/// Trace and Debug entries match none of the built-in predicates, so they can reach only custom
/// writers added through LoggerFileWriterList.
/// </summary>
public class LoggerConfiguration
{
    #region 配置

    /// <summary>
    /// 日志最低级别
    /// </summary>
    private LogLevel logLevel;

    /// <summary>
    /// 最后发生错误日志的文件路径名
    /// </summary>
    public const string LastFatalLoggerFileName = "last_fatal.txt";

    /// <summary>
    /// 所有严重错误日志的文件路径名
    /// </summary>
    public const string AllFatalLoggerFileName = "all_fatal.txt";

    /// <summary>
    /// 最后消息日志的文件路径名
    /// </summary>
    public const string LastMessageLoggerFileName = "last_message.txt";

    /// <summary>
    /// 所有消息日志的文件路径名
    /// </summary>
    public const string AllMessageLoggerFileName = "all_message.txt";

    /// <summary>
    /// 最后普通日志的文件路径名
    /// </summary>
    public const string LastInfoLoggerFileName = "last_info.txt";

    /// <summary>
    /// 所有普通日志的文件路径名
    /// </summary>
    public const string AllInfoLoggerFileName = "all_info.txt";

    /// <summary>
    /// 日志记录者的文件列表
    /// </summary>
    private List<ILoggerFileWriter> loggerFileWriterList;

    /// <summary>
    /// 日志值的格式器
    /// </summary>
    private ILogValuesFormatter commonLogValuesFormatter;

    /// <summary>
    /// 日志保存目录
    /// </summary>
    private string logFolder;

    /// <summary>
    /// 记录最后发生的错误的日志文件
    /// </summary>
    private string lastFatalLoggerFile;

    /// <summary>
    /// 所有发生的错误都记录到这个文件路径的日志文件
    /// </summary>
    private string allFatalLoggerFile;

    /// <summary>
    /// 日志值的格式器不为null，则使用此格式器
    /// </summary>
    private ILogValuesFormatter fatalLogValuesFormatter;

    /// <summary>
    /// 记录最后记录的消息日志的日志文件
    /// </summary>
    private string lastMessageLoggerFile;

    /// <summary>
    /// 把发生的重要的消息统一记录到这个文件路径的日志文件
    /// </summary>
    private string allMessageLoggerFile;

    /// <summary>
    /// 消息值的格式器不为null，则使用此格式器
    /// </summary>
    private ILogValuesFormatter messageLogValuesFormatter;

    /// <summary>
    /// 记录最后记录的普通日志的日志文件
    /// </summary>
    private string lastInfoLoggerFile;

    /// <summary>
    /// 把所有普通日志统一记录到这个文件路径的日志文件
    /// </summary>
    private string allInfoLoggerFile;

    /// <summary>
    /// 普通日志值的格式器不为null，则使用此格式器
    /// </summary>
    private ILogValuesFormatter infoLogValuesFormatter;

    /// <summary>
    /// 日志文件最大被允许的最大大小，以B为单位
    /// 1 * 1024 * 1024 为1MB 10 * 1024 * 1024 为 10 MB
    /// </summary>
    private long defaultMaximumFileSize = -1;

    /// <summary>
    /// 日志文件如果是按大小回滚的，那么默认对以多少个文件为界限
    /// </summary>
    private int defaultMaxSizeRollBackups = 5;

    /// <summary>
    /// 默认的文本编码是UTF8
    /// </summary>
    public Encoding DefaultEncoding => Encoding.UTF8;

    /// <summary>
    /// 自定义日志记录到文件的工作线程的调度器
    /// </summary>
    private ILogWriterThreadDispatcher logWriterThreadDispatcher;

    #endregion

    #region 构造函数

    /// <summary>
    /// Leaves every path null. Unless paths are assigned or SetLogFolder is called before Build, no
    /// built-in writer is created and Build returns only the LoggerFileWriterList entries, or an
    /// empty list.
    /// </summary>
    public LoggerConfiguration()
    {
    }

    /// <summary>
    /// 快捷构造，设置日志文件夹，并在其中配置6个日志文件路径
    /// </summary>
    /// <param name="logFolder"></param>
    public LoggerConfiguration(string logFolder)
    {
        // 快捷配置文件
        this.SetLogFolder(logFolder);
    }

    #endregion

    #region 属性

    /// <summary>
    /// 日志等级
    /// </summary>
    public LogLevel LogLevel
    {
        get => this.logLevel;
        set => this.logLevel = value;
    }

    /// <summary>
    /// 这个日志文件记录器列表
    /// </summary>
    public List<ILoggerFileWriter> LoggerFileWriterList
    {
        // May be null, in which case Build adds no custom writers. Entries are appended after the
        // built-in writers and used as they are, without any formatter from this configuration.
        get => this.loggerFileWriterList;
        set => this.loggerFileWriterList = value;
    }

    /// <summary>
    /// 公共日志格式器，如果某类日志设置的格式器为null，将会自动使用这个格式器
    /// </summary>
    public ILogValuesFormatter CommonLogValuesFormatter
    {
        // The setter is private, so outside code changes this through SetCommonLogValuesFormatter,
        // which also fills the category formatters that are still null.
        get => this.commonLogValuesFormatter;
        private set => this.commonLogValuesFormatter = value;
    }

    /// <summary>
    /// 日志保存目录
    /// </summary>
    public string LogFolder
    {
        // Set only by SetLogFolder, already expanded to an absolute path. The six file paths are
        // plain strings afterwards and do not follow later changes to it.
        get => this.logFolder;
        private set => this.logFolder = value;
    }

    #region LastFatalLoggerFile/AllFatalLoggerFile/FatalLogValuesFormatter

    /// <summary>
    /// 记录最后发生的致命错误的日志文件
    /// </summary>
    public string LastFatalLoggerFile
    {
        get => this.lastFatalLoggerFile;
        // Relative paths are resolved against the current directory at the moment of assignment,
        // not at Build time. Null and empty strings are stored unchanged, and Build treats an
        // empty string as absent.
        set
        {
            // 自动展开为绝对路径
            if (!string.IsNullOrEmpty(value))
                value = Path.GetFullPath(value);
            this.lastFatalLoggerFile = value;
        }
    }

    /// <summary>
    /// 把发生的严重错误统一记录到这个文件路径的日志文件
    /// </summary>
    public string AllFatalLoggerFile
    {
        get => this.allFatalLoggerFile;
        set
        {
            // 自动展开为绝对路径
            if (!string.IsNullOrEmpty(value))
                value = Path.GetFullPath(value);
            this.allFatalLoggerFile = value;
        }
    }

    /// <summary>
    /// 严重日志值的格式器不为null，则使用此格式器
    /// </summary>
    public ILogValuesFormatter FatalLogValuesFormatter
    {
        // Null until assigned or filled by SetCommonLogValuesFormatter. Build fills it before
        // constructing the fatal writer.
        get => this.fatalLogValuesFormatter;
        set => this.fatalLogValuesFormatter = value;
    }

    #endregion

    #region LastMessageLoggerFile/AllMessageLoggerFile/MessageLogValuesFormatter

    /// <summary>
    /// 记录最后记录的消息日志的日志文件
    /// </summary>
    public string LastMessageLoggerFile
    {
        get => this.lastMessageLoggerFile;
        // Same expansion rule as LastFatalLoggerFile, and the same holds for the other path
        // setters below.
        set
        {
            // 自动展开为绝对路径
            if (!string.IsNullOrEmpty(value))
                value = Path.GetFullPath(value);
            this.lastMessageLoggerFile = value;
        }
    }

    /// <summary>
    /// 把发生的重要的消息统一记录到这个文件路径的日志文件
    /// </summary>
    public string AllMessageLoggerFile
    {
        get => this.allMessageLoggerFile;
        set
        {
            // 自动展开为绝对路径
            if (!string.IsNullOrEmpty(value))
                value = Path.GetFullPath(value);
            this.allMessageLoggerFile = value;
        }
    }

    /// <summary>
    /// 消息值的格式器不为null，则使用此格式器
    /// </summary>
    public ILogValuesFormatter MessageLogValuesFormatter
    {
        get => this.messageLogValuesFormatter;
        set => this.messageLogValuesFormatter = value;
    }

    #endregion

    #region LastInfoLoggerFile/AllInfoLoggerFile/InfoLogValuesFormatter

    /// <summary>
    /// 记录最后记录的普通日志的日志文件
    /// </summary>
    public string LastInfoLoggerFile
    {
        get => this.lastInfoLoggerFile;
        set
        {
            // 自动展开为绝对路径
            if (!string.IsNullOrEmpty(value))
                value = Path.GetFullPath(value);
            this.lastInfoLoggerFile = value;
        }
    }

    /// <summary>
    /// 把所有普通日志统一记录到这个文件路径的日志文件
    /// </summary>
    public string AllInfoLoggerFile
    {
        get => this.allInfoLoggerFile;
        set
        {
            // 自动展开为绝对路径
            if (!string.IsNullOrEmpty(value))
                value = Path.GetFullPath(value);
            this.allInfoLoggerFile = value;
        }
    }

    /// <summary>
    /// 普通日志值的格式器不为null，则使用此格式器
    /// </summary>
    public ILogValuesFormatter InfoLogValuesFormatter
    {
        get => this.infoLogValuesFormatter;
        set => this.infoLogValuesFormatter = value;
    }

    #endregion

    /// <summary>
    /// 日志文件最大被允许的最大大小，以B为单位
    /// 1 * 1024 * 1024 为1MB 10 * 1024 * 1024 为 10 MB
    /// </summary>
    public long DefaultMaximumFileSize
    {
        // Not checked here. Build passes it unchanged to each DefaultFileWriter it creates, so all
        // built-in writers share one size limit.
        get => this.defaultMaximumFileSize;
        set => this.defaultMaximumFileSize = value;
    }

    /// <summary>
    /// 日志文件如果是按大小回滚的，那么默认对以多少个文件为界限
    /// </summary>
    public int DefaultMaxSizeRollBackups
    {
        // Also passed unchanged to every built-in DefaultFileWriter. It is not validated, so zero
        // or negative values go through as given.
        get => this.defaultMaxSizeRollBackups;
        set => this.defaultMaxSizeRollBackups = value;
    }

    /// <summary>
    /// 自定义日志记录到文件的工作线程的调度器
    /// </summary>
    public ILogWriterThreadDispatcher LogWriterThreadDispatcher
    {
        get => this.logWriterThreadDispatcher;
        set => this.logWriterThreadDispatcher = value;
    }

    #endregion

    #region 构建方法

    /// <summary>
    /// 根据配置情况构建出一些列的日志文件记录器，这些记录器将是最终的
    /// </summary>
    /// <returns></returns>
    internal List<ILoggerFileWriter> Build()
    {
        // 创建所有需要的文件夹
        this.CreateLogFileFolder(this.LastFatalLoggerFile, this.AllFatalLoggerFile, this.LastMessageLoggerFile,
            this.AllMessageLoggerFile, this.LastInfoLoggerFile, this.AllInfoLoggerFile);

        // 最后文件必须新生成，如果已经存在则删除它
        DeleteWhenFileExists(this.LastFatalLoggerFile, this.LastMessageLoggerFile, this.LastInfoLoggerFile);

        // Folders were created and the "last" files deleted above, before any writer exists.
        // Calling Build a second time repeats the deletion.
        var resultList = new List<ILoggerFileWriter>();

        // 如果公共的日志格式器是null，那么创建一套默认的
        if (this.CommonLogValuesFormatter == null)
            this.CommonLogValuesFormatter = new DefaultLogValuesFormatter();

        // This must run before the writers are constructed: it copies the common formatter into
        // every category formatter still null, so no LoggerFileWriter receives a null formatter.
        // It also changes this configuration, so after Build the category formatter properties
        // read back non-null.
        this.SetCommonLogValuesFormatter(this.CommonLogValuesFormatter);

        // 添加Fatal记录器
        if (IsNotAllNull(this.LastFatalLoggerFile, this.AllFatalLoggerFile))
        {
            // Each category gets one DefaultFileWriter for both its last and all files. A category
            // is built when at least one of its two paths is non-empty, for example last set and
            // all empty.
            var logFileWriter =
                new LoggerFileWriter(BuildFileWriter(this.LastFatalLoggerFile, this.AllFatalLoggerFile),
                    context => context.LogLevel == LogLevel.Critical,
                    this.FatalLogValuesFormatter);
            resultList.Add(logFileWriter);
        }

        // 添加Message记录器
        if (IsNotAllNull(this.LastMessageLoggerFile, this.AllMessageLoggerFile))
        {
            // Critical matches here as well as in the fatal writer, so a single Critical entry is
            // written to both the fatal files and the message files.
            var logFileWriter =
                new LoggerFileWriter(BuildFileWriter(this.LastMessageLoggerFile, this.AllMessageLoggerFile),
                    context => context.LogLevel == LogLevel.Error ||
                               context.LogLevel == LogLevel.Warning ||
                               context.LogLevel == LogLevel.Critical,
                    this.MessageLogValuesFormatter);
            resultList.Add(logFileWriter);
        }

        // 添加Info记录器
        if (IsNotAllNull(this.LastInfoLoggerFile, this.AllInfoLoggerFile))
        {
            // Only Information matches here, so Trace and Debug entries are dropped by all three
            // built-in writers.
            var logFileWriter =
                new LoggerFileWriter(BuildFileWriter(this.LastInfoLoggerFile, this.AllInfoLoggerFile),
                    context => context.LogLevel == LogLevel.Information,
                    this.InfoLogValuesFormatter);
            resultList.Add(logFileWriter);
        }

        // Custom writers come after the built-in ones, and the returned list keeps that order.
        if (this.LoggerFileWriterList != null)
            resultList.AddRange(this.LoggerFileWriterList);

        return resultList;
    }

    /// <summary>
    /// The size limit and backup count are read at Build time and passed by value, so changing the
    /// properties afterwards does not affect writers already built.
    /// </summary>
    private IFileWriter BuildFileWriter(string lastLogFilePath, string allLogFilePath)
    {
        return new DefaultFileWriter(lastLogFilePath, allLogFilePath,
            this.DefaultMaximumFileSize, this.DefaultMaxSizeRollBackups);
    }

    #endregion

    #region 私有方法

    /// <summary>
    /// 如果两个字符串都为null或者空字符串，则返回false
    /// </summary>
    /// <param name="str1"></param>
    /// <param name="str2"></param>
    /// <returns></returns>
    private static bool IsNotAllNull(string? str1, string? str2)
    {
        // Example: ("", null) returns false and the category is skipped, while (null, "x.txt")
        // returns true.
        if (string.IsNullOrEmpty(str1) && string.IsNullOrEmpty(str2))
            return false;

        return true;
    }

    /// <summary>
    /// 如果文件存在则删除之
    /// </summary>
    /// <param name="logFilePathList"></param>
    private static void DeleteWhenFileExists(params string[] logFilePathList)
    {
        foreach (var logFilePath in logFilePathList)
        {
            // Null and empty entries come from unset or disabled paths and are skipped.
            if (string.IsNullOrEmpty(logFilePath))
                continue;

            if (File.Exists(logFilePath))
            {
                // Any exception from File.Delete is ignored: the file stays in place and Build
                // carries on.
                try
                {
                    File.Delete(logFilePath);
                }
                catch (Exception)
                {
                }
            }
        }
    }

    /// <summary>
    /// 创建所有日志文件所在文件夹
    /// </summary>
    /// <param name="logFilePathList"></param>
    private void CreateLogFileFolder(params string[] logFilePathList)
    {
        // Null and empty paths are dropped first, and Distinct collapses repeated folders, so six
        // files in one folder lead to a single CreateDirectory call.
        var folderList = logFilePathList.Where(temp => !string.IsNullOrEmpty(temp))
            .Select(Path.GetDirectoryName)
            .Distinct()
            .ToList()!;
        foreach (var folder in folderList)
        {
            // Directory.CreateDirectory also creates missing parent folders and does nothing when
            // the folder already exists.
            Directory.CreateDirectory(folder);
        }
    }

    #endregion

    #region 快捷配置方法

    /// <summary>
    /// 如果调用了静态构造方法将会调用它
    /// </summary>
    /// <param name="logFolder"></param>
    /// <returns></returns>
    public LoggerConfiguration SetLogFolder(string logFolder)
    {
        // The folder is expanded first so that all six combined paths are absolute.
        logFolder = Path.GetFullPath(logFolder);
        this.LogFolder = logFolder;

        // Only null paths are filled, so a path assigned earlier is kept, including an empty
        // string used to disable a file. Example: with AllInfoLoggerFile set to "", Build still
        // creates the info writer from last_info.txt alone.
        if (this.LastFatalLoggerFile == null)
            this.LastFatalLoggerFile = Path.Combine(logFolder, LastFatalLoggerFileName);

        if (this.AllFatalLoggerFile == null)
            this.AllFatalLoggerFile = Path.Combine(logFolder, AllFatalLoggerFileName);

        if (this.LastMessageLoggerFile == null)
            this.LastMessageLoggerFile = Path.Combine(logFolder, LastMessageLoggerFileName);

        if (this.AllMessageLoggerFile == null)
            this.AllMessageLoggerFile = Path.Combine(logFolder, AllMessageLoggerFileName);

        if (this.LastInfoLoggerFile == null)
            this.LastInfoLoggerFile = Path.Combine(logFolder, LastInfoLoggerFileName);

        if (this.AllInfoLoggerFile == null)
            this.AllInfoLoggerFile = Path.Combine(logFolder, AllInfoLoggerFileName);

        // Returns this so that configuration calls can be chained.
        return this;
    }

    /// <summary>
    /// 设置公共的格式器
    /// </summary>
    /// <param name="logValuesFormatter"></param>
    /// <returns></returns>
    public LoggerConfiguration SetCommonLogValuesFormatter(ILogValuesFormatter logValuesFormatter)
    {
        // The common formatter is replaced every time, but category formatters that are already
        // set are kept. Calling this twice with different formatters leaves the categories on the
        // first one.
        this.CommonLogValuesFormatter = logValuesFormatter;

        // 给每个公共配置都设置为这个格式器
        if (this.FatalLogValuesFormatter == null)
            this.FatalLogValuesFormatter = logValuesFormatter;

        if (this.MessageLogValuesFormatter == null)
            this.MessageLogValuesFormatter = logValuesFormatter;

        if (this.InfoLogValuesFormatter == null)
            this.InfoLogValuesFormatter = logValuesFormatter;


        return this;
    }

    /// <summary>
    /// 手动修改 LoggerDisposer
    /// </summary>
    /// <param name="action"></param>
    public LoggerConfiguration ConfigureLoggerDisposer(Action<ILoggerDisposer> action)
    {
        // Actions are only stored here; this class never invokes them.
        this.LoggerDisposerConfigurationList.Add(action);
        return this;
    }

    /// <summary>
    /// Created once per instance and never null. ConfigureLoggerDisposer appends to it in call
    /// order, duplicates included.
    /// </summary>
    internal List<Action<ILoggerDisposer>> LoggerDisposerConfigurationList { get; } = new();

    #endregion
}
