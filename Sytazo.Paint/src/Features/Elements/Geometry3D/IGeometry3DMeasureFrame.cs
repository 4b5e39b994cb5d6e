using System.Windows.Controls;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

/// <summary>
/// 提供具量尺的几何体需实现的接口
/// </summary>
public interface IGeometry3DMeasureFrame
{
    /// <summary>
    /// 具量尺的几何体的量尺框
    /// </summary>
    ContentControl MeasureFrame { get; }
}
