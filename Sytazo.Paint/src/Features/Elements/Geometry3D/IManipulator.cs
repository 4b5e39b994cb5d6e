using System;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

/// <summary>
/// 操作器，处理动画操作
/// </summary>
public interface IManipulator
{
    /// <summary>
    /// 操作开始
    /// </summary>
    event EventHandler<Manipulation3DEventArgs>? ManipulationStarted;

    /// <summary>
    /// 操作完成
    /// </summary>
    event EventHandler<Manipulation3DEventArgs>? ManipulationCompleted;

    /// <summary>
    /// 操作中
    /// </summary>
    event EventHandler<Manipulation3DEventArgs>? ManipulationDelta;
}
