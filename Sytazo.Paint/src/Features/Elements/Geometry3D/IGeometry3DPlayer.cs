using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

/// <summary>
/// Geometry3D 动画管理主类，提供播放、停止、有序播放动画的能力
/// </summary>
public interface IGeometry3DPlayer : IDisposable
{
    /// <summary>
    /// Expanding and Expanded are raised around an Expand animation.
    /// </summary>
    event EventHandler<ExpandEventArgs>? Expanding;
    event EventHandler<ExpandEventArgs>? Expanded;

    /// <summary>
    /// Folding and Folded are raised around a Fold animation.
    /// </summary>
    event EventHandler<FoldEventArgs>? Folding;
    event EventHandler<FoldEventArgs>? Folded;

    /// <summary>
    /// 立体几何体
    /// </summary>
    GeometryVisual3D GeometryVisual3D { get; set; }

    /// <summary>
    /// 动画时长
    /// </summary>
    Duration Duration { get; set; }

    /// <summary>
    /// 动画执行。旋转
    /// </summary>
    /// <param name="axis"></param>
    /// <returns></returns>
    void Rotate(Vector3D axis, double start, double end);

    /// <summary>
    /// 动画执行。旋转
    /// </summary>
    /// <returns></returns>
    void Rotate();

    /// <summary>
    /// 动画执行。从某一状态展开某一面的多边形状。展开到规定面
    /// </summary>
    /// <param name="start">起点</param>
    /// <param name="end">终点</param>
    /// <param name="type">面</param>
    void Expand(int type, double start, double end);

    /// <summary>
    /// 动画执行。从某一状态展开某一面的多边形状。展开到规定面
    /// </summary>
    /// <param name="type">面</param>
    void Expand(int type);

    /// <summary>
    /// 动画执行。折叠
    /// </summary>
    /// <param name="start">起点</param>
    /// <param name="end">终点</param>
    void Fold(double start, double end);

    /// <summary>
    /// 动画执行。折叠
    /// </summary>
    void Fold();

    /// <summary>
    /// 停止动画。立刻停止动画播放状态，并重置为初始状态
    /// </summary>
    void Stop();
}
