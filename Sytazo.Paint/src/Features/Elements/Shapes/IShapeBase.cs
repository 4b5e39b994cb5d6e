namespace Sytazo.Paint.Features.Elements.Shapes;

/// <summary>
/// 基础形状接口
/// </summary>
public interface IShapeBase
{
    /// <summary>
    /// 基础形状
    /// </summary>
    ShapeBase ShapeBase { get; }
}
