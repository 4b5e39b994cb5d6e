using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Animation;

namespace Sytazo.Windows.Behaviors
{
    /// <summary>
    /// The small window that follows the pointer while an item is dragged. The drop target takes it from the drag
    /// data (DragDropExtension.GetThumbnail) and disposes it: it then closes, fading if ClosingAnimationType says
    /// so, and OnDisposed reports where it was.
    /// </summary>
    public class DragDropWindow : Window, IDisposable
    {
        /// <param name="content">What the window shows.</param>
        /// <param name="isHitTestVisible">False lets the pointer, and so the drop, pass through the window to what
        /// lies under it.</param>
        public DragDropWindow(object content, bool isHitTestVisible)
        {
            Content = content;
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            Background = null;
            Topmost = true;
            ShowInTaskbar = false;
            ShowActivated = false;
            SizeToContent = SizeToContent.WidthAndHeight;
            IsHitTestVisible = isHitTestVisible;
            if (!isHitTestVisible)
            {
                SourceInitialized += (sender, args) =>
                {
                    IntPtr handle = new WindowInteropHelper(this).Handle;
                    Native.Win32.SetWindowLong(handle, Native.Win32.GWL_EXSTYLE,
                        Native.Win32.GetWindowLong(handle, Native.Win32.GWL_EXSTYLE) | Native.Win32.WS_EX_LAYERED | Native.Win32.WS_EX_TRANSPARENT);
                };
            }
        }

        public AnimationType ClosingAnimationType { get; set; }

        public bool IsDisposed { get; private set; }

        public event Action<Rect> OnDisposed;

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            IsDisposed = true;
            if (ClosingAnimationType == AnimationType.Fade)
            {
                var fade = new DoubleAnimation(0, TimeSpan.FromSeconds(0.3));
                fade.Completed += (sender, args) => CloseAndReport();
                BeginAnimation(OpacityProperty, fade);
            }
            else
            {
                CloseAndReport();
            }
        }

        private void CloseAndReport()
        {
            var bounds = new Rect(Left, Top, ActualWidth, ActualHeight);
            Close();
            OnDisposed?.Invoke(bounds);
        }
    }
}
