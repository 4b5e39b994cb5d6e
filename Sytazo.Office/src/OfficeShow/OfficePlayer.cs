/*
 * Opens an Office document in two windows and reports the outcome as an OfficePlayResult.
 * OpenOfficeShow first checks the preconditions in CanImportOffice. It then builds an
 * OfficeViewMainWin owned by the application's main window and an OperateView whose view model
 * drives the document. Next it wires the arrow and page keys, keeps minimizing in step with the
 * main window, and forwards the view model's save, slide and close events to this object's public
 * events. Any exception is logged and mapped to a result code, and HandleException closes
 * whichever of the two windows exist.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Sytazo.IO;
using Sytazo.Office.OfficeShow.Mode;
using Sytazo.Office.OfficeShow.ViewModel;
using Sytazo.Office.OfficeShow.Views;
using Sytazo.Office.Util;

namespace Sytazo.Office.OfficeShow
{
    /// <summary>
    /// Office文档播放入口
    /// </summary>
    public class OfficePlayer
    {
        /// <summary>
        /// The operating window created in OpenOfficeShow. It is also read by
        /// MainWindowOnStateChanged and by the exception path, and it is still null if an exception
        /// occurs before it is assigned.
        /// </summary>
        private OperateView _oprViews;

        public Action<Control> OnOfficeViewMainWinMinimized;

        public OfficeViewMainWin OfficeViewMainWindow { get; set; }

        public static bool IsHorizontallyInversed { get; set; }

        public event Action OnSavingOfficeDocument;

        public event Action OnSavedOfficeDocument;

        public event Action<PptSlideChangedEventArgs> OnPptSlideChanged;

        public event Action<OfficeClosedEventArgs> OnOfficeClosed;

        /// <summary>
        /// 打开Office文档并显示
        /// </summary>
        public OfficePlayResult OpenOfficeShow(string path, string id, string tempFolder)
        {
            // Every non-Success result is returned before any window is created and before
            // ForceKillOfficeDocument runs.
            OfficePlayResult importResult = CanImportOffice(path);
            if (importResult != OfficePlayResult.Success)
            {
                return importResult;
            }

            // This call sits outside the try block, so an exception from it reaches the caller
            // instead of being mapped to a result code.
            OfficeDocumentHelper.ForceKillOfficeDocument(path);
            OfficePlayResult result = OfficePlayResult.Success;
            try
            {
                OfficeDocumentHelper.RegisteDsoframer();
                // The main window is captured once, so the Closed handler below unsubscribes from
                // and reactivates the same window that was current when the document was opened.
                Window mainWindow = Application.Current.MainWindow;
                OfficeViewMainWindow = new OfficeViewMainWin { Owner = Application.Current.MainWindow };
                OperatingViewModel operateViewModel = new OperatingViewModel(OfficeViewMainWindow, tempFolder);
                operateViewModel.OnSavingOfficeDocument += OperateViewModelOnOnSavingOfficeDocument;
                operateViewModel.OnSavedOfficeDocument += OperateViewModelOnOnSavedOfficeDocument;
                // When the Office window closes, the minimize-sync handler is removed. Topmost is
                // then set to true around Activate and put back afterwards, which brings the main
                // window to the front without leaving it permanently topmost.
                OfficeViewMainWindow.Closed += (sender, args) =>
                                               {
                                                   if (mainWindow != null)
                                                   {
                                                       mainWindow.StateChanged -= MainWindowOnStateChanged;
                                                       bool topmost = mainWindow.Topmost;
                                                       mainWindow.Topmost = true;
                                                       mainWindow.Activate();
                                                       mainWindow.Topmost = topmost;
                                                   }
                                               };
                OfficeViewMainWindow.Show();

                // OperateView is shown before its Owner is set.
                _oprViews = new OperateView { DataContext = operateViewModel };
                _oprViews.Show();
                _oprViews.Owner = OfficeViewMainWindow;
                // Any restore to Normal is turned straight back into Maximized, so this window is
                // only ever maximized or minimized.
                _oprViews.StateChanged += (sender, args) =>
                                          {
                                              if (_oprViews.WindowState == WindowState.Normal)
                                              {
                                                  _oprViews.WindowState = WindowState.Maximized;
                                              }
                                          };
                // This is subscribed only after _oprViews exists, because the handler uses that
                // field.
                Application.Current.MainWindow.StateChanged += MainWindowOnStateChanged;
                // PageUp and Up move to the previous slide, and PageDown and Down move to the next
                // one. Other keys pass through untouched.
                _oprViews.PreviewKeyDown += (sender, args) =>
                                            {
                                                switch (args.Key)
                                                {
                                                    case Key.PageUp:
                                                    case Key.Up:
                                                        operateViewModel.PptPrePageOpr();
                                                        break;
                                                    case Key.PageDown:
                                                    case Key.Down:
                                                        operateViewModel.PptNextPageOpr();
                                                        break;
                                                }
                                            };

                OfficeDocumentType documentType = OfficeDocumentHelper.GetOfficeFileType(path);
                // Only InitThumbnailFailed is checked here. When it occurs, both windows are
                // closed, but the version and the event wiring below still run and that code is
                // returned. Any other result from OpenOfficeDocument leaves result as Success.
                if (operateViewModel.OpenOfficeDocument(path, documentType) == OfficePlayResult.InitThumbnailFailed)
                {
                    if (OfficeViewMainWindow != null)
                    {
                        OfficeViewMainWindow.Close();
                    }

                    _oprViews.Close();
                    result = OfficePlayResult.InitThumbnailFailed;
                }

                string officeVersion;
                // The boolean return value is ignored. When no Office is found, officeVersion is
                // the empty string. An exception thrown here falls into the catch blocks below.
                OfficeVerification.IsInstall(out officeVersion);
                operateViewModel.OfficeOperater.OfficeVersion = officeVersion;
                // Each slide change is forwarded with the id passed to OpenOfficeShow, so
                // subscribers can tell which opened document changed slides.
                operateViewModel.OfficeOperater.OnPptSlideChanged += (sender, e) =>
                    RaisePptSlideChanged(new PptSlideChangedEventArgs(e.SlideIndex) { Id = id });
                operateViewModel.OfficeOperater.OnOfficeClosed += (sender, e) => RaiseOfficeClosed(e.FilePath);
                return result;
            }
            catch (OutOfMemoryException ex)
            {
                // Exceptions map to results as follows: out of memory gives ImportXlsError, a COM
                // failure gives Error, and argument, not-implemented, file-not-found and any other
                // exception give OfficeNotInstall.
                HandleException(ex, _oprViews);
                return OfficePlayResult.ImportXlsError;
            }
            catch (ArgumentException ex)
            {
                HandleException(ex, _oprViews);
                return OfficePlayResult.OfficeNotInstall;
            }
            catch (NotImplementedException ex)
            {
                HandleException(ex, _oprViews);
                return OfficePlayResult.OfficeNotInstall;
            }
            catch (FileNotFoundException ex)
            {
                HandleException(ex, _oprViews);
                return OfficePlayResult.OfficeNotInstall;
            }
            catch (COMException ex)
            {
                HandleException(ex, _oprViews);
                return OfficePlayResult.Error;
            }
            catch (Exception ex)
            {
                HandleException(ex, _oprViews);
                return OfficePlayResult.OfficeNotInstall;
            }
        }

        /// <summary>
        /// Minimizing the application's main window minimizes the Office window and also minimizes
        /// and collapses the operating window. For any other state, the operating window is
        /// maximized and made visible again only when the Office window reports IsOfficeMaxmize.
        /// </summary>
        private void MainWindowOnStateChanged(object sender, EventArgs eventArgs)
        {
            if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
            {
                if (OfficeViewMainWindow != null)
                {
                    OfficeViewMainWindow.WindowState = WindowState.Minimized;
                }

                if (_oprViews != null)
                {
                    _oprViews.WindowState = WindowState.Minimized;
                    _oprViews.Visibility = Visibility.Collapsed;
                }
            }
            else if (OfficeViewMainWindow != null && OfficeViewMainWindow.IsOfficeMaxmize)
            {
                _oprViews.WindowState = WindowState.Maximized;
                _oprViews.Visibility = Visibility.Visible;
            }
        }

        private void HandleException(Exception ex, OperateView oprViews)
        {
            // Closing is wrapped in its own try, so a failure while closing is logged and the
            // caller's catch block still returns its mapped result.
            try
            {
                Log.Error(ex);
                if (OfficeViewMainWindow != null)
                {
                    OfficeViewMainWindow.Close();
                }

                if (oprViews != null)
                {
                    oprViews.Close();
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        /// <summary>
        /// Forwards the view model's saved notification to OnSavedOfficeDocument. Nothing happens
        /// without a subscriber.
        /// </summary>
        private void OperateViewModelOnOnSavedOfficeDocument()
        {
            if (OnSavedOfficeDocument != null)
            {
                OnSavedOfficeDocument();
            }
        }

        /// <summary>
        /// Forwards the view model's saving notification to OnSavingOfficeDocument. Nothing happens
        /// without a subscriber.
        /// </summary>
        private void OperateViewModelOnOnSavingOfficeDocument()
        {
            if (OnSavingOfficeDocument != null)
            {
                OnSavingOfficeDocument();
            }
        }

        /// <summary>
        /// The checks run in order: the document count allowed for the file's extension, then an
        /// installed Office, then an installed WPS presentation program. The first failing check
        /// decides the result, and any exception gives Error. For example, a count rejection
        /// returns DocumentOverCount before the registry is read.
        /// </summary>
        private OfficePlayResult CanImportOffice(string path)
        {
            try
            {
                if (!OfficeDocumentHelper.IsDocumentCountAllowed(Path.GetExtension(path)))
                {
                    return OfficePlayResult.DocumentOverCount;
                }

                string version;
                // The label "office 365" is what GetOfficePath reports from its last fallback,
                // including when every probe fails, so that label counts as not installed.
                if (!OfficeVerification.IsInstall(out version) || version.Equals("office 365"))
                {
                    Log.Error("注册表中未检测到Office");
                    return OfficePlayResult.OfficeNotInstall;
                }

                if (OfficeVerification.IsInstallWpsPpt())
                {
                    return OfficePlayResult.IsInstallWps;
                }

                return OfficePlayResult.Success;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return OfficePlayResult.Error;
            }
        }

        internal void RaisePptSlideChanged(PptSlideChangedEventArgs args)
        {
            // The delegate is copied to a local first, so an unsubscribe between the null check
            // and the call cannot leave a null to invoke.
            Action<PptSlideChangedEventArgs> handler = OnPptSlideChanged;
            if (handler != null)
            {
                handler(args);
            }
        }

        internal void RaiseOfficeClosed(string filePath)
        {
            // The event arguments are created only when a handler is attached.
            Action<OfficeClosedEventArgs> handler = OnOfficeClosed;
            if (handler != null)
            {
                handler(new OfficeClosedEventArgs(filePath));
            }
        }
    }

    /// <summary>
    /// PPT翻页事件参数
    /// </summary>
    public class PptSlideChangedEventArgs : EventArgs
    {
        public PptSlideChangedEventArgs(int slideIndex)
        {
            // SlideIndex is fixed here and has a private setter. Id is supplied afterwards through
            // an object initializer in OpenOfficeShow.
            SlideIndex = slideIndex;
        }

        public int SlideIndex { get; private set; }

        public string Id { get; set; }
    }

    /// <summary>
    /// Office关闭事件参数
    /// </summary>
    public class OfficeClosedEventArgs : EventArgs
    {
        public OfficeClosedEventArgs(string filePath)
        {
            // The path comes from the operater's close event and is passed on unchanged.
            FilePath = filePath;
        }

        public string FilePath { get; private set; }
    }
}
