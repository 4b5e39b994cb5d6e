using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Images;

namespace Sytazo.Paint.Features.Elements.Images;

/// <summary>
/// 图片边框刚性边界，用于计算吸附边界
/// </summary>
internal interface IImageRahmenRigidBoundsGeometry
{
    /// <summary>
    /// 获取刚性边界
    /// </summary>
    Geometry GetRigidBoundsGeometry(ImageRahmenInfo rahmenInfo, Rect bounds);
}
