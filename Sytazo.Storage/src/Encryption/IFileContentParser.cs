namespace Sytazo.Storage.Encryption;

public interface IFileContentParser
{
    string Name { get; }
    string FileExtensionName { get; }

    /// <summary>
    /// 将内容字符串写入到指定文件中
    /// </summary>
    /// <param name="buildPath"></param>
    /// <param name="content"></param>
    /// <returns>构建后的文件路径</returns>
    string DeparseToFile(string buildPath, string content);

    /// <summary>
    /// 从文件中解析出内容字符串
    /// </summary>
    /// <param name="fileAbsolutePath"></param>
    /// <returns></returns>
    string ParseFromFile(string fileAbsolutePath);

    /// <summary>
    /// 构造文件构建器信息，该内容用于存储
    /// </summary>
    /// <returns></returns>
    FileContentParserSaveInfo BuildParserSaveInfo();

    /// <summary>
    /// 加载解析器信息
    /// </summary>
    /// <param name="parserInfo"></param>
    void LoadParserInfo(FileContentParserSaveInfo parserInfo);

    /// <summary>
    /// 执行初始化行为，这个过程之后即可序列化内容
    /// </summary>
    void Initialize();
}
