using System;
using System.Collections.Generic;
using Sytazo.Paint.Media;

namespace Sytazo.Paint;

using System.Windows;

/// <summary>
/// 媒体播放器策略接口
/// </summary>
public interface IMedia
{
    /// <summary>
    /// 是否有视频
    /// </summary>
    public bool HasVideo { get; }

    /// <summary>
    /// 是否有音频
    /// </summary>
    public bool HasAudio { get;}

    /// <summary>
    /// 声音
    /// </summary>
    public double Volume { get; set; }

    /// <summary>
    /// 文件名
    /// </summary>
    public string FileName { get; }

    /// <summary>
    /// 视频 uri
    /// </summary>
    public Uri? Source { get; }

    /// <summary>
    /// 视频长度，不存在返回 0
    /// </summary>
    public TimeSpan Duration { get; }

    /// <summary>
    /// 当前播放状态
    /// </summary>
    public PlayState MediaState { get; }

    /// <summary>
    /// 当前播放位置
    /// </summary>
    public TimeSpan Position { get; set; }

    /// <summary>
    /// 播放区间开始位置
    /// </summary>
    public TimeSpan ClipStart { get; set; }

    /// <summary>
    /// 播放区间结束位置
    /// </summary>
    public TimeSpan? ClipEnd { get; set; }

    /// <summary>
    /// 是否循环播放
    /// </summary>
    public bool IsLoop { get; set; }

    /// <summary>
    /// 当元素被加载的时候进行什么动作
    /// </summary>
    public MediaLoadedBehavior LoadedBehavior { get; set; }

    /// <summary>
    /// 当元素被卸载的时候进行什么动作
    /// </summary>
    public MediaUnloadedBehavior UnloadedBehavior { get; set; }

    /// <summary>
    /// 监听播放出错
    /// </summary>
    public bool IsFailed { get; }

    /// <summary>
    /// 播放视频
    /// </summary>
    public void Play();

    /// <summary>
    /// 暂停视频
    /// </summary>
    public void Pause();

    /// <summary>
    /// 停止播放视频
    /// </summary>
    public void Stop();

    /// <summary>
    /// 关闭视频
    /// </summary>
    public void Close();

    /// <summary>
    /// 当延长线的时候目标点位置
    /// </summary>
    public List<TimeSpan> PlayPoints { get; set; }

    /// <summary>
    /// Plays up to the given time and then stops.
    /// </summary>
    public void PlayTo(TimeSpan time);


    /// <summary>
    /// 媒体播放状态改变事件
    /// </summary>
    public event RoutedEventHandler MediaStateChanged;

    /// <summary>
    /// 打开事件
    /// </summary>
    public event EventHandler Opened;

    /// <summary>
    /// 视频结束事件
    /// </summary>
    public event EventHandler Ended;

    /// <summary>
    /// 失败事件
    /// </summary>
    public event EventHandler<MediaFailedEventArgs> Failed;

    /// <summary>
    /// 刷新媒体播放器
    /// </summary>
    public void Refresh();
}
