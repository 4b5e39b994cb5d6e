using System.Windows;

namespace Sytazo.Paint.Features.Elements.Shapes;

/// <summary>
/// 自定义形状
/// </summary>
public interface ICustomShape : IShapeBase
{
    /// <summary>
    /// 刷新大小
    /// </summary>
    void RefreshSize(Size size);
}
