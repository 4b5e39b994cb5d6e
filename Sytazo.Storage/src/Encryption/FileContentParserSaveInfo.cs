/*
 * Save-info records for a document's content parser: the base records the parser name, and the AES
 * record adds the salt as text.
 */
namespace Sytazo.Storage.Encryption;

/// <summary>
/// 文件内容解析器保存信息：记录文档内容文件使用的解析方案名称。
/// 名称为空表示内容未经编码。
/// </summary>
[SaveInfoContract("ContentParser")]
public class FileContentParserSaveInfo : SaveInfo
{
    [SaveInfoMember("ParserName")] public string ParserName { get; set; }
}

/// <summary>
/// AES 文件内容解析器保存信息：除方案名称外，记录由密码派生密钥所用的盐。
/// </summary>
[SaveInfoContract("AesFileContentParser")]
internal class AesFileContentParserSaveInfo : FileContentParserSaveInfo
{
    [SaveInfoMember("Salt")] public string Salt { get; set; }
}
