/*
 * Implements an audio slide element that creates its playback adapter lazily on the first Play,
 * from a globally configured proxy or a default MediaElementAdapter. Static setters supply the
 * proxy, the failure handler and the media bar factory for every instance. Loaded may auto-play
 * and hooks the owner window, so closing or hiding that window closes the audio; Unloaded closes
 * it and unhooks. Duration comes from a synchronous media probe, then a background process probe
 * if that gives zero, and finally from the adapter on open if still zero. GetSaveInfo and
 * SetSaveInfo persist source, volume, clip range, play points and visibility.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading.Tasks;
using System.Windows;

using Sytazo.Diagnostics.Annotations;
using Sytazo.IO;
using Sytazo.MediaUtility;
using Sytazo.Paint.Features.Elements;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Paint.Framework;
using Sytazo.Storage;

namespace Sytazo.Paint.Media;

using Standard = Sytazo.Storage.Standard;

/// <summary>
/// 音频文件类(语音)
/// </summary>
[Transform((PermittedTransforms)1048577)]
public sealed class Audio : MediaBase, IMedia, ISavable<AudioSaveInfo>, IPermittedTransform
{
    /// <summary>
    /// 媒体主持器
    /// </summary>
    private IAudioMediaAdapter _mediaPlayer;

    private PlayState _playState;
    /// <summary>
    /// Set by PlayTo when audio is not playing; Play applies it after the ClipStart seek so the
    /// requested time wins, then clears it.
    /// </summary>
    private TimeSpan? _pendingPlayToPosition;

    /// <summary>
    /// Kept so Audio_Unloaded can unsubscribe from the same window that Audio_Loaded subscribed to.
    /// </summary>
    private Window _ownerWindow;

    /// <summary>
    /// 播放音量
    /// </summary>
    protected override void SetVolumeCore(double volume)
    {
        // Before the adapter exists the value is not lost, because Play copies Volume onto the
        // adapter each time.
        if (_mediaPlayer != null)
        {
            _mediaPlayer.Volume = volume;
        }
    }

    // 隐藏入口
    private Audio()
    {
        Loaded += Audio_Loaded;
        Unloaded += Audio_Unloaded;

        HasVideo = false;
        HasAudio = true;
        // Starting volume is 0.5; SetSaveInfo overrides it only with a non-negative saved value.
        Volume   = 0.5;

        // The factory is static and read only here, so it must be set before construction; with no
        // factory the element has no media bar.
        UIElement element = _mediaBarFactory?.Create(this);
        if (element != null) Children.Add(element);
    }

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="filePath"></param>
    public Audio(string filePath) : this()
    {
        Source = new Uri(filePath);
        CheckSource();
        // The duration is probed right away so it is known before the first Play opens the media.
        InitializeDuration();
    }

    /// <summary>
    /// 设置AudioProxy
    /// </summary>
    public static void SetAudioProxy(IMediaProxy proxy)
    {
        // The first proxy set wins, and later calls are ignored; SetAudioEventHandler behaves the
        // same way.
        if (_mediaProxy != null) return;
        _mediaProxy = proxy;
    }

    /// <summary>
    /// 设置MediaEventHandler
    /// </summary>
    public static void SetAudioEventHandler(IMediaEventHandler eventHandler)
    {
        if (_mediaEventHandler != null) return;
        _mediaEventHandler = eventHandler;
    }

    public bool IsHidden { get; private set; } = false;

    private void Audio_Loaded(object sender, RoutedEventArgs e)
    {
        // Auto-play needs both Play loaded behavior and visibility, so audio restored with
        // IsHidden never starts on load.
        if (LoadedBehavior == MediaLoadedBehavior.Play && Visibility == Visibility.Visible) Play();

        // GetWindow returns null when the element is not hosted in a window, and then no window
        // events are hooked.
        _ownerWindow = Window.GetWindow(this);
        if (_ownerWindow != null)
        {
            _ownerWindow.Closed          += OwnerWindow_Closed;
            _ownerWindow.IsVisibleChanged += OwnerWindow_IsVisibleChanged;
        }
    }

    private void Audio_Unloaded(object sender, RoutedEventArgs e)
    {
        // Audio closes when it is no longer on a slide, or when its unloaded behavior asks for
        // Close.
        if (Slide.GetSlide(this) == null || UnloadedBehavior == MediaUnloadedBehavior.Close) Close();

        // Without an application or a recorded window there is nothing to unsubscribe.
        if (Application.Current == null || _ownerWindow == null) return;
        _ownerWindow.Closed          -= OwnerWindow_Closed;
        _ownerWindow.IsVisibleChanged -= OwnerWindow_IsVisibleChanged;
        _ownerWindow                  =  null;
    }

    private void OwnerWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (!((Window)sender).IsVisible) Close();
    }

    private void OwnerWindow_Closed(object sender, EventArgs e)
    {
        Close();
    }

    private static IMediaBarFactory _mediaBarFactory;
    private static IMediaProxy _mediaProxy;
    private static IMediaEventHandler _mediaEventHandler;

    /// <summary>
    /// 设置进度条代理
    /// </summary>
    /// <param name="mediaBarFactory"></param>
    public static void SetMediaBarProxy(IMediaBarFactory mediaBarFactory)
    {
        // Unlike the proxy setters, this replaces the factory every time, but only instances
        // constructed afterwards use it.
        _mediaBarFactory = mediaBarFactory;
    }

    /// <summary>
    /// 播放位置
    /// </summary>
    public override TimeSpan Position
    {
        // Reads as zero, and writes are dropped, until Play has created the adapter.
        get => _mediaPlayer?.Position ?? TimeSpan.Zero;
        set
        {
            if (_mediaPlayer != null)
                _mediaPlayer.Position = value;
        }
    }

    /// <summary>
    /// 播放状态
    /// </summary>
    public override PlayState MediaState
    {
        get => _playState;
        protected set
        {
            // Equal assignments return early, so MediaStateChanged fires only on a real change.
            if (_playState == value)
            {
                return;
            }

            _playState = value;
            OnMediaStateChanged();
        }
    }

    /// <summary>
    /// 指定播放时间
    /// </summary>
    /// <param name="time"></param>
    public override void PlayTo(TimeSpan time)
    {
        // Times outside zero to Duration are ignored; with a 60 s duration, 70 s does nothing.
        if (time > Duration || time < TimeSpan.Zero)
            return;
        //仅当播放或暂停时才执行跳转
        //多数情况下用于操作进度条，活动在热点内控制进度时将使音频进入播放状态
        //当方法调用时音频未处于播放状态，则先简单跳转到指定的时间
        if (MediaState != PlayState.Play)
        {
            // Play awaits source parsing, so it can return before seeking; storing the target lets
            // Play reapply it after ClipStart once playback begins.
            _pendingPlayToPosition = time;
            Play();
        }
        Position = time;
    }

    [MemberNotNull(nameof(_mediaPlayer))]
    private void InitializeMediaPlayer()
    {
        // The proxy is consulted only when a Source exists; otherwise, or if it returns null, the
        // default adapter is used.
        if (_mediaProxy != null && Source != null)
        {
            _mediaPlayer = _mediaProxy.GetAudioMediaAdapter();
        }

        if (_mediaPlayer == null)
        {
            _mediaPlayer = new MediaElementAdapter();
        }

        _mediaPlayer.Opened += (s, e) =>
        {
            IsFailed = false;
            var mediaPlayerDuration = _mediaPlayer.Duration;
            // A duration already known from the probe or the save data is kept, and the adapter's
            // value fills it only when it is still zero.
            if (Duration == TimeSpan.Zero)
            {
                Duration = mediaPlayerDuration;
            }

            OnOpened();
        };
        _mediaPlayer.Ended += (s, e) =>
        {
            // Stop comes first so that a looped Play starts from the Stop state, which seeks back
            // to ClipStart.
            Stop();
            OnEnded();
            if (IsLoop)
                Play();
        };
        _mediaPlayer.Failed += (s, e) =>
        {
            // The global handler is told only when no OnFailed handler marked the event handled.
            Close();
            OnFailed(e);
            if (e.Handled)
            {
                return;
            }

            _mediaEventHandler?.OnMediaFailed(this, e);
        };
        // A MediaUriElement adapter whose element is not yet initialized is put through BeginInit
        // and EndInit.
        if (_mediaPlayer is IMediaAdapter { Element: Sytazo.Windows.Media.Controls.MediaUriElement { IsInitialized: false } media })
        {
            media.BeginInit();
            media.EndInit();
        }
    }

    private void InitializeDuration()
    {
        var mediaInfo = MediaUtil.GetMediaInfo(Source.OriginalString);
        if (mediaInfo != null)
        {
            Duration = mediaInfo.Duration;
        }

        if (Duration == TimeSpan.Zero)
        {
            // 同步获取为0
            GetDurationAsync();
        }
    }

    private async void GetDurationAsync()
    {
        try
        {
            // The process-based probe runs on the thread pool, and the await resumes on the
            // captured context before Duration is assigned.
            var (mediaInfo, err) = await Task.Run(() => (MediaUtil.GetAudioInfoByProcess(Source.OriginalString, out var state), state));
            if (err == OpenState.Succeed && mediaInfo != null)
            {
                Duration = mediaInfo.Duration;
            }
        }
        catch (Exception ex)
        {
            // As an async void method, any exception that is not caught here cannot reach a
            // caller, so it is logged instead.
            Log.Error(ex);
        }
    }

    /// <summary>
    /// 开始播放媒体
    /// </summary>
    public override async void Play()
    {
        if (_mediaPlayer == null)
        {
            InitializeMediaPlayer();
        }

        // Close sets the adapter source to null, so the first Play after a Close resolves the
        // source again.
        if (_mediaPlayer.Source == null)
        {
            _mediaPlayer.Source = await ParseSourceAsync(Source);
        }

        _mediaPlayer.Volume = Volume;
        var state = MediaState;
        // Example: resuming from Pause keeps the current position; starting from Init, Stop or
        // Close seeks to ClipStart.
        bool beginPlay = state is PlayState.Init or PlayState.Stop or PlayState.Close; // 区分是否是从头开始（暂停不能改ClipStart）
        MediaState = PlayState.Play;
        _mediaPlayer.Play();
        if (beginPlay) _mediaPlayer.Position = ClipStart;
        if (_pendingPlayToPosition is TimeSpan pendingPosition) _mediaPlayer.Position = pendingPosition;
        _pendingPlayToPosition = null;
    }

    /// <summary>
    /// 暂停播放
    /// </summary>
    public override void Pause()
    {
        // While failed, Pause and Stop do nothing; Close still runs and resets the state.
        if (IsFailed)
        {
            return;
        }

        MediaState = PlayState.Pause;
        _mediaPlayer?.Pause();
    }

    /// <summary>
    /// 停止播放
    /// </summary>
    public override void Stop()
    {
        if (IsFailed)
        {
            return;
        }

        MediaState = PlayState.Stop;
        _mediaPlayer?.Stop();
    }

    /// <summary>
    /// 关闭媒体
    /// </summary>
    public override void Close()
    {
        _mediaPlayer?.Close();
        MediaState = PlayState.Close;
        if (_mediaPlayer != null)
        {
            // Clearing the source makes the next Play parse Source again.
            _mediaPlayer.Source = null;
        }
    }

    /// <inheritdoc />
    public override void Refresh()
    {
        // Only a failed element is refreshed: its duration is probed again and the failed flag is
        // cleared.
        if (!IsFailed) return;
        InitializeDuration();
        IsFailed = false;
    }

    private void OnMediaStateChanged()
    {
        RaiseEvent(new RoutedEventArgs(MediaStateChangedEvent, this));
    }

    #region ISavable

    /// <summary>
    /// 返回保存信息
    /// </summary>
    public AudioSaveInfo GetSaveInfo()
    {
        var uri = MediaUriAdapterFactory.ReverseAdaptUri(Source);
        
        return new AudioSaveInfo
        {
            Volume = Volume,
            Duration = (Standard.TimeSpan)Duration,
            Source = (Standard.Uri)uri,
            MediaName = FileName,
            PlayPoints = (Standard.TimeSpanArray)PlayPoints,
            IsHidden = IsHidden,
            ClipStart = (Standard.TimeSpan)ClipStart,
            ClipEnd = ClipEnd is { } end ? (Standard.TimeSpan)end : null,
        };
    }

    /// <summary>
    /// 重新设置保存信息
    /// </summary>
    public void SetSaveInfo(AudioSaveInfo saveInfo)
    {
        Source = MediaUriAdapterFactory.AdaptUri((Uri)saveInfo.Source);
        IsHidden = saveInfo.IsHidden;
        if (saveInfo.IsHidden) Visibility = Visibility.Hidden;
        // The saved size is kept as the last fallback for the Size getter.
        _audioSize = new Size(saveInfo.Width, saveInfo.Height);
        CheckSource();
        Duration = (TimeSpan)saveInfo.Duration;
        // Name restoration and duration probing run only while no adapter has been created.
        if (_mediaPlayer == null)
        {
            FileName = saveInfo.MediaName;
            CheckFileName();
            if (Duration == TimeSpan.Zero)
            {
                InitializeDuration();
            }
        }

        // A negative saved volume leaves the current value, 0.5 by default, in place.
        if (saveInfo.Volume >= 0) Volume = saveInfo.Volume;
        if (saveInfo.PlayPoints != null) PlayPoints = (System.Collections.Generic.List<TimeSpan>)saveInfo.PlayPoints;
        // A missing clip start restores as zero.
        ClipStart = (TimeSpan)(saveInfo.ClipStart ?? (Standard.TimeSpan)TimeSpan.Zero);

        if (saveInfo.ClipEnd is { } end)
        {
            ClipEnd = (TimeSpan)end;
        }
    }

    private Size _audioSize = default;
    protected override Size Size
    {
        // Bounds are tried from current layout, then after UpdateLayout, then after an unbounded
        // Measure; if DesiredSize is still zero and Width or Height is NaN, the saved _audioSize
        // is returned.
        get {
            if(IsBoundsInitialized())
                return base.Size;
            UpdateLayout();
            if (IsBoundsInitialized())
                return base.Size;
            Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            if (IsBoundsInitialized())
                return base.Size;
            return _audioSize;
            
            // 恢复size的代码
            // 当前帧的UpdateLayout未必能得到正确的Size，但是后面新几帧可能会recompute然后调用OnRenderSizeChanged，触发Size变化，Size变化会触发SizeChanged事件
            bool IsBoundsInitialized()
            {
                return DesiredSize != default || !(double.IsNaN(Width) || double.IsNaN(Height));
            }
        }
        set => base.Size = value;
    }

    #endregion

    /// <summary>
    /// Scaling is absent from this set, so only move, rotate, render transform and restore are
    /// allowed.
    /// </summary>
    PermittedTransforms IPermittedTransform.PermittedTransform => PermittedTransforms.RenderTransform
                                                                | PermittedTransforms.Translate
                                                                | PermittedTransforms.Rotate
                                                                | PermittedTransforms.CanBeRestored;
}
