namespace Sytazo.Storage.Differ;

/// <summary>
/// 存储差异的提供者。
/// </summary>
internal static class SaveInfoDiffProvider
{
    /// <summary>
    /// 差异值所用的序列化格式
    /// </summary>
    internal enum SerializationType
    {
        Xml,
        Json
    }
}
