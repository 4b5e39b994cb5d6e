using System;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Animation.Effects.Shaders.Transition;

/// <summary>
/// 幻灯片过渡的接口
/// </summary>
public interface ISlideTransformer
{
    /// <summary>
    /// 原幻灯片
    /// </summary>
    public Slide OldSlide { get; set; }

    /// <summary>
    /// 新幻灯片
    /// </summary>
    public Slide NewSlide { get; set; }

    /// <summary>
    /// 发起过渡，返回是否发起成功了
    /// </summary>
    public bool StartTransform(int delay, int duration);

    /// <summary>
    /// 停止播放幻灯片
    /// </summary>
    public void StopTransform();

    /// <summary>
    /// 所有过渡效果播放完成事件
    /// </summary>
    public event EventHandler Completed;
}
