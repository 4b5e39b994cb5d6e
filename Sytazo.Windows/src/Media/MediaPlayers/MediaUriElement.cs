/*
 * Wraps a WPF MediaPlayer in a FrameworkElement. Setting Source opens the media, OnRender draws
 * the player's video, and layout uses the natural video size on any axis left unbounded. Two flags
 * control playback. _isPlayRequested records a Play call and lasts across changes of Source, so
 * new media starts by itself. _hasRendered limits StartRendered to one raise for each opened
 * source. Player events are passed on as this element's MediaOpened, MediaFailed and MediaEnded.
 */
using System.Windows.Threading;
using Sytazo.Windows.Media.MediaPlayers;

namespace Sytazo.Windows.Media.MediaPlayers
{
  /// <summary>
  ///   媒体打开或播放失败的数据。
  /// </summary>
  public class MediaFailedEventArgs : EventArgs
  {
    public MediaFailedEventArgs(string message, Exception? exception)
    {
      Message = message;
      Exception = exception;
    }

    public string Message { get; }

    public Exception? Exception { get; }
  }
}

namespace Sytazo.Windows.Media.Controls
{
  /// <summary>
  ///   按 <see cref="Source" /> 播放音视频并绘制视频画面的元素，基于 WPF 的 <see cref="MediaPlayer" />，不在可视树中也能打开和播放。
  /// </summary>
  public class MediaUriElement : FrameworkElement
  {
    /// <summary>
    /// The callback runs only when the value changes, so setting the same Uri again does not reopen
    /// the media.
    /// </summary>
    public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
      nameof(Source), typeof(Uri), typeof(MediaUriElement), new PropertyMetadata(null, (d, e) => ((MediaUriElement)d).Open((Uri?)e.NewValue)));

    private readonly MediaPlayer _player = new();
    /// <summary>
    /// Play sets this flag, Stop and Close clear it, and Pause leaves it set. So after Pause, a new
    /// Source starts playing as soon as it opens.
    /// </summary>
    private bool _isPlayRequested;
    /// <summary>
    /// Open resets this flag, so each new source can raise StartRendered again.
    /// </summary>
    private bool _hasRendered;

    public MediaUriElement()
    {
      _player.MediaOpened += OnMediaOpened;
      // When the player gives no exception, the message is an empty string.
      _player.MediaFailed += (_, e) => MediaFailed?.Invoke(this, new MediaFailedEventArgs(e.ErrorException?.Message ?? string.Empty, e.ErrorException));
      _player.MediaEnded += (_, e) => MediaEnded?.Invoke(this, e);
    }

    /// <summary>获取或设置媒体的地址；设置即打开。</summary>
    public Uri? Source
    {
      get => (Uri?)GetValue(SourceProperty);
      set => SetValue(SourceProperty, value);
    }

    /// <summary>获取或设置音量（0 到 1）。</summary>
    public double Volume
    {
      get => _player.Volume;
      set => _player.Volume = value;
    }

    /// <summary>获取媒体的时长；未打开时为 0。</summary>
    public TimeSpan MediaDuration => _player.NaturalDuration.HasTimeSpan ? _player.NaturalDuration.TimeSpan : TimeSpan.Zero;

    /// <summary>获取或设置播放位置。</summary>
    public TimeSpan MediaPosition
    {
      get => _player.Position;
      set => _player.Position = value;
    }

    public int NaturalVideoWidth => _player.NaturalVideoWidth;

    public int NaturalVideoHeight => _player.NaturalVideoHeight;

    public bool HasVideo => _player.HasVideo;

    public bool HasAudio => _player.HasAudio;

    /// <summary>媒体打开后发生。</summary>
    public event EventHandler? MediaOpened;

    /// <summary>媒体打开或播放失败时发生。</summary>
    public event EventHandler<MediaFailedEventArgs>? MediaFailed;

    /// <summary>播放到结尾时发生。</summary>
    public event EventHandler? MediaEnded;

    /// <summary>打开后开始播放、第一帧可以呈现时发生一次。</summary>
    public event EventHandler? StartRendered;

    public void Play()
    {
      _isPlayRequested = true;
      _player.Play();
      // If the media is already open, StartRendered is raised here; otherwise OnMediaOpened raises
      // it later.
      RaiseStartRenderedIfReady();
    }

    public void Pause() => _player.Pause();

    public void Stop()
    {
      _isPlayRequested = false;
      _player.Stop();
    }

    /// <summary>关闭媒体，释放其资源。</summary>
    public void Close()
    {
      _isPlayRequested = false;
      _player.Close();
    }

    /// <summary>
    ///   以视频原始尺寸取当前画面。
    /// </summary>
    public BitmapSource GetVideoImage()
    {
      // Before media opens, or when there is no video, the sizes are clamped so the result is a
      // 1x1 bitmap.
      var width = Math.Max(1, NaturalVideoWidth);
      var height = Math.Max(1, NaturalVideoHeight);
      var visual = new DrawingVisual();
      using (var dc = visual.RenderOpen())
      {
        dc.DrawVideo(_player, new Rect(0, 0, width, height));
      }

      var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
      bitmap.Render(visual);
      bitmap.Freeze();
      return bitmap;
    }

    /// <summary>
    /// An unbounded axis takes the natural video size, which is 0 until media opens. OnMediaOpened
    /// then calls InvalidateMeasure so layout runs again.
    /// </summary>
    protected override Size MeasureOverride(Size availableSize)
      => new(double.IsInfinity(availableSize.Width) ? NaturalVideoWidth : availableSize.Width,
        double.IsInfinity(availableSize.Height) ? NaturalVideoHeight : availableSize.Height);

    protected override void OnRender(DrawingContext drawingContext)
    {
      if (HasVideo)
      {
        // The video is stretched to the whole render size, and its aspect ratio is not kept.
        drawingContext.DrawVideo(_player, new Rect(RenderSize));
      }
    }

    private void Open(Uri? source)
    {
      _hasRendered = false;
      if (source is null)
      {
        _player.Close();
        return;
      }

      _player.Open(source);
      // A Play request made before or during an earlier source carries over to the new one.
      if (_isPlayRequested)
      {
        _player.Play();
      }
    }

    private void OnMediaOpened(object? sender, EventArgs e)
    {
      // The natural video size is known only now, so measure and render have to run again.
      InvalidateMeasure();
      InvalidateVisual();
      MediaOpened?.Invoke(this, EventArgs.Empty);
      RaiseStartRenderedIfReady();
    }

    private void RaiseStartRenderedIfReady()
    {
      // HasVideo and HasAudio are both false until the media opens, so this method waits for
      // OnMediaOpened or for a Play that comes after the media opened.
      if (_hasRendered || !_isPlayRequested || !(_player.HasVideo || _player.HasAudio))
      {
        return;
      }

      _hasRendered = true;
      // The event is posted to the dispatcher at Render priority, so handlers run after the
      // current Play or MediaOpened call returns and not inside it.
      Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() => StartRendered?.Invoke(this, EventArgs.Empty)));
    }
  }
}
