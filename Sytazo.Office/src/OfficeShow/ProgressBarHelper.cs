/*
 * Shows a file-open progress window on its own STA background thread, which runs its own
 * dispatcher loop, so the window keeps animating while the application's UI thread is busy. The
 * parent window and the error callback are kept in static fields between ShowFileOpenProgressBar
 * and the new thread, so a later call replaces them. When the view model's cancel handler runs, it
 * closes the parent window on the application dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Threading;

using Sytazo.IO;
using Sytazo.Office.OfficeShow.ViewModel;
using Sytazo.Office.OfficeShow.Views;

namespace Sytazo.Office.OfficeShow
{
    /// <summary>
    /// 文件打开进度条工具类
    /// </summary>
    class ProgressBarHelper
    {
        private static Window _parentWindow;

        private static Action<Exception> _onError;

        /// <summary>
        /// 显示文件打开进度条
        /// </summary>
        /// <param name="onError">调用线程向UI线程报错</param>
        public static void ShowFileOpenProgressBar(Window parentWindow, Action<Exception> onError)
        {
            _onError = onError;
            _parentWindow = parentWindow;
            // The flag is reset on the calling thread before the new thread builds the view model.
            OfficeOpenProgressViewModel.SwitchOn = false;
            System.Threading.Thread t = new System.Threading.Thread(OpenProgressBarInner);
            // WPF windows must be created on an STA thread.
            t.SetApartmentState(System.Threading.ApartmentState.STA);
            // As a background thread, it does not keep the process alive once the foreground
            // threads end.
            t.IsBackground = true;
            t.Start();
        }

        private static void OpenProgressBarInner()
        {
            try
            {
                FileOpenProgressWindow window = new FileOpenProgressWindow();
                OfficeOpenProgressViewModel viewModel = new OfficeOpenProgressViewModel(window);
                viewModel.CancelProgressWindowHandler = CancelFileOpen;
                window.DataContext = viewModel;
                // Closing the window shuts down this thread's dispatcher, which returns
                // Dispatcher.Run and lets the thread end.
                window.Closed += (s, e) => window.Dispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
                window.Show();
                Dispatcher.Run();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                // The callback runs on the progress thread, not the UI thread.
                _onError(ex);
            }
        }

        private static void CancelFileOpen()
        {
            if (Application.Current.Dispatcher != null)
            {
                // _parentWindow belongs to the application's UI thread, so it is closed through
                // Invoke, which blocks the progress thread until the close completes.
                Application.Current.Dispatcher.Invoke(()=> { _parentWindow.Close(); }); 
            }
        }
    }
}
