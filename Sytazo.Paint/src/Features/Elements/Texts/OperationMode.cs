namespace Sytazo.Paint.Features.Elements.Texts;

/// <summary>
/// 形状文本操作模式
/// </summary>
public enum OperationMode
{
    /// <summary>
    /// 正常模式
    /// </summary>
    Normal,

    /// <summary>
    /// 变换模式
    /// </summary>
    Transform,
}
