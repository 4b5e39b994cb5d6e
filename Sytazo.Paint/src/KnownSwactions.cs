namespace Sytazo.Paint;

/// <summary>
/// 已知的超链接动作
/// </summary>
public static class KnownSwactions
{
    /// <summary>
    /// 打开网页
    /// </summary>
    public const string Http = "Http";

    /// <summary>
    /// 打开文件
    /// </summary>
    public const string File = "File";

    /// <summary>
    /// 跳转幻灯片
    /// </summary>
    public const string SlideJump = "SlideJump";

    /// <summary>
    /// 打开工具
    /// </summary>
    public const string OpenTool = "OpenTool";

    /// <summary>
    /// 插入元素
    /// </summary>
    public const string InsertElement = "InsertElement";
}
