namespace Sytazo.Storage.Encryption;

public interface IFileContentParserManager
{
    /// <summary>
    /// 文件相对于储存包的相对路径
    /// </summary>
    string FilePath { get; }
    
    /// <summary>
    /// 包含当前的保存解析器
    /// </summary>
    IFileContentParser ContentSaveParser { get; }
    
    /// <summary>
    /// 包含当前解析器的打开模式
    /// </summary>
    IFileContentParser ContentOpenParser { get; }

    /// <summary>
    /// 设置文件内容解析器，当前存储使用的解析器
    /// </summary>
    /// <param name="fileContentParser"></param>
    void SetContentSaveParser(IFileContentParser fileContentParser);

    /// <summary>
    /// 设置文件内容获取解析器，当前打开使用的解析器
    /// </summary>
    /// <param name="parserSaveInfo"></param>
    void SetContentOpenParser(FileContentParserSaveInfo parserSaveInfo);

    /// <summary>
    /// 加载所有文件解析器
    /// </summary>
    /// <param name="fileContentParsers"></param>
    void LoadFileContentParsers(IList<IFileContentParser> fileContentParsers);

    /// <summary>
    /// 加载单个文件解析器
    /// </summary>
    /// <param name="fileContentParser"></param>
    void LoadFileContentParser(IFileContentParser fileContentParser);
}
