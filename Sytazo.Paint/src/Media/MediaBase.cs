/*
 * Abstract base for media players on MultimediaElement that implements IMedia. Volume, load and
 * unload behaviour, clip range, failure and duration are kept here as dependency properties.
 * Playback control, position, state and the actual volume change are left to subclasses.
 * Property-changed callbacks link the two: a Volume change calls SetVolumeCore unless the player
 * is closed. Switching LoadedBehavior to Play starts playback when the element is loaded and
 * visible, and switching UnloadedBehavior to Close closes the player when it is not loaded.
 * Subclasses raise Opened, Ended and Failed through the protected On* methods.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Sytazo.Paint.Features;
using Sytazo.Paint.Features.Elements;

namespace Sytazo.Paint.Media;

/// <summary>
/// 媒体播放器基类
/// </summary>
public abstract class MediaBase : MultimediaElement, IMedia
{
    // 声明静态路由事件
    public static readonly RoutedEvent MediaStateChangedEvent =
        EventManager.RegisterRoutedEvent(nameof(MediaStateChanged), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MediaBase));

    /// <summary>
    /// 媒体状态改变事件。使用路由事件，方便在 xml 文件中，binding 该事件
    /// </summary>
    public event RoutedEventHandler MediaStateChanged
    {
        // Subscriptions go through AddHandler, so handlers are held by the routed event system
        // with no delegate field. They receive MediaStateChanged raised on this element or
        // bubbling up from its descendants.
        add
        {
            AddHandler(MediaStateChangedEvent, value);
        }
        remove
        {
            RemoveHandler(MediaStateChangedEvent, value);
        }
    }

    /// <summary>
    /// Volume 依赖属性
    /// </summary>
    public static readonly DependencyProperty VolumeProperty =
        DependencyProperty.Register(nameof(Volume), typeof(double), typeof(MediaBase),
            new PropertyMetadata(0d, (o, args) =>
                {
                    var mediaBase = (MediaBase)o;
                    // While closed, the new value is only stored and SetVolumeCore is not called.
                    // The callback does not run again unless the value changes.
                    if (mediaBase.MediaState == PlayState.Close)
                        return;
                    mediaBase.SetVolumeCore(mediaBase.Volume);
                }
            ));

    /// <summary>
    /// IsFailed 依赖属性
    /// </summary>
    public static readonly DependencyProperty IsFailedProperty =
        DependencyProperty.Register(nameof(IsFailed), typeof(bool), typeof(MediaBase), new PropertyMetadata(false));

    /// <summary>
    /// 媒体时长
    /// </summary>
    public TimeSpan Duration
    {
        get => (TimeSpan)GetValue(DurationProperty);
        // Only subclasses can set Duration, through the read-only key; outside code can only read
        // it through DurationProperty.
        protected set => SetValue(DurationPropertyKey, value);
    }

    /// <summary>
    ///     Duration 的 key
    /// </summary>
    private static readonly DependencyPropertyKey DurationPropertyKey =
        DependencyProperty.RegisterReadOnly(nameof(Duration), typeof(TimeSpan), typeof(MediaBase), new PropertyMetadata(default(TimeSpan)));

    /// <summary>
    /// Duration 依赖属性
    /// </summary>
    public static readonly DependencyProperty DurationProperty = DurationPropertyKey.DependencyProperty;

    /// <summary>
    /// LoadedBehavior 依赖属性
    /// </summary>
    public static readonly DependencyProperty LoadedBehaviorProperty =
        DependencyProperty.Register(nameof(LoadedBehavior), typeof(MediaLoadedBehavior), typeof(MediaBase), new PropertyMetadata(MediaLoadedBehavior.Close, (o, args) =>
        {
            var mediaBase = (MediaBase)o;
            // Only a change to Play acts, and only when the element is already loaded and visible.
            // For example, setting Play on a hidden element starts nothing.
            if (args.NewValue.Equals(MediaLoadedBehavior.Play) && mediaBase.IsLoaded && mediaBase.Visibility == Visibility.Visible)
                mediaBase.Play();
        }));

    /// <summary>
    /// UnloadedBehavior 依赖属性
    /// </summary>
    public static readonly DependencyProperty UnloadedBehaviorProperty =
        DependencyProperty.Register(nameof(UnloadedBehavior), typeof(MediaUnloadedBehavior), typeof(MediaBase), new PropertyMetadata(MediaUnloadedBehavior.Close, (o, args) =>
        {
            var media = (MediaBase)o;
            // Setting Close while the element is not loaded closes it at once; while it is loaded,
            // the value is only stored.
            if (args.NewValue.Equals(MediaUnloadedBehavior.Close) && !media.IsLoaded)
                media.Close();
        }));
    /// <summary>
    /// 媒体播放结束事件
    /// </summary>
    public event EventHandler Ended
    {
        // Backed by a plain delegate field, unlike the routed MediaStateChanged. Handlers run only
        // when a subclass calls OnEnded.
        add => _mediaEnded += value;
        remove => _mediaEnded -= value;
    }
    private EventHandler? _mediaEnded;

    /// <summary>
    /// 媒体延长线
    /// </summary>
    private List<TimeSpan> _playPoints = new();

    /// <summary>
    /// The setter stores the given list reference as is, replacing the default empty list; callers
    /// that keep the list see later changes made through it.
    /// </summary>
    public List<TimeSpan> PlayPoints
    {
        get => _playPoints;
        set => _playPoints = value;
    }

    /// <summary>
    /// 媒体打开事件
    /// </summary>
    public event EventHandler Opened
    {
        add => _mediaOpened += value;
        remove => _mediaOpened -= value;
    }
    private EventHandler? _mediaOpened;

    /// <summary>
    /// 播放失败事件
    /// </summary>
    public event EventHandler<MediaFailedEventArgs> Failed
    {
        add => _mediaFailed += value;
        remove => _mediaFailed -= value;
    }
    private EventHandler<MediaFailedEventArgs>? _mediaFailed;

    /// <summary>
    /// 是否存在视频
    /// </summary>
    public bool HasVideo
    {
        get => _hasVideo;
        protected set => _hasVideo = value;
    }

    private bool _hasVideo;

    /// <summary>
    /// 是否存在音频
    /// </summary>
    public bool HasAudio
    {
        get => _hasAudio;
        protected set => _hasAudio = value;
    }
    private bool _hasAudio;

    /// <summary>
    /// 影片音量,取值为 0-1
    /// </summary>
    public double Volume
    {
        get => (double)GetValue(VolumeProperty);
        set => SetValue(VolumeProperty, value);
    }

    /// <summary>
    /// 播放失败不可用
    /// </summary>
    public bool IsFailed
    {
        // OnFailed sets this to true; nothing in this class sets it back to false.
        get => (bool)GetValue(IsFailedProperty);
        set => SetValue(IsFailedProperty, value);
    }

    /// <summary>
    /// 播放状态
    /// </summary>
    public abstract PlayState MediaState { get; protected set; }

    /// <summary>
    /// 获取或设置当前进度
    /// </summary>
    public abstract TimeSpan Position { get; set; }

    /// <summary>
    /// 获取或设置 LoadedBehavior
    /// </summary>
    public MediaLoadedBehavior LoadedBehavior
    {
        get => (MediaLoadedBehavior)GetValue(LoadedBehaviorProperty);
        set => SetValue(LoadedBehaviorProperty, value);
    }

    /// <summary>
    /// 获取或设置 UnloadedBehavior
    /// </summary>
    public MediaUnloadedBehavior UnloadedBehavior
    {
        get => (MediaUnloadedBehavior)GetValue(UnloadedBehaviorProperty);
        set => SetValue(UnloadedBehaviorProperty, value);
    }

    /// <summary>
    /// 是否循环播放
    /// </summary>
    public bool IsLoop
    {
        // A plain field rather than a dependency property, so it cannot be bound or styled like
        // Volume.
        get => _isLoop;
        set => _isLoop = value;
    }
    private bool _isLoop;

    /// <summary>
    /// 播放视频
    /// </summary>
    public abstract void Play();

    /// <summary>
    /// 播放视频到特定位置并停止
    /// </summary>
    /// <param name="time"></param>
    public abstract void PlayTo(TimeSpan time);

    /// <summary>
    /// 暂停视频
    /// </summary>
    public abstract void Pause();

    /// <summary>
    /// 停止播放视频到起始位置
    /// </summary>
    public abstract void Stop();

    /// <summary>
    /// 关闭视频
    /// </summary>
    public abstract void Close();

    /// <summary>
    /// 刷新媒体播放组件
    /// </summary>
    public abstract void Refresh();

    /// <summary>
    /// 设置播放音量
    /// </summary>
    protected abstract void SetVolumeCore(double volume);

    /// <summary>
    /// 开始位置依赖属性
    /// </summary>
    public static readonly DependencyProperty ClipStartProperty =
        DependencyProperty.Register(nameof(ClipStart), typeof(TimeSpan), typeof(MediaBase), new PropertyMetadata(default(TimeSpan)));

    /// <summary>
    /// 结束位置依赖属性
    /// </summary>
    public static readonly DependencyProperty ClipEndProperty =
        DependencyProperty.Register(nameof(ClipEnd), typeof(TimeSpan?), typeof(MediaBase), new PropertyMetadata(null));

    /// <summary>
    /// 开始位置
    /// </summary>
    public TimeSpan ClipStart
    {
        get => (TimeSpan)GetValue(ClipStartProperty);
        set => SetValue(ClipStartProperty, value);
    }

    /// <summary>
    /// 结束位置
    /// </summary>
    public TimeSpan? ClipEnd
    {
        // Defaults to null, while ClipStart defaults to a zero TimeSpan.
        get => (TimeSpan?)GetValue(ClipEndProperty);
        set => SetValue(ClipEndProperty, value);
    }

    protected virtual void OnOpened()
    {
        // Subclass overrides that do not call the base method will not notify Opened subscribers.
        _mediaOpened?.Invoke(this, EventArgs.Empty);
    }

    protected virtual void OnEnded()
    {
        _mediaEnded?.Invoke(this, EventArgs.Empty);
    }

    protected virtual void OnFailed(MediaFailedEventArgs args)
    {
        // IsFailed is set before the handlers run, so a handler that reads it already sees true.
        IsFailed = true;
        _mediaFailed?.Invoke(this, args);
    }
}
