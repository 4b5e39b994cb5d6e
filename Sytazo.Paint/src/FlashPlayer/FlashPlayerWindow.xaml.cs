/*
 * Hosts a Shockwave Flash ActiveX control inside a WPF window through a WindowsFormsHost and plays
 * the movie named by a Flash resource. It keeps two progress sliders, a standard one and one for
 * the interactive whiteboard style, in step with playback. The constructor wires the events and
 * sizes the window from the owner's monitor, but the player itself is created only in the Loaded
 * handler, so every member that touches _flashPlayer relies on Loaded having run first. A 150 ms
 * timer copies the current frame into both sliders while playing, and clicking or dragging a
 * slider seeks the movie, reloading it from its source when the position is near the end.
 * Maximizing is done by hand: the window is stretched over the owner's monitor, and the bounds
 * saved in _normalSizeAndLocation are restored when it returns to normal.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Threading;
using AxShockwaveFlashObjects;
using Sytazo.Windows;
using Sytazo.Windows.Mathematics.Geometries;
using FormControl = System.Windows.Forms.Control;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using WinBorder = System.Windows.Controls.Border;
using WinControl = System.Windows.Controls.Control;
using WinSlider = System.Windows.Controls.Slider;

namespace Sytazo.Paint.FlashPlayer
{
    public partial class FlashPlayerWindow : Window
    {
        /// <summary>
        /// 是否是交互平板下的 Style
        /// </summary>
        public static readonly DependencyProperty IsIwbProperty =
            DependencyProperty.Register("IsIwb", typeof(bool), typeof(FlashPlayerWindow), new PropertyMetadata(false));

        /// <summary>
        /// 窗口是否已经最大化
        /// </summary>
        public static readonly DependencyProperty IsWindowMaximizedProperty =
            DependencyProperty.Register(
                "IsWindowMaximized", typeof(bool), typeof(FlashPlayerWindow), new PropertyMetadata(false));

        /// <summary>
        /// 获取或设置是否是交互平板下的 Style
        /// </summary>
        public bool IsIwb
        {
            get => (bool)this.GetValue(IsIwbProperty);
            set => this.SetValue(IsIwbProperty, value);
        }

        /// <summary>
        /// 窗口是否已经最大化
        /// </summary>
        public bool IsWindowMaximized
        {
            get => (bool)this.GetValue(IsWindowMaximizedProperty);
            set => this.SetValue(IsWindowMaximizedProperty, value);
        }

        /// <summary>
        /// 播放状态
        /// </summary>
        public static readonly DependencyProperty FlashStateProperty =
            DependencyProperty.Register(
                "FlashState", typeof(PlayState), typeof(FlashPlayerWindow), new PropertyMetadata(PlayState.Close));

        /// <summary>
        /// 获取播放状态
        /// </summary>
        public PlayState FlashState
        {
            get => (PlayState)this.GetValue(FlashStateProperty);
            set => this.SetValue(FlashStateProperty, value);
        }

        /// <summary>
        /// 失联提示
        /// </summary>
        public UIElement FlashDeadTip
        {
            get => this.FlashDeadTipBorder.Child;
            set => this.FlashDeadTipBorder.Child = value;
        }

        /// <summary>
        /// 记录播放窗口的大小和位置信息
        /// </summary>
        private Rect _normalSizeAndLocation;

        /// <summary>
        /// flash 资源
        /// </summary>
        private readonly Flash _flash;

        /// <summary>
        /// flash 播放器
        /// </summary>
        private AxShockwaveFlash _flashPlayer;

        /// <summary>
        /// 播放器窗口标题栏高度
        /// </summary>
        private const int TitleBarHeight = 30;

        /// <summary>
        /// 交互平板的播放器窗口标题栏高度
        /// </summary>
        private const int IwbTitleBarHeight = 48;

        /// <summary>
        /// 播放器窗口工具栏高度
        /// </summary>
        private const int ToolBarHeight = 36;

        /// <summary>
        /// 交互平板的播放器窗口工具栏高度
        /// </summary>
        private const int IwbToolBarHeight = 60;

        /// <summary>
        /// 交互平板的 flash 播放器窗口 Style
        /// </summary>
        private const string IwbFlashPlayerWindowStyleKey = "Style.IwbFlashPlayerWindow";

        /// <summary>
        /// 非交互平板的 flash 播放器窗口的 Style
        /// </summary>
        private const string FlashPlayerWindowStyleKey = "Style.FlashPlayerWindow";

        /// <summary>
        /// 释放播放器占用资源的 URL
        /// </summary>
        private readonly string _releaseMovieUrl =
            "http:\\".ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// 进度条设置计时器
        /// </summary>
        private readonly DispatcherTimer _setProgressTimer = new DispatcherTimer
        {
            Interval = TimeSpan.FromMilliseconds(150)
        };

        /// <summary>
        /// Owner must be set before AdjustWindowSize, because sizing reads the owner's monitor.
        /// With no owner the window keeps its XAML size and is not tied to the owner's visibility.
        /// The owner is captured in a local so the Closed lambda unsubscribes from the same window
        /// even if Owner is reassigned later. The slider press handlers are added with
        /// handledEventsToo set to true, so they still run when the Slider has already marked the
        /// press as handled.
        /// </summary>
        public FlashPlayerWindow(Flash flash, bool isIwb)
        {
            InitializeComponent();
            _flash = flash;
            this.DataContext = this;
            this.IsIwb = isIwb;
            this.Title = flash.FileName;
            this.Owner = flash.FlashPlayerOwner;
            if (this.Owner != null)
            {
                this.AdjustWindowSize();
                this.Owner.IsVisibleChanged += Owner_IsVisibleChanged;
                var owner = this.Owner;
                this.Closed += (closedSender, closedArgs) => owner.IsVisibleChanged -= Owner_IsVisibleChanged;
            }

            // TryFindResource returns null for a missing key, and the as-cast then leaves Style
            // null instead of throwing.
            this.Style = TryFindResource(isIwb ? IwbFlashPlayerWindowStyleKey : FlashPlayerWindowStyleKey) as Style;
            this._setProgressTimer.Tick += this.SetProgressTimer_Tick;
            this.Loaded += this.FlashPlayerWindow_Loaded;
            this.Unloaded += this.FlashPlayerWindow_Unloaded;
            this.KeyDown += this.FlashPlayerWindow_KeyDown;
            this.StateChanged += this.FlashPlayerWindow_StateChanged;
            this.SizeChanged += this.FlashPlayerWindow_SizeChanged;
            this.LocationChanged += this.FlashPlayerWindow_LocationChanged;
            this.PlayProgressSlider.AddHandler(
                PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(this.OnProgressSliderPreviewLeftButtonDown),
                true);
            this.IwbPlayProgressSlider.AddHandler(
                PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(this.OnProgressSliderPreviewLeftButtonDown), true);
        }

        /// <summary>
        /// Enter toggles between maximized and normal, and Space toggles play and pause. Escape
        /// first leaves the maximized layout and closes the window only when it is already normal.
        /// All other keys are ignored.
        /// </summary>
        private void FlashPlayerWindow_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    this.SwitchWindowSize();
                    break;

                case Key.Space:
                    this.PlayOrPause();
                    break;

                case Key.Escape:
                    if (this.IsWindowMaximized)
                    {
                        this.SwitchWindowSize();
                    }
                    else
                    {
                        this.Close();
                    }

                    break;

                default:
                    return;
            }
        }

        /// <summary>
        /// 根据电子交互平板的禁用最大化按钮功能修改成直接最大化
        /// </summary>
        private void FlashPlayerWindow_StateChanged(object sender, EventArgs e)
        {
            // A native maximize, for example from a title bar double click, is undone to Normal
            // and replaced by SetWindowMaximized, so the custom full-monitor layout and the
            // IsWindowMaximized flag are used instead. When there is no Owner, SetWindowMaximized
            // returns early and the window simply stays Normal.
            if (this.WindowState != WindowState.Maximized)
            {
                return;
            }

            this.WindowState = WindowState.Normal;
            this.SetWindowMaximized();
        }

        /// <summary>
        /// 在关闭窗口之前释放掉播放器的资源
        /// </summary>
        private void FlashPlayerWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // The release URL replaces the loaded movie before the player is stopped. This handler
            // assumes Loaded already created _flashPlayer. Focus is then handed back to the owner.
            this._flashPlayer.Movie = this._releaseMovieUrl;
            this.Stop();
            this.Owner?.Focus();
        }

        /// <summary>
        /// 加载 FLASH 播放器
        /// </summary>
        private void FlashPlayerWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The WinForms ActiveX control is placed in the WPF tree through a WindowsFormsHost,
            // and double buffering is set before it is hosted. Movie takes the source's
            // OriginalString, so file paths and remote URLs both go through the same property.
            var host = new WindowsFormsHost();
            this._flashPlayer = new AxShockwaveFlash();
            this.SetDoubleBuffered(this._flashPlayer);
            host.Child = this._flashPlayer;
            this.FlashGrid.Children.Add(host);
            this._flashPlayer.Movie = this._flash.Source.OriginalString;

            // 开始加载的时候 TotalFrames 值为 1，远端的 flash 设置进度条最大值时，可能获取的 TotalFrames 的值也为 1
            if (this._flash.Source.IsFile)
            {
                this.SetProgressSlider();
            }
            else
            {
                this._flashPlayer.OnReadyStateChange += this.AxShockwaveFlashOnOnReadyStateChange;
            }

            // The normal bounds are captured here so that the first restore from maximized has a
            // value even if no size or location event has fired yet.
            this.Play();
            this._normalSizeAndLocation = new Rect(this.Left, this.Top, this.Width, this.Height);
        }

        /// <summary>
        /// Ready states other than 4 are ignored. The handler removes itself after its first run,
        /// so the slider maximum is set only once per window.
        /// </summary>
        private void AxShockwaveFlashOnOnReadyStateChange(object sender, _IShockwaveFlashEvents_OnReadyStateChangeEvent e)
        {
            // 这里添加一个事件的原因是播放非本地的 flash 时
            // 可能获取到 TotalFrames 的值为 1
            if (e.newState != 4)
            {
                return;
            }

            this.SetProgressSlider();
            this._flashPlayer.OnReadyStateChange -= this.AxShockwaveFlashOnOnReadyStateChange;
        }

        /// <summary>
        /// 设置播放器进度条，这一步需要等待播放器加载完成后执行
        /// </summary>
        private void SetProgressSlider()
        {
            // Both sliders get the same maximum, in frames, so either style can be shown without
            // recalculating.
            this.PlayProgressSlider.Maximum = this._flashPlayer.TotalFrames;
            this.IwbPlayProgressSlider.Maximum = this._flashPlayer.TotalFrames;
        }

        /// <summary>
        /// 设置控件双缓存抗锯齿
        /// </summary>
        public void SetDoubleBuffered(FormControl control)
        {
            // Double buffering is skipped in a Remote Desktop session. DoubleBuffered is a
            // protected property of Control, which is why it is reached by reflection with
            // NonPublic and Instance. If the property is not found, aProp is null and nothing is
            // set.
            if (SystemInformation.TerminalServerSession)
            {
                return;
            }

            var aProp = typeof(FormControl).GetProperty(
                "DoubleBuffered", BindingFlags.NonPublic | BindingFlags.Instance);
            aProp?.SetValue(control, true, null);
        }

        /// <summary>
        /// 设置播放 FLASH 的进度条
        /// </summary>
        private void SetProgressTimer_Tick(object sender, EventArgs e)
        {
            // Both sliders are written on every tick so they stay in sync whichever style is
            // shown. The values are frame numbers on the same scale as the Maximum set in
            // SetProgressSlider.
            this.PlayProgressSlider.Value = this._flashPlayer.CurrentFrame();
            this.IwbPlayProgressSlider.Value = this._flashPlayer.CurrentFrame();
        }

        /// <summary>
        /// The player closes when its owner becomes Hidden or Collapsed. The check reads the
        /// owner's Visibility directly rather than the event arguments.
        /// </summary>
        private void Owner_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.Owner == null)
            {
                return;
            }

            if (this.Owner.Visibility == Visibility.Hidden || this.Owner.Visibility == Visibility.Collapsed)
            {
                this.Close();
            }
        }

        /// <summary>
        /// 保存变化前的窗口位置
        /// </summary>
        private void FlashPlayerWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // While maximized, size changes are not recorded, so the full-monitor bounds cannot
            // overwrite the saved normal bounds.
            if (this.IsWindowMaximized)
            {
                return;
            }

            this._normalSizeAndLocation = new Rect(this.Left, this.Top, this.Width, this.Height);
        }

        /// <summary>
        /// 保存变化前的窗口位置
        /// </summary>
        private void FlashPlayerWindow_LocationChanged(object sender, EventArgs e)
        {
            // Unlike SizeChanged, this handler has no maximized check. It depends on
            // SetWindowMaximized detaching it while the window is being moved.
            this._normalSizeAndLocation = new Rect(this.Left, this.Top, this.Width, this.Height);
        }

        /// <summary>
        /// 播放 FLASH
        /// </summary>
        private void Play()
        {
            // ResetFlash runs first, so pressing play while the slider sits at the end reloads the
            // movie before playback starts. The timer is restarted so the sliders follow the movie
            // again.
            this.ResetFlash();
            this._flashPlayer.Play();
            this._setProgressTimer.Start();
            this.FlashState = PlayState.Play;
        }

        /// <summary>
        /// 停止播放 FLASH
        /// </summary>
        private void Stop()
        {
            this._flashPlayer.Stop();
            this._setProgressTimer.Stop();
            this.FlashState = PlayState.Stop;
        }

        /// <summary>
        /// 进度条走到底后使用该方法重播
        /// </summary>
        public void RePlay()
        {
            // Setting the release URL and then the source makes Movie change twice, which reloads
            // the movie from its start before Play.
            this._flashPlayer.Movie = this._releaseMovieUrl;
            this._flashPlayer.Movie = this._flash.Source.OriginalString;
            this.Play();
        }

        /// <summary>
        /// 播放或暂停 flash
        /// </summary>
        private void PlayOrPauseButton_OnClick(object sender, RoutedEventArgs e)
        {
            this.PlayOrPause();
        }

        /// <summary>
        /// 播放或暂停 flash
        /// </summary>
        private void PlayOrPause()
        {
            // Only the Play state leads to Stop. Both Stop and Close lead to Play.
            if (this.FlashState == PlayState.Play)
            {
                this.Stop();
                this._flash.PostEvent("FlashWindow_Play");
            }
            else
            {
                this.Play();
                this._flash.PostEvent("FlashWindow_Pause");
            }
        }

        /// <summary>
        /// 拖拉进度条开始，关闭计时器，让播放不受计时器控制
        /// </summary>
        private void ProgressSlider_OnDragStarted(object sender, DragStartedEventArgs e)
        {
            // The timer is stopped so its ticks cannot move the thumb back while the user is
            // dragging it.
            this._setProgressTimer.Stop();
        }

        private void ProgressSlider_OnDragCompleted(object sender, DragCompletedEventArgs e)
        {
            // On release, ChangeProgress seeks to where the thumb was dropped and restarts the
            // timer.
            this.ChangeProgress();
            this._flash.PostEvent("FlashWindow_DragProgressBar");
        }

        /// <summary>
        /// 直接点击进度条，进度条到鼠标点击位置，需要处理的原因是进度条 Style 重写了 Value 的 setter
        /// 判断当进度条上的鼠标点击在 Thumb 上则拦截
        /// </summary>
        private void OnProgressSliderPreviewLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A press that lands inside a Thumb is left to the drag handlers. A press anywhere
            // else on the track seeks straight away.
            if (((UIElement)e.OriginalSource).VisualAncestor<Thumb>() != null)
            {
                return;
            }

            this.ChangeProgress();
            this._flash.PostEvent("FlashWindow_ClickProgressBar");
        }

        /// <summary>
        /// 改变进度条
        /// </summary>
        private void ChangeProgress()
        {
            // Only the slider of the current style is read. Its double value is truncated for
            // GotoFrame, so 57.8 becomes frame 57. ResetFlash then reloads the movie if the
            // position is within 2 frames of the end. Finally the current state is applied again:
            // a stopped movie stays stopped, which also stops the timer started above, and a
            // playing movie calls Play. In the Close state neither branch runs, and the timer
            // keeps running.
            this._setProgressTimer.Start();
            var progressSlider = this.IsIwb ? this.IwbPlayProgressSlider : this.PlayProgressSlider;
            this._flashPlayer.GotoFrame((int)progressSlider.Value);
            this.ResetFlash();
            switch (this.FlashState)
            {
                case PlayState.Stop:
                    this.Stop();
                    break;
                case PlayState.Play:
                    this.Play();
                    break;
            }
        }

        /// <summary>
        /// 如果进度条在结尾那重播 flash
        /// </summary>
        private void ResetFlash()
        {
            var progressSlider = this.IsIwb ? this.IwbPlayProgressSlider : this.PlayProgressSlider;
            // Within 2 frames of the end counts as finished: the movie is reloaded from its
            // source so playback restarts, since a movie parked on its last frame will not play on.
            // With Maximum 120, a Value of 118 or more reloads.
            if (Math.Abs(progressSlider.Value - progressSlider.Maximum) <= 2)
            {
                // The intermediate release assignment means Movie actually changes, rather than
                // being set to the value it already holds.
                this._flashPlayer.Movie = this._releaseMovieUrl;
                this._flashPlayer.Movie = this._flash.Source.OriginalString;
            }
        }

        private void SwitchButton_OnClick(object sender, RoutedEventArgs e)
        {
            this.SwitchWindowSize();
        }

        /// <summary>
        /// 切换窗口大小
        /// </summary>
        private void SwitchWindowSize()
        {
            // The action taken follows IsWindowMaximized, and the matching event name is posted
            // after the layout change.
            if (this.IsWindowMaximized)
            {
                this.SetWindowNormal();
                this._flash.PostEvent("FlashWindow_Normal");
            }
            else
            {
                this.SetWindowMaximized();
                this._flash.PostEvent("FlashWindow_Max");
            }
        }

        private void SetWindowNormal()
        {
            // The handlers are detached while Left, Top, Width and Height are assigned one by one.
            // Otherwise each assignment could record half-restored bounds into
            // _normalSizeAndLocation. They are attached again at the end, and Tag records the new
            // layout as a string.
            this.SizeChanged -= this.FlashPlayerWindow_SizeChanged;
            this.LocationChanged -= this.FlashPlayerWindow_LocationChanged;
            this.ResizeMode = ResizeMode.CanResize;
            this.Left = this._normalSizeAndLocation.Left;
            this.Top = this._normalSizeAndLocation.Top;
            this.Width = this._normalSizeAndLocation.Width;
            this.Height = this._normalSizeAndLocation.Height;
            this.IsWindowMaximized = false;
            this.Tag = "Normal";
            this.SizeChanged += this.FlashPlayerWindow_SizeChanged;
            this.LocationChanged += this.FlashPlayerWindow_LocationChanged;
        }

        /// <summary>
        /// 最大化窗口覆盖屏幕
        /// </summary>
        private void SetWindowMaximized()
        {
            // Without an owner there is no monitor to cover, so this does nothing and the saved
            // bounds are kept.
            if (this.Owner == null)
            {
                return;
            }

            this.SizeChanged -= this.FlashPlayerWindow_SizeChanged;
            this.LocationChanged -= this.FlashPlayerWindow_LocationChanged;

            //消除最大化的时候会撑满屏幕，遮盖任务栏
            this.ResizeMode = ResizeMode.NoResize;

            // PixelBounds are in physical pixels and are divided by the monitor's DPI factors to
            // get WPF units. For example, a monitor 3840 pixels wide with a factor of 2 gives a
            // Width of 1920.
            MonitorDevice aScreen = this.Owner.GetMonitor();
            Rect rect = aScreen.PixelBounds;
            this.Left = rect.Left / aScreen.Dpi.FactorX;
            this.Top = rect.Top / aScreen.Dpi.FactorY;
            this.Width = rect.Width / aScreen.Dpi.FactorX;
            this.Height = rect.Height / aScreen.Dpi.FactorY;
            this.IsWindowMaximized = true;
            this.Tag = "Maximized";

            this.SizeChanged += this.FlashPlayerWindow_SizeChanged;
            this.LocationChanged += this.FlashPlayerWindow_LocationChanged;
        }

        /// <summary>
        /// 按比例缩放 flash 播放器
        /// flash 播放器初始化后 FlashContainerGrid_OnSizeChanged 事件会被调用
        /// </summary>
        private void FlashContainerGrid_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The container's actual size is the target area. FillInto combines it with the
            // movie's native FlashSize, and only the resulting Width and Height are applied to
            // FlashGrid, so its position still comes from layout.
            var area = new Rect(0, 0, this.FlashContainerGrid.ActualWidth, this.FlashContainerGrid.ActualHeight);
            var rect = new Rect(0, 0, this._flash.FlashSize.Width, this._flash.FlashSize.Height).FillInto(area);
            this.FlashGrid.Width = rect.Width;
            this.FlashGrid.Height = rect.Height;
        }

        /// <summary>
        /// 初始化窗口大小。reason： flash 资源配置文件设置过大，弹窗之后把任务栏挡住了，
        /// 导致无法通过任务栏来关闭该弹窗
        /// 逻辑是占一半屏幕的宽度，调整对应的播放器高度
        /// </summary>
        private void AdjustWindowSize()
        {
            if (this.Owner == null)
            {
                return;
            }

            // The width is half the monitor width in WPF units, and the movie height follows the
            // movie's aspect ratio. The title bar and toolbar heights for the current style are
            // then added. For example, a monitor 1920 pixels wide at factor 1 gives a Width of
            // 960. An 800 by 600 movie then needs 720, and the standard style adds 36 and 30 for a
            // Height of 786.
            MonitorDevice owner = this.Owner.GetMonitor();
            Rect rect = owner.PixelBounds;
            rect.Width = rect.Width / owner.Dpi.FactorX;
            rect.Height = rect.Height / owner.Dpi.FactorX;
            var halfWidth = rect.Width / 2;
            var height = halfWidth * this._flash.FlashSize.Height / this._flash.FlashSize.Width;
            var titleBarHeight = this.IsIwb ? IwbTitleBarHeight : TitleBarHeight;
            var toolBarHeight = this.IsIwb ? IwbToolBarHeight : ToolBarHeight;
            this.Width = halfWidth;
            this.Height = height + toolBarHeight + titleBarHeight;
        }

        /// <summary>
        /// This resize grip handler first replaces an automatic (NaN) Width or Height with the
        /// actual size so the additions below have a number to work from. It switches SizeToContent
        /// to Manual so layout stops resizing the window to its content. Each dimension is then
        /// clamped to its minimum: with Width 500, MinWidth 400 and a change of -150, the result
        /// 350 is not above 400, so Width becomes 400.
        /// </summary>
        private void Thumb_OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            //为了可以拖动到总尺寸需要永久指派总尺寸
            if (double.IsNaN(this.Width))
            {
                this.Width = this.ActualWidth;
            }

            if (double.IsNaN(this.Height))
            {
                this.Height = this.ActualHeight;
            }

            if (this.SizeToContent != SizeToContent.Manual)
            {
                this.SizeToContent = SizeToContent.Manual;
            }

            if (this.Width + e.HorizontalChange > this.MinWidth)
            {
                this.Width += e.HorizontalChange;
            }
            else
            {
                this.Width = this.MinWidth;
            }

            if (this.Height + e.VerticalChange > this.MinHeight)
            {
                this.Height += e.VerticalChange;
            }
            else
            {
                this.Height = this.MinHeight;
            }
        }

        private void CloseWindow_OnExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // The window that contains the command source is closed. A null result from GetWindow
            // is skipped.
            Window.GetWindow((DependencyObject)sender)?.Close();
        }

        private void CloseWindow_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The close command is always available.
            e.CanExecute = true;
        }
    }
}
