/*
 * Owns the media adapter and drives playback. The adapter is created lazily, from the static proxy
 * when one is set and otherwise as a MediaElementAdapter. It is added to the view's grid and wired
 * to the open, end, fail and start-render handlers. Play, PlayTo, Pause, Stop and Close forward to
 * the adapter and then set MediaState, whose setter updates the play button and the idle timer.
 * The static setters configure every Video and should be called before controls are created or
 * played.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Sytazo.ComponentModel;
using Sytazo.IO;
using Sytazo.Windows;
using Sytazo.Windows.Controls;
using Sytazo.Paint.Features.Elements;
using Sytazo.Paint.Features.Storage;
using Sytazo.Paint.Features.Storage.SaveInfo;
using MediaInfo;
using Uri = System.Uri;
using TimeSpan = System.TimeSpan;

namespace Sytazo.Paint.Media
{
	public sealed partial class Video
	{
		/// <summary>
		/// Filled on a background task by InitializeMediaInfo and read after a bounded wait.
		/// </summary>
		private MediaInfoWrapper? _mediaInfo;
		/// <summary>
		/// When true, the view is laid out rotated by NaturalVideoRotation and the size is swapped
		/// for 90 or 270 degree videos; it is restored from save info.
		/// </summary>
		private bool _isRotatedMovieAdjusted;
		private IMediaAdapter? _mediaAdapter;
		/// <summary>
		/// Position requested by PlayTo while not playing; Play applies it after its seek to
		/// ClipStart and then clears it.
		/// </summary>
		private TimeSpan? _pendingPlayToPosition;

		#region 保存恢复相关属性

		private Size _maxVideoSize = new Size(600, 600);

		private Size _minVideoSize = new Size(300, 300);
		#endregion
		
		#region public
		/// <summary>
		/// 获取视频控件媒体播放器
		/// </summary>
		public IMediaAdapter? MediaPlayer
		{
			get => _mediaAdapter;
			private set => _mediaAdapter = value;
		}

		protected override void SetVolumeCore(double volume)
		{
			if (MediaPlayer != null)
			{
				MediaPlayer.Volume = volume;
			}
		}

		/// <summary>
		/// 视频宽高比
		/// </summary>
		public double AspectRatio { get; private set; }

		
		/// <summary>
		/// 视频播放显示框架
		/// </summary>

		public FrameworkElement PlayerView => MediaPlayer?.Element ?? throw new System.InvalidOperationException("视频元素没有播放之前不能获取播放器元素");

		/// <summary>
		/// 视频缩略图
		/// </summary>
		public ImageSource VideoThumbnail
		{
			// Falls back to the default image when no path is set or the file no longer exists on
			// disk.
			get => Thumbnail is null || !System.IO.File.Exists(Thumbnail) ? View.DefaultThumbnailImage.Source : View.ThumbnailImage.Source;
			private set => View.ThumbnailImage.Source = value;
		}

		/// <summary>
		/// 视频缩略图路径
		/// </summary>
		public string? Thumbnail { get; private set; }

		/// <summary>
		/// 视频宽度
		/// </summary>
		public int NaturalVideoWidth { get; private set; } = 0;

		/// <summary>
		/// 视频高度
		/// </summary>
		public int NaturalVideoHeight { get; private set; } = 0;

		/// <summary>
		/// 视频自然旋转角度
		/// </summary>
		public int NaturalVideoRotation { get; private set; } = 0;
		
		/// <summary>
		/// 设置视频缩略图
		/// </summary>
		/// <param name="thumbnailPath">视频缩略图路径</param>
		public void SetThumbnail(string thumbnailPath)
		{
			// Skips the reload only when the same path was already applied; the first call always
			// loads because the flag starts false.
			if (thumbnailPath == Thumbnail && _isDefaultThumbnail)
			{
				return;
			}
			_isDefaultThumbnail = true;
			Thumbnail = thumbnailPath;
			// The Uri constructor needs an absolute path or URI here; a relative string makes it
			// throw.
			var image = new BitmapImage(new Uri(Thumbnail));
			View.ThumbnailImage.Source = image;
			View.ThumbnailImage.Stretch = Stretch.Fill;
		}

		/// <summary>
		/// 视频控件最大支持尺寸
		/// </summary>
		public Size MaxVideoSize
		{
			get => _maxVideoSize;
			set
			{
				// Zero, negative or unchanged sizes are ignored, so UpdateSize runs only on a real
				// change.
				if (value.Width > 0 && value.Height > 0 && value != _maxVideoSize)
				{
					_maxVideoSize = value;
					UpdateSize();
				}
			}
		}

		/// <summary>
		/// 视频控件最小支持尺寸
		/// </summary>
		public Size MinVideoSize
		{
			get => _minVideoSize;
			set
			{
				if (value.Width > 0 && value.Height > 0 && value != _minVideoSize)
				{
					_minVideoSize = value;
					UpdateSize();
				}
			}
		}
		
		/// <summary>
		/// 视频当前播放进度
		/// </summary>
		public override TimeSpan Position
		{
			// Reads zero before an adapter exists, and writes are dropped until then.
			get => MediaPlayer?.Position ?? TimeSpan.Zero;
			set
			{
				if (MediaPlayer != null)
				{
					MediaPlayer.Position = value;
				}
			}
		}

		/// <summary>
		/// 获取媒体控件播放状态
		/// </summary>
		public override PlayState MediaState
		{
			get => _playState;
			protected set
			{
				if (_playState != value)
				{
					_playState = value;
					OnMediaStateChanged();
				}
			}
		}

		/// <summary>
		///  设置视频代理
		/// </summary>
		/// <param name="proxy">视频代理</param>
		public static void SetVideoProxy(IMediaProxy proxy)
		{
			//只允许重写一次
			if (_imageProxy != null)
			{
				return;
			}
			// The first non-null proxy wins; passing null leaves it unset, so a later call can
			// still set it.
			_imageProxy = proxy;
		}
		
		/// <summary>
		/// 设置视频媒体事件处理者
		/// </summary>
		/// <param name="eventHandler"></param>
		public static void SetVideoEventHandler(IMediaEventHandler eventHandler)
		{
			//只允许重写一次
			if (_imageEventHandler != null)
			{
				return;
			}
			_imageEventHandler = eventHandler;
		}

		/// <summary>
		/// 设置视频播放按钮图标
		/// </summary>
		/// <param name="imageSource">视频播放按钮图标ImageSource</param>
		public static void SetPlayButtonImageSource(ImageSource imageSource)
		{
			// Null is rejected only in debug builds; elsewhere it is stored and new controls keep
			// the view's own image. Controls that already exist are unaffected.
			if (DebuggingProperties.IsDebug && imageSource == null)
			{
				throw new System.ArgumentNullException("传入的视频播放按钮图标资源为空，请确认资源是否丢失");
			}

			s_globalPlayButtonImage = imageSource;
		}

		#endregion
		
		#region method
		/// <summary>
		/// 确保媒体播放器已初始化
		/// </summary>
		[MemberNotNull(nameof(MediaPlayer))]
		public void EnsureMediaPlayerInitialized()
		{
			if (MediaPlayer == null)
			{
				InitMediaPlayer();
			}
		}

		/// <summary>
		/// 初始化媒体播放器
		/// </summary>
		[MemberNotNull(nameof(MediaPlayer))]
		private void InitMediaPlayer()
		{
			// The proxy receives the source and the shared Vmr9 flag. If there is no proxy, no
			// source or a null result, the built-in adapter is used.
			if (_imageProxy != null && Source != null)
			{
				MediaPlayer = _imageProxy.GetMediaAdapter(Source, s_useVmr9);
			}

			if (MediaPlayer == null)
			{
				MediaPlayer = new MediaElementAdapter();
			}

			// Handlers are attached once per adapter; OnSourceChanged detaches them before it
			// discards the adapter.
			View.LayoutGrid.Children.Add(MediaPlayer.Element);
			MediaPlayer.Opened += MediaElement_OnMediaOpened;
			MediaPlayer.Ended += MediaElement_OnMediaEnded;
			MediaPlayer.Failed += MediaElement_OnMediaFailed;
			MediaPlayer.StartRendered += MediaElement_OnStartRendered;
		}

		/// <summary>
		/// 播放视频
		/// </summary>
		public override async void Play()
		{
			if (MediaPlayer == null)
			{
				InitMediaPlayer();
			}

			// The source is parsed only when the adapter has none, which is on the first play or
			// after Close cleared it.
			if (MediaPlayer.Source == null)
			{
				#pragma warning disable CS8602 // 解引用可能出现空引用。
				MediaPlayer.Source = await MultimediaElement.ParseSourceAsync(Source);
				#pragma warning restore CS8602 // 解引用可能出现空引用。
			}

			//会闪黑块
			if (MediaPlayer.GetType() == typeof(MediaElementAdapter) && MediaState == PlayState.Stop)
			{
				MediaPlayer.Element.Visibility = Visibility.Visible;
			}
			#pragma warning disable CS8602 // 解引用可能出现空引用。

			MediaPlayer.Play();
			// MediaState still holds the previous state here. From Stop or Close playback restarts
			// at ClipStart, and from Pause it resumes where it was.
			switch (MediaState)
			{
				case PlayState.Stop:
				case PlayState.Close:
				{
					MediaPlayer.Position = ClipStart;
					break;
				}
			}
			#pragma warning restore CS8602 // 解引用可能出现空引用。

			// A position pending from PlayTo overrides the ClipStart seek above.
			if (_pendingPlayToPosition is TimeSpan pendingPosition)
			{
				_pendingPlayToPosition = null;
				MediaPlayer.Position = pendingPosition;
			}

			MediaState = PlayState.Play;
			MediaPlayer.Volume = Volume;
		}

		/// <summary>
		/// 播放到指定时间
		/// </summary>
		/// <param name="time">播放到的时间</param>
		public override void PlayTo(TimeSpan time)
		{
			// Times below zero or beyond Duration are ignored; Duration itself is allowed.
			if (time > Duration || time < TimeSpan.Zero)
			{
				return;
			}

			//非播放状态则开始播放   
			if (MediaState != PlayState.Play)
			{
				// The target is stored so that Play applies it after its ClipStart seek, which
				// would otherwise undo the jump.
				_pendingPlayToPosition = time;
				Play();
			}
			Position = time;
		}

		/// <summary>
		/// 暂停视频
		/// </summary>
		public override void Pause()
		{
			// A failed video ignores pause and keeps its state.
			if (IsFailed)
			{
				return;
			}
			MediaPlayer?.Pause();
			MediaState = PlayState.Pause;
		}

		/// <summary>
		/// 停止视频
		/// </summary>
		public override void Stop()
		{
			if (IsFailed)
			{
				return;
			}
			MediaPlayer?.Stop();
			MediaState = PlayState.Stop;
		}

		/// <summary>
		/// 关闭视频
		/// </summary>
		public override void Close()
		{
			if (MediaPlayer != null)
			{
				MediaPlayer.Close();
			}
			MediaState = PlayState.Close;
			//stop时会设置MediaPlayer为空
			if (MediaPlayer != null)
			{
				// Clearing the source makes the next Play parse it again; the element stays hidden
				// until playback shows it.
				MediaPlayer.Source = null;
				MediaPlayer.Element.Visibility = Visibility.Hidden;
			}
		}
		#endregion
	}
}
