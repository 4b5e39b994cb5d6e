namespace Sytazo.Storage.Encryption;

/// <summary>
/// 文件内容解析器管理器。保存时使用 <see cref="ContentSaveParser"/>；打开时按文档中记录的解析器名称，
/// 从已加载的解析器中选出 <see cref="ContentOpenParser"/>。未设置时内容不经编码。
/// </summary>
public class FileContentParserManager : IFileContentParserManager
{
    /// <summary>
    /// The parser info file sits at this path plus ".xml" and is itself never encoded, so it can be
    /// read before the open parser is known.
    /// </summary>
    private const string ParserInfoPath = "ContentParser";

    private readonly Dictionary<string, IFileContentParser> _parsers = new();

    public string FilePath => ParserInfoPath;

    public IFileContentParser ContentSaveParser { get; private set; } = EmptyFileContentParser.Instance;

    public IFileContentParser ContentOpenParser { get; private set; } = EmptyFileContentParser.Instance;

    /// <summary>
    /// 是否为不经内容解析器读写的文件（解析器信息文件本身）
    /// </summary>
    public static bool IsExceptFile(string relativePath)
    {
        return PathComparisonHelper.IsSameRelativePath(relativePath, ParserInfoPath + ".xml");
    }

    /// <summary>
    /// The save parser is also loaded, so a document saved with it opens again.
    /// </summary>
    public void SetContentSaveParser(IFileContentParser fileContentParser)
    {
        ContentSaveParser = fileContentParser ?? EmptyFileContentParser.Instance;
        LoadFileContentParser(ContentSaveParser);
    }

    /// <summary>
    /// An empty parser name means plain content. A name with no loaded parser throws
    /// NotSupportedFileContentParserException.
    /// </summary>
    public void SetContentOpenParser(FileContentParserSaveInfo parserSaveInfo)
    {
        var name = parserSaveInfo?.ParserName;
        if (string.IsNullOrEmpty(name) || name == EmptyFileContentParser.Instance.Name)
        {
            ContentOpenParser = EmptyFileContentParser.Instance;
            return;
        }

        if (!_parsers.TryGetValue(name, out var parser))
        {
            throw new NotSupportedFileContentParserException(name);
        }

        parser.LoadParserInfo(parserSaveInfo);
        ContentOpenParser = parser;
    }

    public void LoadFileContentParsers(IList<IFileContentParser> fileContentParsers)
    {
        foreach (var parser in fileContentParsers)
        {
            LoadFileContentParser(parser);
        }
    }

    /// <summary>
    /// A parser with the same name replaces the one loaded before.
    /// </summary>
    public void LoadFileContentParser(IFileContentParser fileContentParser)
    {
        _parsers[fileContentParser.Name] = fileContentParser;
    }
}
