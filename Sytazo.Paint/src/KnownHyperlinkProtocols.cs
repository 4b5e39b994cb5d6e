namespace Sytazo.Paint;

/// <summary>
/// 已知的超链接协议
/// </summary>
public static class KnownHyperlinkProtocols
{
    /// <summary>
    /// 动作协议
    /// </summary>
    public const string Swaction = "swaction";

    /// <summary>
    /// http 协议
    /// </summary>
    public const string Http = "http";

    /// <summary>
    /// https 协议
    /// </summary>
    public const string Https = "https";

    /// <summary>
    /// 文件协议
    /// </summary>
    public const string File = "file";
}
