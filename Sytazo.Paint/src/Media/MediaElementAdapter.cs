using System;
using System.Windows;
using System.Windows.Media;
using Sytazo.Windows.Media;
using Sytazo.Windows.Media.Controls;

namespace Sytazo.Paint.Media
{
    /// <summary>
    /// 媒体适配器
    /// </summary>
    public class MediaElementAdapter : IMediaAdapter, IAudioMediaAdapter
    {
        private readonly MediaUriElement _mediaPlayer;
        private bool _mute;
        private double _volume;

        /// <summary>
        /// 构造函数
        /// </summary>
        public MediaElementAdapter()
        {
            // The element plays whether or not it is in the visual tree, so Close must be called
            // to release the media. It draws the video over its whole size.
            _mediaPlayer = new MediaUriElement();
            _volume = _mediaPlayer.Volume;
            _mediaPlayer.MediaOpened += Media_Opened;
            _mediaPlayer.MediaEnded += (s, e) => { OnEnded(); };
            _mediaPlayer.MediaFailed += (s, e) =>
            {
                OnFailed(new MediaFailedEventArgs(MediaErrorCode.OpenMediaFailed, e.Exception));
            };
            _mediaPlayer.StartRendered += (s, e) => OnStartRendered();
        }

        private void Media_Opened(object sender, EventArgs e)
        {
            NaturalVideoHeight = _mediaPlayer.NaturalVideoHeight;
            NaturalVideoWidth = _mediaPlayer.NaturalVideoWidth;
            // When the media has no length, Duration keeps its previous value, which may belong to
            // earlier media.
            if (_mediaPlayer.MediaDuration > TimeSpan.Zero)
            {
                Duration = _mediaPlayer.MediaDuration;
            }

            OnOpened();
        }
        
        /// <summary>
        /// 媒体地址
        /// </summary>
        public Uri Source
        {
            get => _mediaPlayer.Source;
            set => _mediaPlayer.Source = value;
        }

        /// <summary>
        /// 获取预览Wpf UI控件
        /// </summary>
        public FrameworkElement Element => _mediaPlayer;

        /// <summary>
        /// The element always fills its size; the value is kept for callers that read it back.
        /// </summary>
        public Stretch Stretch { get; set; } = Stretch.Fill;

        /// <summary>
        /// 获取或设置视频播放位置
        /// </summary>  
        public TimeSpan Position
        {
            get => _mediaPlayer.MediaPosition;
            set => _mediaPlayer.MediaPosition = value;
        }

        /// <summary>
        /// 媒体文件总时长
        /// </summary>
        public TimeSpan Duration { get; set; }

        /// <summary>
        /// 视频宽度
        /// </summary>
        public int NaturalVideoWidth { get; private set; }

        /// <summary>
        /// 视频高度
        /// </summary>
        public int NaturalVideoHeight { get; private set; }

        /// <summary>
        /// 播放媒体
        /// </summary>
        public void Play()
        {
            _mediaPlayer.Play();
        }

        /// <summary>
        /// 暂停媒体
        /// </summary>
        public void Pause()
        {
            _mediaPlayer.Pause();
        }

        /// <summary>
        /// 停止媒体播放
        /// </summary>
        public void Stop()
        {
            _mediaPlayer.Stop();
            // Reset so the next Play starts from the beginning.
            Position = TimeSpan.Zero;
        }

        /// <summary>
        /// 关闭媒体播放(释放资源)
        /// </summary>
        public void Close()
        {
            // Video size and Duration are not cleared here. They keep the last opened media's
            // values until other media opens.
            _mediaPlayer.Close();
            Position = TimeSpan.Zero;
        }

        /// <summary>
        /// 是否静音
        /// </summary>
        public bool Mute
        {
            get => _mute;
            set
            {
                // _volume is kept apart from the player's volume so unmuting restores it. With
                // Volume 0.6, Mute true sets the player to 0 and Mute false sets it back to 0.6.
                _mute = value;
                _mediaPlayer.Volume = value ? 0 : Volume;
            }
        }

        /// <summary>
        /// 设置播放音量(0-1)
        /// </summary>
        public double Volume
        {
            get => _volume;
            set
            {
                _volume = value;
                _mediaPlayer.Volume = _mute ? 0 : _volume;
            }
        }

        /// <summary>
        /// 播放状态改变时触发
        /// </summary>
        public event RoutedEventHandler PlayingStateChanged;
        /// <summary>
        /// 播放开始时触发
        /// </summary>
        public event EventHandler StartRendered;
        /// <summary>
        /// 播放完成时触发
        /// </summary>
        public event EventHandler Ended;
        /// <summary>
        /// 媒体打开时触发
        /// </summary>
        public event EventHandler Opened;
        /// <summary>
        /// 播放失败时触发
        /// </summary>
        public event EventHandler<MediaFailedEventArgs> Failed;

        protected virtual void OnEnded()
        {
            Ended?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnOpened()
        {
            Opened?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnFailed(MediaFailedEventArgs e)
        {
            Failed?.Invoke(this, e);
        }

        protected virtual void OnPlayingStateChanged(RoutedEventArgs e)
        {
            PlayingStateChanged?.Invoke(this, e);
        }

        protected virtual void OnStartRendered()
        {
            StartRendered?.Invoke(this, EventArgs.Empty);
        }
    }
}
