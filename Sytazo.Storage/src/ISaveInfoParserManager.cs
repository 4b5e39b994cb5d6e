namespace Sytazo.Storage;

public interface ISaveInfoParserManager
{
    /// <summary>
    /// The version and parser used for new saves.
    /// </summary>
    public string CurrentVersion { get; }
    public ISaveInfoParser CurrentParser { get; }

    /// <summary>
    /// Registers a parser for a file format and version; AddCurrentParser also makes it the current
    /// parser.
    /// </summary>
    public void AddParser(string fileFormat, string version, ISaveInfoParser parser);

    /// <summary>
    /// 添加当前的解析器
    /// </summary>
    /// <param name="fileFormat">文件格式</param>
    /// <param name="version">版本号</param>
    /// <param name="parser">解析器</param>
    public void AddCurrentParser(string fileFormat, string version, ISaveInfoParser parser);

    /// <summary>
    /// 尝试获取解析器
    /// </summary>
    /// <param name="version">版本号</param>
    /// <param name="parser">返回结果</param>
    /// <returns>是否成功返回一个解析器</returns>
    public bool TryGetParser(string version, out ISaveInfoParser parser);
}
