namespace Sytazo.Storage;

/// <summary>
/// 同时提供文本与节点两层解析、并记录元数据的解析器。
/// </summary>
internal interface ISaveInfoMetadataParser : ISaveInfoParser, ISaveInfoNodeParser
{
}
