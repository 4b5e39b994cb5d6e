/*
 * Keeps the Office display window maximized. Whenever the window is restored to Normal, it is set
 * back to Maximized, and then activation and focus are requested later through DispatcherTask.
 * IsOfficeMaxmize, which defaults to true, is the flag OfficePlayer reads to decide whether to
 * bring the operating window back after the main window leaves the minimized state.
 */
using System;
using System.Windows;

namespace Sytazo.Office.OfficeShow.Views
{
    using Windows.Threading;
    using Sytazo.Windows;
    using System.Windows.Threading;

    /// <summary>
    /// Interaction logic for OfficeViewMainWin.xaml
    /// </summary>
    public partial class OfficeViewMainWin : Window
    {
        private bool _isOfficeMaxmize = true;

        /// <summary>
        /// 构造函数
        /// </summary>
        public OfficeViewMainWin()
        {
            InitializeComponent();
            this.StateChanged += this.OfficeViewMainWin_StateChanged;
        }

        /// <summary>
        /// 是否以满屏状态打开PPT
        /// </summary>
        public bool IsOfficeMaxmize
        {
            get
            {
                return _isOfficeMaxmize;
            }

            set
            {
                this._isOfficeMaxmize = value;
            }
        }

        #region function

        private void OfficeViewMainWin_StateChanged(object sender, EventArgs e)
        {
            // Minimized and Maximized are left alone. Only Normal is turned back into Maximized.
            if (this.WindowState == WindowState.Normal)
            {
                this.WindowState = WindowState.Maximized;

                // Activate and Focus are deferred through DispatcherTask instead of being called
                // inside the StateChanged handler.
                DispatcherTask.Start(1, () =>
                {
                    Activate();

                    Focus();
                });
            }

        }
        #endregion
    }
}
