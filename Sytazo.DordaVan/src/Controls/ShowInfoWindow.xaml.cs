/*
 * Shows a small info window that positions itself relative to its owner, then fades out and closes
 * on its own unless KeepOpen is set. Each instance registers in a static list when constructed and
 * leaves it when closed, which lets CloseAll close all open ones. On Loaded the window picks a
 * visual state and a position by Scene, then, for windows that do not stay open, starts a
 * storyboard that holds full opacity, fades over the last 400 ms of 3000 ms and closes the window.
 * KeepOpen windows start the same storyboard later through CloseWithAnimation or
 * CloseWithAnimationAsync.
 */
using Sytazo.GurnetUI.Controls;
using Sytazo.Windows;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Sytazo.DordaVan.Controls
{
    /// <summary> 提示信息框类 </summary>
    public partial class ShowInfoWindow : Window
    {
        #region 常量

        /// <summary> 提示框的显示时长。 </summary>
        private const double DefaultDuration = 3000;

        #endregion

        #region 静态属性

        /// <summary>
        /// Open windows of this type; added in the constructor, removed by the Closed handler.
        /// </summary>
        private static readonly List<ShowInfoWindow> InfoWindows = new();

        #endregion

        #region 依赖属性

        /// <summary> 用于创建 <see cref="Info"/> 的属性。 </summary>
        public static readonly DependencyProperty InfoProperty
            = DependencyProperty.Register("Info", typeof(string), typeof(ShowInfoWindow), new PropertyMetadata(null));

        /// <summary>
        /// Default value of InfoBackground; an alpha of 229 out of 255 is about 90 percent opaque.
        /// </summary>
        private static readonly SolidColorBrush NormalWindowBackground = new()
        {
            Color = new Color { R = 25, G = 29, B = 38, A = 229 }
        };

        /// <summary> 用于创建 <see cref="InfoBackground"/> 的属性。 </summary>
        public static readonly DependencyProperty InfoBackgroundProperty
            = DependencyProperty.Register("InfoBackground", typeof(Brush), typeof(ShowInfoWindow),
                new PropertyMetadata(NormalWindowBackground));

        #endregion

        #region 属性

        private WindowScene _scene;

        /// <summary>
        /// 获取或设置窗口的使用场景。若使用场景发生改变，则会自动更改外观资源。
        /// </summary>
        public WindowScene Scene
        {
            get => _scene;
            set
            {
                _scene = value;

                // 如果切换到交互白板上下文，那么就需要对窗口的大小、字体大小、背景颜色进行修改。
                if (value == WindowScene.Iwb)
                {
                    // Only the Iwb scene changes appearance; setting another scene leaves the
                    // current look as it is. The named elements exist once the constructor has run
                    // InitializeComponent.
                    RootBorder.Height = 56;

                    InfoText.FontSize   = 16;
                    InfoText.LineHeight = 22;

                    // FindResource searches up the element tree and application resources and
                    // throws if the key is absent, while the Resources indexer below looks only in
                    // this window's own dictionary.
                    InfoBackground      = (Brush)FindResource("brush-black-80");
                    CloseButton.Style   = (Style)FindResource("Style.IconButton.Close.MediumDark");
                    InfoText.Style      = (Style)Resources["Style.IwbTextBlock"];
                }
            }
        }

        /// <summary>
        /// 获取或设置一个值，该值指定自动关闭时间到后，提示窗口是否保持显示。
        /// </summary>
        public bool KeepOpen { get; set; }

        /// <summary> 提示信息框的显示符串。 </summary>
        public string Info
        {
            get => (string)GetValue(InfoProperty);
            set => SetValue(InfoProperty, value);
        }

        /// <summary> 提示信息框的显示背景。 </summary>
        public Brush InfoBackground
        {
            get => (Brush)GetValue(InfoBackgroundProperty);
            set => SetValue(InfoBackgroundProperty, value);
        }

        #endregion

        #region 初始化

        /// <summary> 无参的情况下会调用此构造函数。 </summary>
        public ShowInfoWindow()
        {
            InitializeComponent();
            InfoWindows.Add(this);
            // Lets the XAML bind to Info and InfoBackground on the window itself.
            DataContext =  this;
            Loaded      += ShowInfoWindow_Loaded;
            SizeChanged += ShowInfoWindow_SizeChanged;
            // Removing on Closed keeps the list limited to open windows, which CloseAll relies on.
            Closed      += (s, e) => InfoWindows.Remove(this);
        }

        /// <summary>
        /// 使用自定义内容进行初始化。
        /// </summary>
        /// <param name="content">自定义用户控件。</param>
        /// <param name="owner">弹窗的所属窗口。</param>
        /// <param name="startupLocation">窗口打开时的位置。</param>
        public ShowInfoWindow(FrameworkElement content, Window owner = null,
            WindowStartupLocation startupLocation = default) : this()
        {
            if (content != null)
            {
                // The custom content replaces the text block at the front of the panel; with null
                // content, Info stays the displayed text.
                ContentPanel.Children.Remove(InfoText);
                ContentPanel.Children.Insert(0, content);
            }

            Owner               = owner;
            // The default parameter value is WindowStartupLocation.Manual, so placement then comes
            // from the Loaded handler or from the caller's Top and Left.
            WindowStartupLocation = startupLocation;
        }

        #endregion

        #region 方法

        private void ShowInfoWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Recentres horizontally on the owner after every size change; the Custom scene skips
            // this so the offset applied in Loaded is kept.
            if (Owner is not null && Scene != WindowScene.Custom)
            {
                double left = Owner.Left;
                if (Owner.WindowState == WindowState.Maximized)
                {
                    // For a maximized owner the left edge comes from the monitor working area
                    // divided by the DPI factor, e.g. 1920 px at factor 1.5 gives 1280.
                    left = Owner.GetMonitor().PixelWorkingArea.Left / Owner.GetMonitor().Dpi.FactorX;
                }

                // Centring example: owner left 1280, owner width 1280, window width 400 gives Left
                // = 1280 + (1280 - 400) / 2 = 1720.
                Left = left + (Owner.ActualWidth - ActualWidth) / 2;
            }
        }

        private void ShowInfoWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Switches between the IwbScene and PcScene visual states without transitions.
            VisualStateManager.GoToElementState(this, Scene == WindowScene.Iwb ? "IwbScene" : "PcScene", false);
            if (Owner is not null)
            {
                // 根据窗口的场景模式，调整弹窗的位置。
                switch (Scene)
                {
                    // 如果是交互白板，那么弹窗在显示器的底部显示，底部边距 128 个逻辑像素。
                    case WindowScene.Iwb:
                        var monitor = Owner.GetMonitor();
                        // Monitor height is divided by the DPI factor, e.g. 2160 px at 2.0 gives
                        // 1080, so a 56-high window gets Top = 1080 - 56 - 128 = 896.
                        var bottom  = monitor.PixelBounds.Height / monitor.Dpi.FactorY;
                        Top = bottom - ActualHeight - 128;
                        break;

                    // 如果是自定义模式，那么会用 Top & Left 对该窗口的弹出位置进行偏移。
                    case WindowScene.Custom
                        when Owner.PointToScreen(default(Point)) is var position:
                        Top  = position.Y / VisualTreeHelper.GetDpi(Owner).DpiScaleY + Top;
                        // The is var pattern always matches and only names the owner's screen
                        // origin. In the Custom scene the caller's Top and Left act as offsets
                        // from that origin, converted to logical units; Left also subtracts half
                        // the width, so the given Left becomes the window's horizontal centre.
                        Left = position.X / VisualTreeHelper.GetDpi(Owner).DpiScaleX + Left - ActualWidth / 2;
                        break;
                    default:
                        var top = Owner.Top;
                        if (Owner.WindowState == WindowState.Maximized)
                        {
                            // For a maximized owner, the top comes from the monitor working area
                            // instead of Owner.Top.
                            top = Owner.GetMonitor().PixelWorkingArea.Top /
                                  VisualTreeHelper.GetDpi(Owner).DpiScaleY;
                        }

                        // Places the window 96 logical pixels below the chosen top edge.
                        Top = top + 96;
                        break;
                }
            }

            if (!KeepOpen)
            {
                // 400 ms is the fade length inside the fixed 3000 ms timeline.
                SetAutoCloseAnimation(400);
            }
        }

        /// <summary> 关闭全部弹窗。 </summary>
        public static void CloseAll()
        {
            // Iterates over a copy because each Close runs the Closed handler, which removes the
            // window from InfoWindows and would otherwise change the list during enumeration.
            foreach (var window in InfoWindows.ToArray())
            {
                window.Close();
            }
        }

        /// <summary>
        /// 关闭常显弹窗（带关闭动画）。
        /// </summary>
        public void CloseWithAnimation()
        {
            if (!KeepOpen)
            {
                // Windows without KeepOpen already started this storyboard in Loaded.
                throw new InvalidOperationException("只有常显的提示窗口（即 KeepOpen = true）才能调用此方法。");
            }

            SetAutoCloseAnimation(400);
        }

        /// <summary>
        /// 异步关闭常显弹窗（带关闭动画）。
        /// </summary>
        /// <param name="closeDelay">等待弹窗关闭的时间。</param>
        public async Task CloseWithAnimationAsync(TimeSpan closeDelay)
        {
            if (!KeepOpen)
            {
                throw new InvalidOperationException("只有常显的提示窗口（即 KeepOpen = true）才能调用此方法。");
            }

            // A zero or negative delay starts the fade immediately.
            if (closeDelay > TimeSpan.Zero)
            {
                await Task.Delay(closeDelay);
            }

            // When awaited from the UI thread, the method continues on that thread, which the
            // storyboard and window calls need.
            SetAutoCloseAnimation(400);
        }

        /// <summary>
        /// 设置提示窗口的关闭时（自动关闭）的动画
        /// </summary>
        /// <param name="milliseconds">透明度属性动画时长</param>
        private void SetAutoCloseAnimation(double milliseconds)
        {
            // Opacity stays at 1 until 3000 - 400 = 2600 ms, then reaches 0 at 3000 ms; with no
            // easing function set, the fade is linear.
            var doubleAnimationUsingKeyFrames = new DoubleAnimationUsingKeyFrames();
            doubleAnimationUsingKeyFrames.KeyFrames.Add(
                new EasingDoubleKeyFrame()
                {
                    KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(DefaultDuration - milliseconds)),
                    Value   = 1d
                });
            doubleAnimationUsingKeyFrames.KeyFrames.Add(
                new EasingDoubleKeyFrame()
                {
                    KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(DefaultDuration)),
                    Value   = 0d
                });
            Storyboard.SetTarget(doubleAnimationUsingKeyFrames, this);
            Storyboard.SetTargetProperty(doubleAnimationUsingKeyFrames, new PropertyPath("Opacity"));
            var storyboard = new Storyboard
            {
                Children = new TimelineCollection()
                {
                    doubleAnimationUsingKeyFrames
                }
            };
            // Close runs only when the storyboard completes, so the window stays up for the full
            // 3000 ms after each call.
            storyboard.Completed += (s, ee) => Close();
            storyboard.Begin();

            // Hands activation back to the owner, or to the application's main window when there
            // is no owner.
            if (Owner == null)
            {
                ActivateWindow(Application.Current.MainWindow);
            }
            else
            {
                ActivateWindow(Owner);
            }
        }

        private void ActivateWindow(Window window)
        {
            // Missing or hidden windows are not activated.
            if (window == null || !window.IsVisible) return;
            window.Activate();
        }

        #region 事件

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            // ManualClosed is raised before Close and only from the close button; the automatic
            // fade and CloseAll do not raise it. The sender passed on is the button.
            OnManualClosed(sender, e);
            Close();
        }

        #endregion

        #region ManualClosed

        /// <summary> 弹窗被【手动关闭】时触发。 </summary>
        public event EventHandler ManualClosed;

        /// <summary> 当弹窗被【手动关闭】时，触发 <see cref="ManualClosed"/> 事件。 </summary>
        protected void OnManualClosed(object sender, EventArgs e)
        {
            // Skipped when no handler is attached.
            ManualClosed?.Invoke(sender, e);
        }

        #endregion

        #endregion
    }
}
