using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Sytazo.IO.Log;
using Sytazo.Paint.Images;
using Sytazo.Windows;
using Sytazo.Windows.Controls;
using Sytazo.Windows.Markup;
using Sytazo.Windows.Storage;

namespace Sytazo.Paint.Medias
{
    /// <summary>
    /// Media
    /// </summary>
    [Transform(PermittedTransforms.FixedRatioTransformWidthNeitherRotationNorFlipping)]
    public class Media : Control, IMedia
    {
        #region private:

        #region private字段

        /// <summary>
        /// mute
        /// </summary>
        private bool _mute;

        /// <summary>
        /// Volume
        /// </summary>
        private double _volume;

        /// <summary>
        /// if media failed, _isFailed=true
        /// </summary>
        private bool _isFailed;

        /// <summary>
        /// Backing field for LoadingImage: a GIF shown over a dark background while a video opens,
        /// hosted as the only child of the template's LayoutGrid.
        /// </summary>
        private GifImage _loadingImage;
        /// <summary>
        /// The one player used for every file; InitializeMedia re-hooks its events rather than
        /// creating a new player.
        /// </summary>
        private readonly MediaPlayer _mediaPLayer;
        /// <summary>
        /// Template parts set by OnApplyTemplate; both stay null until the template is applied,
        /// which Draw and AttachNewLoadingImage wait for.
        /// </summary>
        private Grid _layoutGrid;
        private VisualBrush _visualBrush;
        /// <summary>
        /// Becomes true once DrawVideo has snapshotted a frame into VideoPicture; from then on
        /// DrawVideoPicture draws that snapshot at its own size instead of the centred default
        /// image on black.
        /// </summary>
        private bool _getVideoImage;

        #endregion

        /// <summary>
        /// 视频播放过程高度
        /// </summary>
        public double DesiredVideoHeight { get; set; }

        /// <summary>
        /// Width divided by height. It defaults to 16:9, is recomputed by GetMediaInfo from the raw
        /// size, and is used by Draw to size a video whose width is still near zero.
        /// </summary>
        public double VideoWidthHeightRatio { get; private set; }

        #endregion

        #region public:

        #region 属性

        #region 声音控制

        /// <summary>
        /// 音量
        /// </summary>
        public double Volume
        {
            get { return _volume; }
            set
            {
                // The value is stored even while muted, so clearing Mute restores it; the player
                // only receives it when not muted.
                _volume = value;
                if (!Mute)
                {
                    _mediaPLayer.Volume = Volume;
                }
            }
        }

        /// <summary>
        /// 静音
        /// </summary>
        public bool Mute
        {
            get { return _mute; }
            set
            {
                _mute = value;
                // Muting sets the player to 0 without touching the stored volume, and unmuting
                // pushes the stored volume back.
                _mediaPLayer.Volume = value ? 0 : Volume;
            }
        }

        /// <summary>
        /// 位置
        /// </summary>
        public TimeSpan Position
        {
            get { return _mediaPLayer.Position; }
            set { _mediaPLayer.Position = value; }
        }

        #endregion

        #region 控制媒体

        /// <summary>
        /// 播放状态
        /// </summary>
        public PlayState PlayState { get; set; }

        #endregion

        /// <summary>
        /// Holds path, display name, media type, duration and raw size; filled by InitializeMedia
        /// and GetMediaInfo and partly overwritten by SetObjectData.
        /// </summary>
        public MediaDetail Details { get; private set; }

        #region 音频文件需要显示的图片

        /// <summary>
        /// Drawn for audio-only media, and its bitmap size becomes both the raw size and the
        /// control size; Media_Failed swaps it for the failure image.
        /// </summary>
        public Picture AudioPicture { get; set; }

        #endregion

        #region 视频加载时显示的图片

        /// <summary>
        /// Picture drawn while a video is closed; the first DrawVideo replaces it with a snapshot
        /// of the drawn frame.
        /// </summary>
        public BitmapImage VideoPicture { get; set; }

        #endregion

        #region 加载时替代图片

        public GifImage LoadingImage
        {
            get { return _loadingImage; }
            // Expects a non-null image, since its Visibility is set directly; the control is
            // centred and the new image starts hidden and replaces any child of the layout grid.
            set
            {
                VerticalAlignment = VerticalAlignment.Center;
                HorizontalAlignment = HorizontalAlignment.Center;
                _loadingImage = value;
                _loadingImage.Visibility = Visibility.Hidden;
                AttachNewLoadingImage();
            }
        }

        #endregion
        #region 播放媒体Failed时显示的图片

        public Picture FailedPicture { get; set; }

        #endregion

        #region 媒体尺寸信息

        /// <summary>
        /// 媒体原始宽度
        /// </summary>
        public double MediaWidth
        {
            // Natural size reported by the player, so it reads 0 until media with video has
            // opened.
            get { return _mediaPLayer.NaturalVideoWidth; }
        }

        /// <summary>
        /// 媒体原始高度
        /// </summary>
        public double MediaHeight
        {
            get { return _mediaPLayer.NaturalVideoHeight; }
        }

        #endregion

        #endregion

        #region 构造方法

        static Media()
        {
            // Makes the control look up its default style, and so the template holding LayoutGrid
            // and MediaVisualBrush, by the Media type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Media),
                new FrameworkPropertyMetadata(typeof(Media)));
        }


        /// <summary>
        /// Shared set-up that both public constructors run before opening their file.
        /// </summary>
        private Media()
        {
            MinWidth = 1;
            MinHeight = 1;
            _isFailed = false;
            _mediaPLayer = new MediaPlayer();
            Details = new MediaDetail();

            // Unloading closes the player and sets PlayState to Close, which is what lets Loaded
            // reopen it through OpenMedia.
            Unloaded += (s, e) => { Close(); };
            Loaded += (sender, args) =>
                {
                    // The display name is kept across OpenMedia because InitializeMedia rebuilds
                    // it from the path, which would drop a name restored by SetObjectData.
                    var fileName = Details.FileName;
                    OpenMedia();
                    Details.FileName = fileName;
                };
            DesiredVideoHeight = 720.0;
            // 16:9 default, replaced once GetMediaInfo reads the real size.
            VideoWidthHeightRatio = 1.7777777777777777;
            Extensions = new ExtensionCollection<IElement>(this);

            AudioPicture = new Picture(new Uri("pack://application:,,,/Sytazo.Paint.Core;component/Medias/DefaultAudioImage.png"));
            VideoPicture = new BitmapImage(new Uri("pack://application:,,,/Sytazo.Paint.Core;component/Medias/DefaultVideoImage.png"));
            FailedPicture = new Picture(new Uri("pack://application:,,,/Sytazo.Paint.Core;component/Medias/MediaLoadFail.png"));

            // Assigning through the property hides the GIF and schedules it into the layout grid,
            // since the template is not applied yet at this point.
            LoadingImage = new GifImage
            {
                Source = "pack://application:,,,/Sytazo.Paint.Core;component/Medias/Loading.gif",
                Width = new RelativePixel(300).Pixel,
                Height = new RelativePixel(300).Pixel
            };
        }

        /// <summary>
        /// Opens the file and blocks until its duration is known or about 18 seconds pass; any
        /// error inside surfaces as a plain Exception with the message "Failed to initialize.".
        /// </summary>
        public Media(string filePath)
            : this()
        {
            InitializeMedia(filePath, true, true);
        }

        public Media(string filePath, double desiredVideoHeight)
            : this()
        {
            // Set before InitializeMedia so the first DrawVideo already sizes the control to this
            // height.
            DesiredVideoHeight = desiredVideoHeight;
            InitializeMedia(filePath, true, true);
        }

        #endregion

        #region 控制媒体方法

        /// <summary>
        /// 开始播放媒体
        /// </summary>
        public void Play()
        {
            // Only a closed video shows the loading GIF over the dark background; Media_Opened or
            // Media_Failed hides it again.
            if (PlayState == PlayState.Close && Details.MediaType != MediaType.OnlyAudio)
            {
                SetLoadingImageVisibility(true);
            }

            // The state is recorded before the failure check, so a failed item still saves the
            // state it was asked for.
            PlayState = PlayState.Play;
            if (_isFailed)
            {
                return;
            }
            _mediaPLayer.Play();
        }

        /// <summary>
        /// 暂停媒体播放
        /// </summary>
        public void Pause()
        {
            // As in Play, the state changes even when the player is skipped after a failure.
            PlayState = PlayState.Pause;
            if (_isFailed)
            {
                return;
            }
            _mediaPLayer.Pause();
        }

        /// <summary>
        /// 停止播放,定位到媒体开始
        /// </summary>
        public void Stop()
        {
            // Stop rewinds to zero; audio goes through Pause so the player stays paused on its
            // picture, video uses the player's own Stop. Either way the state ends as Pause, not
            // Stop.
            if (_isFailed)
            {
                return;
            }
            Position = TimeSpan.Zero;
            if (Details.MediaType == MediaType.OnlyAudio)
            {
                Pause();
            }
            else
            {
                _mediaPLayer.Stop();
            }

            PlayState = PlayState.Pause;
        }

        /// <summary>
        /// 释放当前媒体
        /// </summary>
        public void Dispose()
        {
            if (_isFailed)
            {
                return;
            }
            // Marks the state Stop and stops the player but leaves it open; Close is what releases
            // the media.
            PlayState = PlayState.Stop;
            _mediaPLayer?.Stop();
        }

        /// <summary>
        /// 中断媒体播放,关闭媒体
        /// </summary>
        public void Close()
        {
            if (_mediaPLayer != null)
            {
                _mediaPLayer.Close();
                PlayState = PlayState.Close;
                if (Details.MediaType != MediaType.OnlyAudio)
                {
                    Draw(DrawVideoPicture);
                    SetLoadingImageVisibility(false);
                }
            }
        }

        #endregion

        #region ISaveable接口成员

        public SaveInfo GetObjectData()
        {
            // Key names here must match the ones SetObjectData reads; the source path goes in as a
            // resource and PlayState under the key produced by DataKeyManager.ToExcludeKey.
            var info = SaveInfoFactory.New(this);
            info.SaveExtensions(Extensions);
            info.AddResource("SourcePath", Details.FilePath);
            info.SetString("FileOriginName", Details.FileName);
            info.SetDouble("Volume", Volume);
            info.SetBoolean("IsSilence", Mute);
            info.SetTimeSpan("Position", Position);
            info.SetEnum("MediaType", Details.MediaType);
            info.SetDouble("SetVideoHeight", DesiredVideoHeight);
            info.SetDouble("WidthHeightRatio", VideoWidthHeightRatio);
            info.SetString(DataKeyManager.ToExcludeKey("PlayState"), PlayState.ToString());
            info.SetMatrixTransform(RenderTransform);

            return info;
        }

        public void SetObjectData(SaveInfo info)
        {
            // Whether the PlayState key is present picks the path: with it the file is opened and
            // waited on and the saved state replayed; without it the source is only set up, not
            // opened, and the state is Close. Either way the player is only initialised when it
            // has no source yet.
            info.LoadExtensions(Extensions);
            var playStateExcludeKey = DataKeyManager.ToExcludeKey("PlayState");
            if (info.Contains(playStateExcludeKey))
            {
                if (_mediaPLayer.Source == null)
                {
                    InitializeMedia(info.GetResource("SourcePath"), true, true);
                }
                // Parses the saved name, with Stop as default when absent; a name that is not a
                // PlayState member makes Enum.Parse throw.
                PlayState = (PlayState)Enum.Parse(typeof(PlayState), info.GetString(playStateExcludeKey, PlayState.Stop.ToString()));
            }
            else
            {
                if (_mediaPLayer.Source == null)
                {
                    InitializeMedia(info.GetResource("SourcePath"), false);
                }
                PlayState = PlayState.Close;
            }
            Details.MediaType = info.GetEnum("MediaType", MediaType.OnlyVideo);
            // The fallback name is the last backslash-separated segment of the path.
            Details.FileName = info.GetString("FileOriginName", Details.FilePath.Split('\\').Last());
            Position = info.GetTimeSpan("Position", TimeSpan.FromSeconds(0));
            // Volume is restored before Mute so that an unmuted item pushes the restored volume to
            // the player.
            Volume = info.GetDouble("Volume", 0.5);
            Mute = info.GetBoolean("IsSilence");
            DesiredVideoHeight = info.GetDouble("SetVideoHeight", 720.0);
            VideoWidthHeightRatio = info.GetDouble("WidthHeightRatio", 1.77777);
            RenderTransform = info.GetMatrixTransform(Matrix.Identity);

            switch (PlayState)
            {
                case PlayState.Play:
                    Play();
                    break;
                case PlayState.Pause:
                    Pause();
                    break;
                case PlayState.Stop:
                    Stop();
                    break;
                case PlayState.Close:
                    if (Details.MediaType != MediaType.OnlyAudio)
                    {
                        Draw(DrawVideoPicture);
                    }
                    else
                    {
                        Draw(DrawAudio);
                    }
                    break;
                case PlayState.Open:
                    break;
            }
        }

        #endregion

        #region 实现INotifyWhileTransform接口

        /// <summary>
        /// 当元素被大小改变时通知.
        /// </summary>
        /// <param name="delta">改变参数.</param>
        public void Transform(TransformDelta delta)
        {

            // Resizes while keeping the aspect ratio, matching the class attribute, then raises
            // Tranformed with the same delta.
            this.FixedRatioTransform(delta);
            OnTranformed(new TransformedEventArgs(delta));

        }
        #endregion

        #region 事件

        /// <summary>
        /// 媒体开始播放事件
        /// </summary>
        public event RoutedEventHandler Opened;

        /// <summary>
        /// 媒体播放结束事件
        /// </summary>
        public event RoutedEventHandler Ended;

        /// <summary>
        /// 媒体播放失败时触发事件
        /// </summary>
        public event RoutedEventHandler Failed;

        /// <summary>
        /// The tranformed.
        /// </summary>
        public event EventHandler<TransformedEventArgs> Tranformed;

        /// <summary>
        /// The transform started.
        /// </summary>
        public event EventHandler TransformStarted;

        /// <summary>
        /// The transform completed.
        /// </summary>
        public event EventHandler TransformCompleted;

        /// <summary>
        /// 媒体开始播放后
        /// </summary>
        /// <param name="e"></param>
        private void OnOpened(RoutedEventArgs e)
        {
            Opened?.Invoke(this, e);
        }

        private void OnEnded(RoutedEventArgs e)
        {
            Ended?.Invoke(this, e);
        }

        private void OnFailed(MediaFailedArgs e)
        {
            // Raised without exception details from WaitForLoadingCompleted and GetMediaInfo, and
            // with the player's ExceptionEventArgs from Media_Failed.
            Failed?.Invoke(this, e);
        }

        private void OnTranformed(TransformedEventArgs e)
        {
            Tranformed?.Invoke(this, e);
        }

        public void OnTransformStarted()
        {
            TransformStarted?.Invoke(this, EventArgs.Empty);
        }

        public void OnTransformCompleted()
        {
            TransformCompleted?.Invoke(this, EventArgs.Empty);
        }

        #endregion



        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template must define both LayoutGrid and MediaVisualBrush; a missing part throws
            // here. LayoutGrid is assigned first, which AttachNewLoadingImage relies on.
            _layoutGrid = Template.FindName("LayoutGrid", this) as Grid;
            if (_layoutGrid == null)
            {
                throw new NullReferenceException("LayoutGrid is null");
            }
            _visualBrush = Template.FindName("MediaVisualBrush", this) as VisualBrush;
            if (_visualBrush == null)
            {
                throw new NullReferenceException("MediaVisualBrush is null");
            }
        }

        #endregion

        #region private方法

        #region 初始化Media
        /// <summary>
        /// toOpenMedia false only records the path and player settings; waitLoading true blocks the
        /// calling thread in WaitForLoadingCompleted. Any exception, including the missing-file
        /// case, is rethrown as a plain Exception.
        /// </summary>
        private void InitializeMedia(string filePath, bool toOpenMedia = true, bool waitLoading = false)
        {
            try
            {
                if (!System.IO.File.Exists(filePath))
                {
                    throw new System.IO.FileNotFoundException(filePath + " is not exists.");
                }
                // Removing before adding keeps each handler attached once, even though this runs
                // again from OpenMedia and SetObjectData.
                _mediaPLayer.MediaOpened -= Media_Opened;
                _mediaPLayer.MediaEnded -= Media_Ended;
                _mediaPLayer.MediaFailed -= Media_Failed;
                _mediaPLayer.MediaOpened += Media_Opened;
                _mediaPLayer.MediaEnded += Media_Ended;
                _mediaPLayer.MediaFailed += Media_Failed;
                // Each initialisation resets volume to 0.5 and state to Unknown; SetObjectData
                // overwrites both afterwards.
                Volume = 0.5;
                PlayState = PlayState.Unknown;

                Details.FilePath = filePath;
                Details.FileName = filePath.Split('\\').Last();

                string ext = System.IO.Path.GetExtension(Details.FilePath);
                // Extensions are compared in lower case, so ".MP3" matches; these audio and 3GP
                // types turn scrubbing off, all others turn it on.
                if (ext != null && (ext.ToLower() == ".mid" || ext.ToLower() == ".wma" || ext.ToLower() == ".mp3" || ext.ToLower() == ".wav" || ext.ToLower() == ".3gpp" || ext.ToLower() == ".3gp"))
                {
                    // fix MediaPlayer bug: open .wma/.mp3 file failed..
                    _mediaPLayer.ScrubbingEnabled = false;
                }
                else
                {
                    _mediaPLayer.ScrubbingEnabled = true;
                }

                if (toOpenMedia)
                {
                    _mediaPLayer.Open(new Uri(Details.FilePath));
                    if (waitLoading)
                    {
                        WaitForLoadingCompleted();
                        GetMediaInfo();
                    }

                }
                // Note: in Ole save/load, media don't invoke Play();
            }
            catch (Exception)
            {
                throw new Exception("Failed to initialize.");
            }
        }
        /// <summary>
        /// Polls NaturalDuration every 300 ms; the counter passes 60 after 61 sleeps, so Failed is
        /// raised and the wait ends after about 18.3 seconds. An ArgumentException from the player
        /// is logged and also reported as Failed.
        /// </summary>
        private void WaitForLoadingCompleted()
        {
            int waitCount = 0;
            try
            {
                while (!_mediaPLayer.NaturalDuration.HasTimeSpan)
                {
                    waitCount++;
                    System.Threading.Thread.Sleep(300);
                    if (waitCount > 60)
                    {
                        OnFailed(new MediaFailedArgs());
                        return;
                    }
                }
            }
            catch (ArgumentException ex)
            {
                LogService.WriteError(ex);
                OnFailed(new MediaFailedArgs());
            }
        }

        #endregion

        #region 媒体加载时执行

        /// <summary>
        /// 媒体打开
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Media_Opened(object sender, EventArgs e)
        {
            // The loading GIF is hidden and the media info reread before drawing, because drawing
            // needs the type and raw size. DrawVideo ends by calling Pause, so the state passes
            // through Pause before being set to Open here.
            SetLoadingImageVisibility(false);
            GetMediaInfo();
            if (Details.MediaType == MediaType.OnlyAudio)
            {
                PlayAudio();
            }
            else
            {
                PlayVideo();
            }
            PlayState = PlayState.Open;
            OnOpened(new RoutedEventArgs());
        }

        private void GetMediaInfo()
        {
            // The type comes from HasVideo and HasAudio; with neither, Failed is raised and the
            // previous type is kept.
            Details.Duration = _mediaPLayer.NaturalDuration;
            if (_mediaPLayer.HasVideo && _mediaPLayer.HasAudio)
            {
                Details.MediaType = MediaType.VideoAndAudio;
            }
            else if (_mediaPLayer.HasVideo && !_mediaPLayer.HasAudio)
            {
                Details.MediaType = MediaType.OnlyVideo;
            }
            else if (!_mediaPLayer.HasVideo && _mediaPLayer.HasAudio)
            {
                Details.MediaType = MediaType.OnlyAudio;
            }
            else
            {
                // HACK: unknown media info...
                OnFailed(new MediaFailedArgs());
            }
            // Audio takes its raw size from AudioPicture, video from the natural frame size, and
            // the ratio follows, e.g. 1920 by 1080 gives 1.7778.
            if (Details.MediaType == MediaType.OnlyAudio)
            {
                Details.RawWidth = AudioPicture.BitmapWidth;
                Details.RawHeight = AudioPicture.BitmapHeight;
            }
            else
            {
                Details.RawWidth = _mediaPLayer.NaturalVideoWidth;
                Details.RawHeight = _mediaPLayer.NaturalVideoHeight;
            }
            VideoWidthHeightRatio = Details.RawWidth / Details.RawHeight;
        }

        /// <summary>
        /// 媒体播放结束
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Media_Ended(object sender, EventArgs e)
        {
            // Rewinds through Stop before raising Ended, so an ended video stops and an ended
            // audio file sits paused at zero.
            Stop();
            OnEnded(new RoutedEventArgs());
        }

        /// <summary>
        /// 媒体播放失败
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Media_Failed(object sender, ExceptionEventArgs e)
        {
            SetLoadingImageVisibility(false);
            // The flag makes later Play, Pause, Stop and Dispose skip the player. The failure
            // image is then drawn through the audio path, so failed media of any type shows it
            // with the file name below.
            _isFailed = true;
            AudioPicture = new Picture(new Uri("pack://application:,,,/Sytazo.Paint.Core;component/Medias/MediaLoadFail.png"));
            PlayAudio();
            Stop();
            var mediaFailedArgs = new MediaFailedArgs { MediaExceptionEventArgs = e };
            OnFailed(mediaFailedArgs);
        }


        #endregion

        #region 播放音频文件

        /// <summary>
        /// 打开媒体
        /// </summary>
        private void OpenMedia()
        {
            // Reopens only after Close, as when the control is loaded again after being unloaded;
            // it does not wait, so Media_Opened finishes the set-up.
            if (PlayState == PlayState.Close)
            {
                InitializeMedia(Details.FilePath);
            }
        }

        /// <summary>
        /// 播放视频文件
        /// </summary>
        private void PlayVideo()
        {
            if (Details.MediaType != MediaType.OnlyAudio)
            {
                Draw(DrawVideo);
            }
        }

        private void PlayAudio()
        {
            Draw(DrawAudio);
        }

        /// <summary>
        /// 绘制音频显示的图片
        /// </summary>
        private void Draw(Action action)
        {

            // NaN (Auto) or near-zero sizes fall back to the raw size.
            if (double.IsNaN(Width) || Math.Abs(Width) < 0.001)
            {
                Width = Details.RawWidth;
            }

            if (double.IsNaN(Height) || Math.Abs(Height) < 0.001)
            {
                Height = Details.RawHeight;
            }

            // For video still near zero wide, e.g. before the raw size is known, the control is
            // sized from DesiredVideoHeight and the ratio: 720 times 1.7778 gives about 1280 by
            // 720.
            if ((Details.MediaType != MediaType.OnlyAudio) && Math.Abs(Width) < 0.1)
            {
                //已经打开视频#CP00996-2.2给控件设的大小稍大
                Height = DesiredVideoHeight;
                Width = DesiredVideoHeight * VideoWidthHeightRatio;
            }

            // Before the template is applied, a 100 ms timer retries until the brush exists, runs
            // the action once and stops.
            if (_visualBrush == null)
            {
                var waitVisualReadyTimer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, 100) };
                waitVisualReadyTimer.Tick += (s, e) =>
                {
                    if (_visualBrush == null)
                    {
                        return;
                    }
                    action();
                    waitVisualReadyTimer.Stop();
                };
                waitVisualReadyTimer.Start();
            }
            else
            {
                action();
            }
        }

        private void DrawVideo()
        {
            var drawingVisual = new DrawingVisual();
            DrawingContext drawingContext = drawingVisual.RenderOpen();
            // With a positive DesiredVideoHeight the control takes that height and the raw aspect:
            // raw 640 by 480 at 720 gives 960 by 720. Otherwise the video is drawn at its raw
            // size.
            if (DesiredVideoHeight > 0)
            {
                Height = DesiredVideoHeight;
                Width = DesiredVideoHeight * Details.RawWidth / Details.RawHeight;
                drawingContext.DrawVideo(_mediaPLayer, new Rect(0, 0, Width, Height));
            }
            else
            {
                drawingContext.DrawVideo(_mediaPLayer, new Rect(0, 0, Details.RawWidth, Details.RawHeight));
            }
            drawingContext.Close();
            // The brush shows the live video through this visual, so later frames appear without
            // redrawing.
            _visualBrush.Visual = drawingVisual;

            if (Details.Duration.HasTimeSpan)
            {
                // Seeking 120 ms in and pausing leaves a visible frame rather than a blank first
                // frame; shorter media keep their position.
                if (Details.Duration.TimeSpan.TotalMilliseconds > 120)
                {
                    Position = TimeSpan.FromMilliseconds(120);
                }
            }
            Pause();
            if (!_getVideoImage)
            {
                // Only the first DrawVideo schedules, after a delay, the snapshot that becomes
                // VideoPicture.
                DispatcherTask.Start(1000, () =>
                {
                    VideoPicture = (BitmapImage)VisualHelper.ToImageSource(drawingVisual);
                    _getVideoImage = true;
                });
            }
        }

        private void DrawAudio()
        {
            var drawingVisual = new DrawingVisual();
            DrawingContext drawingContext = drawingVisual.RenderOpen();
            // Picture first, then the name drawn below it.
            DrawAudioPicture(drawingContext);
            DrawAudioName(drawingContext);
            drawingContext.Close();
            _visualBrush.Visual = drawingVisual;
        }

        private void DrawVideoPicture()
        {
            var drawingVisual = new DrawingVisual();
            DrawingContext drawingContext = drawingVisual.RenderOpen();
            DrawVideoPicture(drawingContext);
            drawingContext.Close();
            _visualBrush.Visual = drawingVisual;
        }

        private void DrawVideoPicture(DrawingContext drawingContext)
        {
            if (VideoPicture != null)
            {
                // Before a snapshot exists the default picture is centred on black, its width 40%
                // of the control height capped at RelativePixel(300): a 720 high control gives 288
                // if the cap is larger. Its height keeps the picture's own aspect.
                if (!_getVideoImage)
                {
                    drawingContext.DrawRectangle(Brushes.Black, null, new Rect(0, 0, Width, Height));
                    double loadingImageWidth = new RelativePixel(300).Pixel;
                    double newWidth = Height * 0.4;
                    newWidth = newWidth > loadingImageWidth ? loadingImageWidth : newWidth;
                    double newHeight = VideoPicture.Height / VideoPicture.Width * newWidth;
                    double x = (Width - newWidth) / 2;
                    double y = (Height - newHeight) / 2;
                    drawingContext.DrawImage(VideoPicture, new Rect(x, y, newWidth, newHeight));
                }
                else
                {
                    // A snapshot is drawn at its own size from the origin.
                    drawingContext.DrawImage(VideoPicture, new Rect(0, 0, VideoPicture.Width, VideoPicture.Height));
                }
            }
        }

        private void DrawAudioPicture(DrawingContext drawingContext)
        {
            if (AudioPicture != null)
            {
                // Audio media resize the control to the picture.
                Width = AudioPicture.BitmapWidth;
                Height = AudioPicture.BitmapHeight;
                drawingContext.DrawImage(AudioPicture.Source, new Rect(0, 0, AudioPicture.BitmapWidth, AudioPicture.BitmapHeight));
            }
        }

        private void DrawAudioName(DrawingContext drawingContext)
        {
            // The extension is stripped, then names over 8 characters become 7 plus "...":
            // "soundtrack.mp3" becomes "soundtr..."; an 8-character name stays whole. The text is
            // centred horizontally and placed just below the picture.
            var name = Details.FileName;
            //截到最后一个"."
            if (!string.IsNullOrEmpty(name))
            {
                var dotIndex = name.LastIndexOf('.');
                if (dotIndex >= 0)
                {
                    name = name.Substring(0, dotIndex);
                }
                if (name.Length > 8)
                {
                    name = name.Substring(0, 7) + "...";
                }
                var ft = new FormattedText(name, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Verdana"), 20, Brushes.Black);
                drawingContext.DrawText(ft, new Point((AudioPicture.BitmapWidth - ft.Width) / 2, AudioPicture.BitmapHeight));
            }
        }
        private void DrawBlackBackground()
        {
            var drawingVisual = new DrawingVisual();
            DrawingContext drawingContext = drawingVisual.RenderOpen();
            // Dark grey fill shown behind the loading GIF.
            drawingContext.DrawRectangle(new SolidColorBrush(Color.FromRgb(26, 26, 26)), null, new Rect(0, 0, Width, Height));
            drawingContext.Close();
            _visualBrush.Visual = drawingVisual;
        }

        private void AttachNewLoadingImage()
        {
            if (_layoutGrid != null)
            {
                // Clearing first keeps at most one loading image in the grid.
                _layoutGrid.Children.Clear();
                if (LoadingImage != null)
                {
                    _layoutGrid.Children.Add(LoadingImage);
                }
            }

            else
            {
                var waitVisualReadyTimer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, 100) };
                waitVisualReadyTimer.Tick += (s, e) =>
                {
                    // Checking the brush also covers the grid, because OnApplyTemplate sets
                    // LayoutGrid before MediaVisualBrush and throws if either is missing.
                    if (_visualBrush == null)
                    {
                        return;
                    }
                    _layoutGrid.Children.Clear();
                    if (LoadingImage != null)
                    {
                        _layoutGrid.Children.Add(LoadingImage);
                    }
                    waitVisualReadyTimer.Stop();
                };
                waitVisualReadyTimer.Start();
            }
        }

        private void SetLoadingImageVisibility(bool visiable)
        {
            if (LoadingImage != null)
            {
                if (visiable)
                {
                    // Showing first paints the dark background; hiding only hides the GIF and
                    // leaves the current brush visual in place.
                    Draw(DrawBlackBackground);
                }
                LoadingImage.Visibility = visiable ? Visibility.Visible : Visibility.Hidden;
            }
        }

        #endregion

        #endregion

        #region Implement IExtensible<IElement>

        /// <summary>
        /// Extensions owned by this element, saved and loaded together with its SaveInfo.
        /// </summary>
        public ExtensionCollection<IElement> Extensions { get; private set; }
        #endregion
    }
}
