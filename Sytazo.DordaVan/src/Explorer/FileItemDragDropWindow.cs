/*
 * Shows a small borderless, topmost, click-through window that follows a file drag, holding up to
 * three stacked file thumbnails and a badge with the total file count. The constructor builds and
 * lays out the content, and the owner moves the window through Left and Top. Calling Dispose
 * closes the window, with the closing animation chosen by ClosingAnimationType. Every close path
 * closes the window, stores its DPI-scaled rectangle in Bound and raises OnDisposed with the
 * unscaled rectangle. On the animated paths this happens in Storyboard_Completed after the
 * storyboard ends, so Dispose returns while the window is still open.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using Sytazo.DordaVan.Utils;
using Sytazo.Windows;
using Sytazo.Windows.Native;
using dotnetCampus.WindowsAPICodePack.Shell;
using Point = System.Windows.Point;

namespace Sytazo.DordaVan.Explorer
{
    /// <summary>
    /// 拖放文件时鼠标旁边小窗效果
    /// </summary>
    public class FileItemDragDropWindow : Window, IDisposableExension
    {
        /// <summary>
        /// 带动画地调整位置
        /// </summary>
        /// <param name="widthOffest">最终宽度缩小的倍数</param>
        /// <param name="heightOffest">最终高度缩小的倍数</param>
        /// <param name="milliseseconds">动画持续的时间</param>
        private Storyboard PositionAnimation(double widthOffest, double heightOffest, int milliseseconds)
        {
            // The window moves left by widthOffest times its current width, so 0.5 with an
            // ActualWidth of 126 gives a 63 px shift. Only this X animation uses BackEase, which
            // overshoots a little at the end; Y moves linearly. HoldEnd keeps the final position
            // after the timeline ends.
            var xdestoryAnimation = new DoubleAnimation()
            {
                From = this.Left,
                To = Left - widthOffest * ActualWidth,
                Duration = TimeSpan.FromMilliseconds(milliseseconds),
                EasingFunction = new BackEase(),
                FillBehavior = FillBehavior.HoldEnd
            };
            // The target is the window itself, so the Window.Left and Window.Top properties are
            // animated, not the content.
            Storyboard.SetTarget(xdestoryAnimation, this);
            Storyboard.SetTargetProperty(xdestoryAnimation, new PropertyPath("Left"));
            var ydestoryAnimation = new DoubleAnimation()
            {
                From = this.Top,
                To = Top - heightOffest * ActualHeight,
                Duration = TimeSpan.FromMilliseconds(milliseseconds),
                FillBehavior = FillBehavior.HoldEnd
            };
            Storyboard.SetTarget(ydestoryAnimation, this);
            Storyboard.SetTargetProperty(ydestoryAnimation, new PropertyPath("Top"));
            var destoryAnimation = new Storyboard();
            destoryAnimation.Children.Add(xdestoryAnimation);
            destoryAnimation.Children.Add(ydestoryAnimation);
            return destoryAnimation;
        }

        /// <summary>
        /// There is no From value, so each animation starts from the content's current value. Width
        /// and height go to a multiple of the window's actual size: a scale of 3 on a 126 px window
        /// ends at 378 px. Because the window sizes to its content, it grows along with it.
        /// </summary>
        private Storyboard SizeAndOpacityAnimation(double widthScale, double heightScale, int milliseconds)
        {
            var widthDestoryAnimation = new DoubleAnimation()
            {
                To = widthScale * ActualWidth,
                Duration = TimeSpan.FromMilliseconds(milliseconds),
                EasingFunction = new CubicEase()
            };
            Storyboard.SetTarget(widthDestoryAnimation, (FrameworkElement)Content);
            Storyboard.SetTargetProperty(widthDestoryAnimation, new PropertyPath("Width"));
            var heightDestoryAnimation = new DoubleAnimation()
            {
                To = heightScale * ActualHeight,
                Duration = TimeSpan.FromMilliseconds(milliseconds),
                EasingFunction = new CubicEase()
            };
            Storyboard.SetTarget(heightDestoryAnimation, (FrameworkElement)Content);
            Storyboard.SetTargetProperty(heightDestoryAnimation, new PropertyPath("Height"));

            // The content fades to 0.1, not to 0. The window then closes when the storyboard
            // completes.
            var opacityDestoryAnimation = new DoubleAnimation()
            {
                To = 0.1,
                Duration = TimeSpan.FromMilliseconds(milliseconds),
                EasingFunction = new QuinticEase()
            };
            Storyboard.SetTarget(opacityDestoryAnimation, (FrameworkElement)Content);
            Storyboard.SetTargetProperty(opacityDestoryAnimation, new PropertyPath("Opacity"));
            var storyboard = new Storyboard();
            storyboard.Children.Add(widthDestoryAnimation);
            storyboard.Children.Add(heightDestoryAnimation);
            storyboard.Children.Add(opacityDestoryAnimation);
            return storyboard;
        }

        private void CloseWithAllAnimations()
        {
            // The window first moves up and left by half its size over 150 ms. At the 150 ms mark
            // the content starts growing to three times its size and fading over 250 ms, so the
            // whole close takes about 400 ms.
            var locationAnimation = PositionAnimation(0.5, 0.5, AnimationMilliseconds);
            var sizeAnimation = SizeAndOpacityAnimation(3, 3, AnimationMilliseconds + AnimationOffset);
            sizeAnimation.BeginTime = TimeSpan.FromMilliseconds(AnimationMilliseconds);
            var story = new Storyboard();
            story.Children.Add(locationAnimation);
            story.Children.Add(sizeAnimation);
            // Completed fires only after both child storyboards have finished. The window is
            // closed there, not here.
            story.Completed += Storyboard_Completed;
            story.Begin();
        }

        private void CloseWithOpacityAnimation()
        {
            // Only the content fades, over 500 ms. The window's own Opacity of 0.8 stays as it is
            // until Close.
            var fade = new DoubleAnimation()
            {
                To = 0,
                Duration = TimeSpan.FromMilliseconds(500),
                EasingFunction = new QuadraticEase()
            };
            Storyboard.SetTarget(fade, (FrameworkElement)Content);
            Storyboard.SetTargetProperty(fade, new PropertyPath(OpacityProperty));
            var storyboard = new Storyboard();
            storyboard.Children.Add(fade);
            storyboard.Completed += Storyboard_Completed;
            storyboard.Begin();
        }

        /// <summary>
        /// InitiaWindow sets this to OnlyOpacity, so Dispose fades the window unless a caller
        /// changes it.
        /// </summary>
        public AnimationType ClosingAnimationType { get; set; }

        /// <summary>
        /// Receives the window rectangle in WPF units, read after Close, without the DPI scaling
        /// that Bound applies.
        /// </summary>
        public event Action<Rect>? OnDisposed;

        public bool IsDisposing { get; set; }

        /// <summary>
        /// Holds the window rectangle multiplied by the monitor DPI factors: Left 100 with FactorX
        /// 1.5 is stored as 150.
        /// </summary>
        public Rect Bound { get; set; }

        public FileItemDragDropWindow(FileItem[] fileItems, Brush backgroundBrush, Brush textBackgroundBrush)
        {
            // With an empty array the constructor returns before InitiaWindow. The window then
            // keeps the default WPF window settings and has no content.
            if (fileItems.Length < 1)
            {
                return;
            }
            
            InitiaWindow();
            _backgroundBrush = backgroundBrush;
            _textBackgroundBrush = textBackgroundBrush;
            var content = CreateThumbnail(fileItems);
            // Layout runs here once, before the content is assigned, so the content already has a
            // measured size when the window first sizes to it.
            content.Measure(new Size(ThumbnailOutterWith, ThumbnailOutterHeight));
            content.Arrange(new Rect(new Size(ThumbnailOutterWith, ThumbnailWith)));
            Content = content;
        }

        private Grid CreateThumbnail(FileItem[] fileItems)
        {
            // Only the first ThumbnailSum (3) files get images. A file whose thumbnail fails gives
            // a null Source, and its Image shows nothing. The badge below still shows the full
            // count: five files give three images and the text "5".
            var images = fileItems.Take(ThumbnailSum).
                Select(x => GetThumbnail(x.Path)).ToArray();
            var container = new Grid()
            {
                VerticalAlignment = VerticalAlignment.Bottom,
                HorizontalAlignment = HorizontalAlignment.Right,
                SnapsToDevicePixels = true,
                UseLayoutRounding = true,
            };
            for (var i = 0; i < images.Length; i++)
            {
                // Each image is at most 126 - 2*15 = 96 px square. DownOnly keeps small thumbnails
                // from being enlarged. The margin of 4*i cascades them at 0, 4 and 8 px, and later
                // images draw on top.
                var image = new Image
                {
                    MaxWidth = ThumbnailWith - 2 * ThumbnailMargin,
                    MaxHeight = ThumbnailWith - 2 * ThumbnailMargin,
                    Source = images[i],
                    Stretch = Stretch.Uniform,
                    StretchDirection = StretchDirection.DownOnly,
                    VerticalAlignment = VerticalAlignment.Top,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Margin = new Thickness(4 * i, 4 * i, 0, 0),
                };
                // Fant scaling gives smoother results when large shell thumbnails are shrunk to 96
                // px.
                RenderOptions.SetBitmapScalingMode(image, BitmapScalingMode.Fant);
                container.Children.Add(image);
            }

            // The shadow applies to the whole stack, badge included, because the badge grid is a
            // child of this container.
            container.Effect = new DropShadowEffect();
            var label = new TextBlock()
            {
                Text = fileItems.Length.ToString(), Foreground = Brushes.White, Margin = new Thickness(4, 2, 4, 2) 
            };
            var labelBackgroundContainer = new Grid()
            {
                Background = _textBackgroundBrush, VerticalAlignment = VerticalAlignment.Bottom, HorizontalAlignment = HorizontalAlignment.Right
            };
            labelBackgroundContainer.Children.Add(label);
            container.Children.Add(labelBackgroundContainer);

            // The outer square is 126 by 126 and holds the background brush. The inner container
            // aligns to its bottom-right corner.
            var backContainer = new Grid()
            {
                Width = ThumbnailOutterWith,
                Height = ThumbnailOutterWith,
                Background = _backgroundBrush,
            };
            backContainer.Children.Add(container);
            return backContainer;
        }

        private void InitiaWindow()
        {
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            Background = null;
            IsHitTestVisible = false;
            Topmost = true;
            ShowInTaskbar = false;
            Opacity = 0.8;
            ShowActivated = false;
            SizeToContent = SizeToContent.WidthAndHeight;
            ClosingAnimationType = AnimationType.OnlyOpacity;
            // The extended style can only be changed once the HWND exists, so this runs in
            // SourceInitialized. OR-ing keeps the existing style bits. WS_EX_TRANSPARENT on a
            // layered window lets mouse input pass through to the windows underneath, so this
            // window does not take hit tests away from what lies under the cursor.
            SourceInitialized += (sender, args) =>
            {
                var handle = new WindowInteropHelper(this).Handle;
                var exstyle = Win32.GetWindowLong(handle, GWL_EXSTYLE);
                Win32.SetWindowLong(handle, GWL_EXSTYLE, exstyle | WS_EX_LAYERED | WS_EX_TRANSPARENT);
            };
        }

        public void Dispose()
        {
            IsDisposing = true;
            // AnimationType.None shares the default branch, so that case closes the window at
            // once.
            switch (ClosingAnimationType)
            {
                case AnimationType.All:
                {
                    CloseWithAllAnimations();
                    break;
                }
                case AnimationType.OnlyOpacity:
                {
                    CloseWithOpacityAnimation();
                    break;
                }
                case AnimationType.None:
                {
                    // With None, the window closes at once without animation, as in the default case.
                    goto default;
                }
                
                default:
                {
                    // The DPI is read while the window is still open. Bound and OnDisposed are set
                    // after Close, exactly as in Storyboard_Completed.
                    var dpi = this.GetMonitorDpi();
                    this.Close();
                    Bound = new Rect(this.Left * dpi.FactorX, this.Top * dpi.FactorY, this.Width * dpi.FactorX, this.Height * dpi.FactorY);
                    OnDisposed?.Invoke(new Rect(this.Left, this.Top, this.Width, this.Height));
                    break;
                }
            }

            // IsDisposing is true only while Dispose itself runs. On the animated paths it is
            // already false again before the storyboard completes.
            IsDisposing = false;
            IsDisposing = false;
        }

        /// <summary>
        /// Ends both animated close paths. It does the same close, Bound and OnDisposed steps as
        /// the immediate branch of Dispose.
        /// </summary>
        private void Storyboard_Completed(object? sender, EventArgs e)
        {
            var dpi = this.GetMonitorDpi();
            Close();
            Bound = new Rect(Left * dpi.FactorX, Top * dpi.FactorY, Width* dpi.FactorX, Height* dpi.FactorY);
            OnDisposed?.Invoke(new Rect(Left, Top, Width, Height));
        }

        /// <summary>
        /// On .NET Framework this attribute lets the empty catch also catch corrupted-state
        /// exceptions from the native shell calls. Any failure returns null, which gives an empty
        /// image slot.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private static BitmapSource? GetThumbnail(string filePath)
        {
            try
            {
                using var shellObject = ShellObjectExtensions.CreateShellObjectFromPath(filePath);
                shellObject.Thumbnail.FormatOption = ShellThumbnailFormatOption.Default;
                return shellObject.Thumbnail.MediumBitmapSource;
            }
            catch
            {
            }

            return null;
        }

        const int ThumbnailSum = 3;
        const int ThumbnailWith = 126;
        const int ThumbnailOutterWith = ThumbnailWith;
        const int ThumbnailOutterHeight = ThumbnailWith + 10;
        const int ThumbnailMargin = 15;
        /// <summary>
        /// These are the standard Win32 values: the GetWindowLong index for extended styles, and
        /// the layered and mouse-transparent extended style flags.
        /// </summary>
        const int GWL_EXSTYLE = -20;
        const int WS_EX_LAYERED = 0x80000;
        const int WS_EX_TRANSPARENT = 0x20;
        const int AnimationOffset = 100;
        const int AnimationMilliseconds = 150;
        /// <summary>
        /// These are set once in the constructor and used only while CreateThumbnail builds the
        /// content.
        /// </summary>
        private readonly Brush? _backgroundBrush;
        private readonly Brush? _textBackgroundBrush;
    }
}
