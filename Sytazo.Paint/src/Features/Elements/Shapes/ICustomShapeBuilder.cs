using Sytazo.Paint.Features.Storage.SaveInfo;

namespace Sytazo.Paint.Features.Elements.Shapes;

/// <summary>
/// 自定义形状生成器
/// </summary>
public interface ICustomShapeBuilder
{
    /// <summary>
    /// 是否自定义形状
    /// </summary>
    /// <param name="shapeSaveInfo"></param>
    /// <returns></returns>
    bool IsCustomShape(ShapeSaveInfo shapeSaveInfo);

    /// <summary>
    /// 构造自定义形状
    /// </summary>
    /// <param name="shapeSaveInfo"></param>
    /// <returns></returns>
    ICustomShape Build(ShapeSaveInfo shapeSaveInfo);
}
