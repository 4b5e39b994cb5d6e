using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

/// <summary>
/// 将操作（Manipulate）作用到的目标物体
/// </summary>
public interface IManipulators : IManipulator
{
    /// <summary>
    /// 将操作（Manipulate）作用到的目标物体，如果为 <see cref="Viewport3D"/>，则代表作用到所有的目标物体
    /// </summary>
    ModelVisual3D Target { get; set; }
}
