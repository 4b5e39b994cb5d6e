namespace Sytazo.Paint.Features.Elements.Shapes;

/// <summary>
/// 箭头线开始和结束节点的形状
/// </summary>
public enum ArrowType
{
    /// <summary>
    /// 无
    /// </summary>
    None,
    /// <summary>
    /// 箭头
    /// </summary>
    Arrow
}
