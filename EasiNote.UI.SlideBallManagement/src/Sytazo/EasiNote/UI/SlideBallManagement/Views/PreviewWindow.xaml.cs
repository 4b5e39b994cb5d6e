/*
 * Preview window that lets mouse input pass through to windows beneath it and hides only after a
 * storyboard finishes.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using Sytazo.Windows;
using Win32 = Sytazo.Windows.Native.Win32;

namespace Sytazo.EasiNote.UI.SlideBallManagement.Views
{
    /// <summary>
    /// 预览窗口
    /// </summary>
    public partial class PreviewWindow : Window
    {
        public PreviewWindow()
        {
            this.InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The HWND exists only from OnSourceInitialized on, so the extended style is set here.
            var source = (HwndSource)PresentationSource.FromVisual(this);
            if (source != null)
            {
                IntPtr handle = source.Handle;
                int exStyle = Win32.GetWindowLong(handle, Win32.GWL_EXSTYLE);
                Win32.SetWindowLong(handle, Win32.GWL_EXSTYLE, exStyle | Win32.WS_EX_LAYERED | Win32.WS_EX_TRANSPARENT);
            }
        }

        /// <summary>
        /// Hides Window.Hide only for calls made through a PreviewWindow reference; a call through
        /// a Window reference hides at once.
        /// </summary>
        public new void Hide()
        {
            ((Storyboard)this.FindResource("HideStoryboard")).Begin();
        }

        private void HideStoryboard_OnCompleted(object sender, EventArgs e)
        {
            // base.Hide does the real hiding that the new Hide defers.
            base.Hide();
        }
    }
}
