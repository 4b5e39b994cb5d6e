/*
 * Saves and restores the video's state and works out its size and duration. GetSaveInfo captures
 * the current values. SetSaveInfo restores them with _saveInfoSet raised, so automatic resizing
 * does not overwrite the saved size. On a source change, InitializeMediaInfo reads duration and
 * dimensions from MediaInfo within about a second or from a fallback utility, then reads the
 * rotation. Adapter events update state and size; while playing, a timer resets system idle every
 * 50 seconds.
 */
using System;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Media;
using Sytazo.IO;
using Sytazo.Paint.Features.Elements;
using Sytazo.Paint.Features.Elements.Geometry3D;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Paint.Media.AV_;
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using Sytazo.Windows;
using Sytazo.Windows.Media;
using TimeSpan = System.TimeSpan;
using Uri = System.Uri;

namespace Sytazo.Paint.Media
{
	// 视频序列化相关的
	public sealed partial class Video
	{
		/// <summary>
		/// 视频刷新事件
		/// </summary>
		public event EventHandler? MediaRefreshed;

		public VideoSaveInfo GetSaveInfo()
		{
			// The source is stored in its unadapted form; SetSaveInfo adapts it again on restore.
			var sourceUri = MediaUriAdapterFactory.ReverseAdaptUri(Source);
			var info = new VideoSaveInfo()
			{
				Duration = Duration,
				NaturalVideoHeight = NaturalVideoHeight,
				NaturalVideoWidth = NaturalVideoWidth,
				NaturalVideoRotation = NaturalVideoRotation
			};
			info.Thumbnail = string.IsNullOrEmpty(Thumbnail) ? null : new System.Uri(Thumbnail);
			info.Source = sourceUri;
			info.Volume = Volume;
			info.MediaName = FileName;
			info.PlayPoints = PlayPoints;
			info.ClipStart = ClipStart;
			info.ClipEnd = ClipEnd.HasValue ? ClipEnd.Value : null;
			info.NaturalVideoRotationAdapted = _isRotatedMovieAdjusted;
			return info;
		}

		public void SetSaveInfo(VideoSaveInfo saveInfo)
		{
			// 需要对视频恢复行为进行拦截
			_saveInfoSet = true;
			// InitializeMediaInfo reads these values during source handling, so they are restored
			// before any source is set.
			_isRotatedMovieAdjusted = saveInfo.NaturalVideoRotationAdapted;
			Duration = saveInfo.Duration;
			var uri = MediaUriAdapterFactory.AdaptUri(saveInfo.Source);

			CheckVmr9AndSetSource(uri);
			Source = uri;
			FileName = saveInfo.MediaName;
			CheckFileName();
			// Captured before CheckSource; true when no adapter exists yet, as on a fresh load.
			var isFirstLoad = MediaPlayer == null;
			// Stops the open handler from refitting the size, so the restored Width and Height
			// stay in force.
			_configSizeWhenOpen = false;
			CheckSource();
			NaturalVideoWidth = saveInfo.NaturalVideoWidth;
			NaturalVideoHeight = saveInfo.NaturalVideoHeight;

			// 设置视频播放容器的旋转角度
			NaturalVideoRotation = saveInfo.NaturalVideoRotation;

			Width = saveInfo.Width;
			Height = saveInfo.Height;
			UpdateThumnail(saveInfo.Thumbnail);
			if (isFirstLoad)
			{
				// With no saved duration it is read from the file. Otherwise the ratio is rebuilt
				// from the saved size; for example, 1920 by 1080 gives about 1.778.
				if (Duration == TimeSpan.Zero)
				{
					UpdateDuration();
				}
				else if (NaturalVideoWidth != 0 && NaturalVideoHeight != 0)
				{
					AspectRatio = (double)NaturalVideoWidth / NaturalVideoHeight;
				}

				// File.Exists returns false for a null path, so a missing thumbnail is skipped.
				if (System.IO.File.Exists(Thumbnail))
				{
					SetThumbnail(Thumbnail);
				}
				FileName = saveInfo.MediaName;
				CheckFileName();
			}

			// A negative saved volume keeps the current volume, which is 0.5 by default.
			if (saveInfo.Volume >= 0)
			{
				Volume = saveInfo.Volume;
			}

			if (saveInfo.PlayPoints != null)
			{
				PlayPoints = saveInfo.PlayPoints;
			}
			//视频裁剪相关
			ClipStart = saveInfo.ClipStart??TimeSpan.Zero;
			// A null ClipEnd keeps the current value, while a missing ClipStart resets to zero.
			if (saveInfo.ClipEnd != null)
			{
			    ClipEnd = saveInfo.ClipEnd;
			}
			_saveInfoSet = false;
		}

		#region private method

		/// <summary>
		/// 更新视频时长
		/// </summary>
		private void UpdateDuration()
		{
			// Only local files can be probed; other sources keep their duration.
			if (!Source.IsFile)
			{
				return;
			}

			var mediaInfo = Sytazo.MediaUtility.MediaUtil.GetMediaInfo(Source.OriginalString);
			if (mediaInfo != null)
			{
				Duration = mediaInfo.Duration;
			}
		}

		/// <summary>
		/// 根据视频缩略图URI更新视频缩略图
		/// </summary>
		/// <param name="thumbnail"></param>
		private void UpdateThumnail(Sytazo.Storage.Standard.Uri? thumbnail)
		{
			// A null URI clears the path, but a missing file leaves the previous Thumbnail
			// unchanged.
			if (thumbnail is null)
			{
				Thumbnail = null;
				return;
			}

			try
			{
				// The conversion can throw; the failure is logged and the path cleared.
				var pathUri = (Uri)thumbnail;
				if (System.IO.File.Exists(pathUri.LocalPath))
				{
					Thumbnail = pathUri.LocalPath;
				}
			}
			catch (Exception e)
			{
				Log.Warn("设置视频缩略图失败", e);
				Thumbnail = null;
			}
		}

		/// <summary>
		/// 初始化视频媒体信息
		/// </summary>
		private async Task InitializeMediaInfo()
		{
			if (Source.IsFile)
			{
				// Parsing runs on the thread pool so that the wait below can bound it.
				var task = Task.Run(() =>
				{
					_mediaInfo = new(Source.LocalPath, null);
				});

				// Blocks the caller for up to 1000 ms; if parsing has not finished, the fallback
				// utility below supplies the values instead.
				Task.WaitAny(task, Task.Delay(1000));
				if (_mediaInfo is not null && _mediaInfo.HasVideo && _mediaInfo.BestVideoStream is not null)
				{
					UpdateMediaInfo(_mediaInfo.BestVideoStream.Duration, _mediaInfo.BestVideoStream.Width, _mediaInfo.BestVideoStream.Height);
				}
				else
				{
					var mediaInfo = Sytazo.MediaUtility.MediaUtil.GetMediaInfo(Source.OriginalString);
					if (mediaInfo != null)
					{
						UpdateMediaInfo(mediaInfo.Duration, mediaInfo.NaturalVideoWidth, mediaInfo.NaturalVideoHeight);
					}
				}

				// The flag is captured before the await because SetSaveInfo lowers it once this
				// method yields.
				var adapted = _saveInfoSet;
				//在调用SetSaveInfo时设置文件的敬意Adapted，不需要手动更新视频大小
				if(!_saveInfoSet)
				{
					UpdateSize();
				}

				try
				{
					NaturalVideoRotation = await MediaFileHelper.GetVideoNaturalRotationAsync(Source.LocalPath);
					// The swap happens only outside a restore and only for quarter turns. For
					// example, 90 % 180 = 90, so 640 by 360 becomes 360 by 640.
					if (!adapted && _isRotatedMovieAdjusted && NaturalVideoRotation % 180 != 0)
					{
						// 旋转90°或-90°，互换长宽
						(Width, Height) = (Height, Width);
					}
				}
				catch (Exception e)
				{
					Log.Warn($"获取视频旋转角度异常 {Source.LocalPath}", e);
				}
				// 设置视频播放容器的旋转角度
				SetRightInnerControl();
			}
		}



		/// <summary>
		/// 更新媒体信息
		/// </summary>
		/// <param name="duration">视频时长</param>
		/// <param name="naturalVideoWidth">视频原始宽度</param>
		/// <param name="naturalVideoHeight">视频原始高度</param>
		private void UpdateMediaInfo(TimeSpan duration, int naturalVideoWidth, int naturalVideoHeight)
		{
			// Zero dimensions skip the whole update, duration included.
			if (naturalVideoWidth == 0 || naturalVideoHeight == 0)
			{
				return;
			}

			// Duration is filled in only when unknown, so a restored or earlier value wins.
			if (Duration == TimeSpan.Zero)
			{
				Duration = duration;
			}

			UpdateSizeInfo(naturalVideoWidth, naturalVideoHeight);
		}

		/// <summary>
		/// True by default; SetSaveInfo clears it to keep restored sizes when the media opens.
		/// </summary>
		private bool _configSizeWhenOpen = true;

		/// <summary>
		/// 视频打开时触发
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="eventArgs"></param>
		private void MediaElement_OnMediaOpened(object sender, EventArgs eventArgs)
		{
			IsFailed = false;
			// A nonzero duration from the adapter replaces any earlier value.
			if (MediaPlayer.Duration != TimeSpan.Zero)
			{
				Duration = MediaPlayer.Duration;
			}

			if (_configSizeWhenOpen)
			{
				UpdateSizeWhenOpen();
			}

			UpdateSizeInfo(MediaPlayer.NaturalVideoWidth, MediaPlayer.NaturalVideoHeight);
			OnOpened();
		}

		/// <summary>
		/// 更新视频大小信息
		/// </summary>
		/// <param name="naturalVideoWidth">视频原始宽度</param>
		/// <param name="naturalVideoHeight">视频原始高度</param>
		private void UpdateSizeInfo(int naturalVideoWidth, int naturalVideoHeight)
		{
			if (naturalVideoWidth == 0 || naturalVideoHeight == 0)
			{
				return;
			}

			NaturalVideoHeight = naturalVideoHeight;
			NaturalVideoWidth = naturalVideoWidth;

			// AspectRatio changes only when the video ratio differs from the current Width/Height.
			// For example, 1280 by 720 gives 1.778, which is kept as-is for an 800 by 450 control.
			var videoAspectRatio = (double)NaturalVideoWidth / NaturalVideoHeight;
			if (!MathHelper.IsNearly(videoAspectRatio, Width / Height))
			{
				AspectRatio = videoAspectRatio;
			}
		}

		/// <summary>
		/// 视频控件打开时根据视频比例更新其大小
		/// </summary>
		private void UpdateSizeWhenOpen()
		{
			// Runs inside the Opened handler, where MediaPlayer is set; media with a zero natural
			// width or height, such as a file without a video stream, keeps its size.
			if (MediaPlayer.NaturalVideoWidth == 0 || MediaPlayer.NaturalVideoHeight == 0)
			{
				return;
			}

			var videoAspectRatio = (double)MediaPlayer.NaturalVideoWidth / MediaPlayer.NaturalVideoHeight;
			// This compares against the stored AspectRatio before UpdateSizeInfo updates it. For
			// example, Width 600 and a 1280 by 720 video give Height 600 / 1.778 = 337.5.
			if (!MathHelper.IsNearly(AspectRatio, videoAspectRatio))
			{
				// 宽大于高，保持宽不变，修改高
				if (MediaPlayer.NaturalVideoWidth > MediaPlayer.NaturalVideoHeight)
				{
					Height = Width / videoAspectRatio;
				}
				else
				{
					Width = Height * videoAspectRatio;
				}
			}
		}

		/// <summary>
		/// 更新视频控件大小
		/// </summary>
		private void UpdateSize()
		{
			// Unknown dimensions leave the size alone.
			if (NaturalVideoWidth == 0 || NaturalVideoHeight == 0)
			{
				return;
			}
			// 宽度大于高度，保持宽度不变
			if (NaturalVideoWidth > NaturalVideoHeight)
			{
				// The longer side is clamped between the limits, and the other side follows
				// AspectRatio. For example, 1920 by 1080 with limits 600 and 300 gives Width
				// max(min(600, 1920), 300) = 600.
				Width = Math.Max(Math.Min(MaxVideoSize.Width, NaturalVideoWidth), MinVideoSize.Width);
				Height = Width / AspectRatio;
			}
			else
			{
				Height = Math.Max(Math.Min(MaxVideoSize.Height, NaturalVideoHeight), MinVideoSize.Height); ;
				Width = Height * AspectRatio;
			}

			if (_isRotatedMovieAdjusted && NaturalVideoRotation % 180 != 0)
			{
				(Width, Height) = (Height, Width);
			}
		}

		/// <summary>
		/// 视频播放完成时触发
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="eventArgs"></param>
		private void MediaElement_OnMediaEnded(object sender, EventArgs eventArgs)
		{
			// Stop sets the Stop state, so a looping Play restarts from ClipStart.
			Stop();
			OnEnded();

			if (IsLoop)
			{
				Play();
			}
		}

		/// <summary>
		/// 视频播放失败时触发
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MediaElement_OnMediaFailed(object sender, MediaFailedEventArgs e)
		{
			// Close runs before OnFailed so the failure handlers see a closed video.
			Close();
			OnFailed(e);
			//默认处理，可以通过 e.Handled = true 跳过
			if (e.Handled)
			{
				return;
			}

			// The shared handler runs only when no handler set e.Handled.
			_imageEventHandler?.OnMediaFailed(this, e);
		}

		/// <summary>
		/// 视频元素开始渲染时触发
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="eventArgs"></param>
		private void MediaElement_OnStartRendered(object sender, EventArgs eventArgs)
		{
			// Keeps the element hidden if a render arrives after Stop or Close.
			if (MediaState == PlayState.Close || MediaState == PlayState.Stop)
			{
				return;
			}
			MediaPlayer.Element.Visibility = Visibility.Visible;
		}
		
		/// <summary>
		/// 视频播放状态改变时触发
		/// </summary>
		private void OnMediaStateChanged()
		{
			// The play button shows in every state except Play.
			View.PlayButton.Visibility = MediaState != PlayState.Play ? Visibility.Visible : Visibility.Hidden;
			
			// 系统设置
			if (MediaState == PlayState.Play)
			{
				// Idle is reset at once and then repeatedly while playing; any other state
				// releases the timer.
				ResetSystemIdle();
				InitResetIdleTimer();
			}
			else
			{
				ReleaseIdleTimer();
			}

			RaiseEvent(new RoutedEventArgs(MediaBase.MediaStateChangedEvent, this));
		}

		/// <summary>
		/// 释放媒体加载对象
		/// </summary>
		public void UnloadMediaPlayer()
		{
			// UnloadMediaPlayer and ReloadMediaPlayer work as a pair. Reload must follow Unload,
			// because WPF rejects adding an element that already has a parent.
			if (MediaPlayer != null)
			{
				View.LayoutGrid.Children.Remove(MediaPlayer.Element);
				MediaPlayer.Stretch = Stretch.Uniform;
			}
		}

		/// <summary>
		/// 加载媒体对象
		/// </summary>
		public void ReloadMediaPlayer()
		{
			if (MediaPlayer != null)
			{
				MediaPlayer.Stretch = Stretch.Fill;
				View.LayoutGrid.Children.Add(MediaPlayer.Element);
			}
		}

		/// <summary>
		/// 视频媒体刷新时触发事件
		/// </summary>
		private void OnMediaRefreshed()
		{
			MediaRefreshed?.Invoke(this, EventArgs.Empty);
		}

		private void ResetSystemIdle()
		{
			SystemSleep.ResetIdle(true);
		}

		private void InitResetIdleTimer()
		{
			// Releasing first means repeated Play states never leave more than one timer running.
			ReleaseIdleTimer();
			// The interval is 50000 ms, or 50 seconds; Elapsed fires on a thread pool thread.
			_resetIdleTimer = new System.Timers.Timer(50000);
			_resetIdleTimer.Elapsed += ResetIdleTimerOnElapsed;
			_resetIdleTimer.Start();
		}

		private void ReleaseIdleTimer()
		{
			if (_resetIdleTimer != null)
			{
				_resetIdleTimer.Elapsed -= ResetIdleTimerOnElapsed;
				_resetIdleTimer.Stop();
				_resetIdleTimer.Close();
				_resetIdleTimer = null;
			}
		}

		private void ResetIdleTimerOnElapsed(object sender, ElapsedEventArgs e)
		{
			ResetSystemIdle();
		}
		#endregion
	}
}
