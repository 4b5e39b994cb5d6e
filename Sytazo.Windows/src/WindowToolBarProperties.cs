using System;
using System.Windows;
using System.Windows.Controls;

namespace Sytazo.Windows
{
    /// <summary>
    /// Put into a window's content. While Thumbnail is set, it stands for the window, put away, in a small bar at
    /// the bottom left of the screen; clicking it raises Click, and unless a handler sets Handled the window comes
    /// back.
    /// </summary>
    public class WindowToolBarProperties : FrameworkElement
    {
        private object _thumbnail;

        private Window _bar;

        public WindowToolBarProperties()
        {
            Unloaded += (sender, args) => CloseBar();
        }

        public event EventHandler<WindowToolBarClickEventArgs> Click;

        public object Thumbnail
        {
            get { return _thumbnail; }
            set
            {
                CloseBar();
                _thumbnail = value;
                if (value == null)
                {
                    return;
                }

                var button = new Button { Content = value };
                button.Click += (sender, args) => OnBarClick();
                _bar = new Window
                {
                    Content = button, WindowStyle = WindowStyle.None, ResizeMode = ResizeMode.NoResize, Topmost = true,
                    SizeToContent = SizeToContent.WidthAndHeight, Left = SystemParameters.WorkArea.Left
                };
                _bar.Loaded += (sender, args) => _bar.Top = SystemParameters.WorkArea.Bottom - _bar.ActualHeight;
                _bar.Show();
            }
        }

        private void OnBarClick()
        {
            Thumbnail = null;
            var args = new WindowToolBarClickEventArgs();
            Click?.Invoke(this, args);
            Window window = Window.GetWindow(this);
            if (!args.Handled && window != null)
            {
                window.Visibility = Visibility.Visible;
                window.WindowState = WindowState.Normal;
                window.Activate();
            }
        }

        private void CloseBar()
        {
            _bar?.Close();
            _bar = null;
        }
    }

    /// <summary>
    /// Raised when the bar entry of a put-away window is clicked. Handled tells that the handler brought the window
    /// back itself.
    /// </summary>
    public class WindowToolBarClickEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }
}
