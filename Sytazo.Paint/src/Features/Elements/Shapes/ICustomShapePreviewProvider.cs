using System.Windows;
using System.Windows.Media;
namespace Sytazo.Paint.Features.Elements.Shapes;

/// <summary>
/// 端点形状预览提供器
/// </summary>
public interface ICustomShapePreviewProvider
{
    /// <summary>
    /// 构建端点形状预览视图
    /// </summary>
    /// <param name="firstPoint"></param>
    /// <param name="secondPoint"></param>
    /// <returns></returns>
    Visual BuildLineview(Point firstPoint, Point secondPoint);
}
