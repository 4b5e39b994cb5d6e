/*
 * Shows a progress bar that does not track any real progress. On load, it animates repeatedly
 * toward Maximum in ever-smaller steps that never reach it. The first close attempt is cancelled
 * and replaced by a 0.35-second fill to Maximum. When that fill completes, Close is called again,
 * and this time it goes through because _canClose is already set.
 */
namespace Sytazo.Office.OfficeShow.Views
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Media.Animation;

    /// <summary>
    /// FileOpenProgressWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FileOpenProgressWindow : Window
    {
        /// <summary>
        /// The step counter for the creeping animation, starting at 1 and increased after each
        /// 0.7-second step.
        /// </summary>
        private int _level = 1;

        /// <summary>
        /// This stays false until the first Closing event. Setting it both lets the second Close
        /// through and stops the creeping loop.
        /// </summary>
        private bool _canClose;

        public FileOpenProgressWindow()
        {
            InitializeComponent();
            Loaded += FileOpenProgressWindow_Loaded;
            // 添加关闭事件，完成关闭过程中的动画
            Closing += FileOpenProgressWindow_Closing;
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
        }

        /// <summary>禁止窗口获取焦点</summary>
        private void SetWindowNoActivated(IntPtr pHandle)
        {
            // These are the Win32 GWL_EXSTYLE index and the WS_EX_NOACTIVATE flag. The flag is
            // ORed into the current extended style, so the other style bits are kept.
            const int GwlExStyle = -20;
            const int WsExNoActivate = 0x08000000;
            Windows.Native.Win32.SetWindowLong(pHandle, GwlExStyle, Windows.Native.Win32.GetWindowLong(pHandle, GwlExStyle) | WsExNoActivate);
        }

        private void FileOpenProgressWindow_Closing(object sender, CancelEventArgs e)
        {
            // On the first close attempt the close is cancelled and the fill animation is started.
            // When that animation completes, Close runs again and this branch is skipped.
            if (!_canClose)
            {
                _canClose = true;
                e.Cancel = true;

                DoubleAnimation completeAnim = new DoubleAnimation { Duration = TimeSpan.FromSeconds(0.35), To = OpenFileProgressBar.Maximum };
                completeAnim.Completed += (obj, args) => Close();
                OpenFileProgressBar.BeginAnimation(System.Windows.Controls.Primitives.RangeBase.ValueProperty, completeAnim);
            }
        }

        private void FileOpenProgressWindow_Loaded(object sender, RoutedEventArgs e)
        {
            AnimateProgressBar();
        }

        private void AnimateProgressBar()
        {
            // Topmost is set again on every step, before the close check.
            Topmost = true;
            // Once closing has begun, no new step is started, so the fill animation is not
            // replaced.
            if (_canClose)
            {
                return;
            }

            const int halfTime = 2;
            // The fraction is 1 - 2/(level + 2). Level 1 gives about 0.33, level 2 gives 0.5,
            // level 3 gives 0.6 and level 8 gives 0.8, so the bar approaches Maximum without ever
            // reaching it.
            double precent = 1 - (halfTime / ((double)_level + halfTime));
            DoubleAnimation anim = new DoubleAnimation { Duration = TimeSpan.FromSeconds(0.7), To = precent * OpenFileProgressBar.Maximum };
            anim.Completed += (sender, e) =>
                              {
                                  _level++;
                                  AnimateProgressBar();
                              };
            OpenFileProgressBar.BeginAnimation(System.Windows.Controls.Primitives.RangeBase.ValueProperty, anim);
        }
    }
}
