using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

/// <summary>
/// 拖拽类型枚举
/// </summary>
public enum Manipulation3DType
{
    /// <summary>
    /// 平移
    /// </summary>
    Translate,

    /// <summary>
    /// 旋转
    /// </summary>
    Rotate,

    /// <summary>
    /// 缩放
    /// </summary>
    Scale
}
