/*
 * Opens a document for the note app. PowerPoint decks (.ppt or .pptx, any case) are launched
 * through the shell after making sure a PPTService process is running. Every other file goes to a
 * new OfficePlayer, and its result is turned into a localized message box. Slide-change and close
 * notifications from that player are relayed through this service's own events, and its save
 * notifications show and close the on-screen keyboard. Error prompts are queued through
 * DispatcherTask, and the PromptShowed flag drops a prompt requested while another is being shown.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using Sytazo.EasiNote.Foundation.Extensions;
using Sytazo.EasiNote.Foundation.Services;
using Sytazo.IO;
using Sytazo.Office.Interfaces;
using Sytazo.Office.OfficeShow;
using Sytazo.Office.OfficeShow.Mode;
using Sytazo.Office.Util;
using Sytazo.Windows;
using Sytazo.Windows.Threading;
using Sytazo.EasiNote.Controls;

namespace Sytazo.EasiNote.Office
{
    /// <summary>
    /// Exported through MEF under the IOfficeDocumentService contract, so it can be imported by
    /// that contract.
    /// </summary>
    [Export(typeof(IOfficeDocumentService))]
    public class OfficeDocumentService : IOfficeDocumentService
    {
        /// <summary>
        /// Read when a prompt is requested and set only while the dispatched dialog call runs; see
        /// the three-argument ShowMessage.
        /// </summary>
        private bool PromptShowed = false;//是否已经显示提示信息框
        public event Action<PptSlideChangedEventArgs> OnPptSlideChanged;
        public event Action<OfficeClosedEventArgs> OnPptClosed;
        /// <summary>
        /// Returns true once the file is handed off. For decks that means Process.Start did not
        /// throw; for other files, only when the player reports Success. id goes to the player
        /// only.
        /// </summary>
        public bool OpenOffice(string filePath, string id = "")
        {
            var fileExtension = Path.GetExtension(filePath);
            // The comparison ignores case: 'Lesson.PPTX' gives '.PPTX', which lowers to '.pptx'
            // and takes this branch. A path without an extension gives an empty string and falls
            // through to the player.
            if (fileExtension != null && (fileExtension.ToLower().Equals(".ppt") || fileExtension.ToLower().Equals(".pptx")))
            {
                // Any exception from the service check or from Process.Start is logged and becomes
                // false; no message box is shown for decks.
                try
                {
                    //检测PPT服务程序是否运行，没有运行起来相应的PPT不会启动
                    CheckPptService();
                    // Opens the deck through its shell association. A null result means the file
                    // was handed to an already running instance, which is not a failure.
                    Process.Start(filePath);
                }
                catch (Exception exception)
                {
                    Log.Error(exception);
                    return false;
                }
                return true;
            }
            // Every non-deck path ends up here, and id is used only on this route.
            return this.OpenExcelAndWord(filePath,id);
        }

        //检测PPTService程序是否正常运行
        private static void CheckPptService()
        {
            // Returns at once when a process named PPTService already exists. Otherwise it reads
            // the ExePath value under this HKLM key and starts that executable if the file is
            // there.
            const string subKey = @"SOFTWARE\Velsatec\PPTService";
            if (Process.GetProcessesByName("PPTService").Any())
                return;

            string pptSrvStartPath = string.Empty;
            using var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subKey);
            // When Registry.LocalMachine cannot open the key, the value is read through
            // Utility.Get64BitRegistryKey instead. A missing or empty value leaves the path empty,
            // and nothing is started.
            if (key == null)
            {
                string pptSrvPathBy64Key = Utility.Get64BitRegistryKey("HKEY_LOCAL_MACHINE", subKey, "ExePath");
                if (!string.IsNullOrEmpty(pptSrvPathBy64Key))
                {
                    pptSrvStartPath = pptSrvPathBy64Key;
                }
            }
            else
            {
                object pptSrvPath = key.GetValue("ExePath");
                if (pptSrvPath != null)
                {
                    pptSrvStartPath = pptSrvPath.ToString();
                }
            }
            if (string.IsNullOrEmpty(pptSrvStartPath))
                return;
            // A configured path that does not exist is only logged, so the deck is still opened
            // afterwards.
            if (File.Exists(pptSrvStartPath))
                Process.Start(pptSrvStartPath);
            else
                Log.Error(pptSrvStartPath + "        不存在");
        }

        /// <summary>
        /// Creates a new OfficePlayer for each call and returns true only for
        /// OfficePlayResult.Success. The failure results listed below each map to a localized
        /// prompt, while any unlisted result shows nothing.
        /// </summary>
        private bool OpenExcelAndWord(string filePath, string id)
        {
            var officePlayer = new OfficePlayer();

            // Keeps the static OfficePlayer.IsHorizontallyInversed in step with the tool container
            // whenever its inversion changes.
            ServiceManager.ToolContainerService.InversionChanged += (s, e) =>
            {
                OfficePlayer.IsHorizontallyInversed = ServiceManager.ToolContainerService.IsHorizontallyInversed;
            };

            // The on-screen keyboard is shown when the player starts saving a document and closed
            // when saving ends.
            officePlayer.OnSavingOfficeDocument += ScreenKeyboard.Show;
            officePlayer.OnSavedOfficeDocument += ScreenKeyboard.Close;
            // Player notifications are forwarded to this service's public events through the two
            // relay methods at the end of the class.
            officePlayer.OnPptSlideChanged += OfficePlayerOnOnPptSlideChanged;
            officePlayer.OnOfficeClosed += OfficePlayerOnOnPptClosed;

            var operateResult = officePlayer.OpenOfficeShow(filePath, id, ServiceManager.AppPathService.TempFolder);
            switch (operateResult)
            {
                // WPS detection and an Office 2003 failure share one message.
                case OfficePlayResult.IsInstallWps:
                case OfficePlayResult.FailOffice2003:
                    ShowMessage(Lang.Get("OpenOfficeFileErrorWithWPS"), Lang.Get("OpenFileErrorTitle"), MessageBoxButton.OK);
                    break;
                case OfficePlayResult.OfficeNotInstall:
                case OfficePlayResult.None:
                    ShowMessage(Lang.Get("OpenOfficeFileError"), Lang.Get("OpenFileErrorTitle"), MessageBoxButton.OK);
                    break;
                // The warning text is formatted with the file type that OfficeDocumentHelper
                // reports for the path.
                case OfficePlayResult.NonMatching:
                    ShowMessage(string.Format(Lang.Get("ImportOfficeFileWarn"), OfficeDocumentHelper.GetOfficeFileType((filePath))), Lang.Get("Warn_Title"), MessageBoxButton.OK);
                    break;
                case OfficePlayResult.Error:
                case OfficePlayResult.OfficeUnknownError:
                    ShowMessage(string.Format(Lang.Get("ImportOfficeUnknownError"), Path.GetExtension(filePath)), Lang.Get("OpenFileErrorTitle"), MessageBoxButton.OK);
                    break;
                case OfficePlayResult.ImportXlsError:
                    ShowMessage(string.Format(Lang.Get("ImportXlsError"), Path.GetExtension(filePath)), Lang.Get("OpenFileErrorTitle"), MessageBoxButton.OK);
                    break;
                case OfficePlayResult.InitThumbnailFailed:
                    ShowMessage(string.Format(Lang.Get("InitThumbnailFailed"), Path.GetExtension(filePath)), Lang.Get("OpenFileErrorTitle"), MessageBoxButton.OK);
                    break;
                // Success and any other result reach this branch and show no message.
                default:;
                    break;
            }

            return operateResult == OfficePlayResult.Success;
        }

        /// <summary>
        /// Unlike the overload below, this one does not consult PromptShowed and shows the text
        /// without a caption or buttons.
        /// </summary>
        private void ShowMessage(string text)
        {
            DispatcherTask.Start(1d,
                new Action(
                    () => DialogService.Current.Show(text)
                    ));
        }
        /// <summary>
        /// A request is dropped when PromptShowed is already true at the moment of the call. The
        /// flag is set only inside the dispatched action, around DialogService.Current.Show, so the
        /// check happens at request time and not when the action runs.
        /// </summary>
        private void ShowMessage(string text, string caption, MessageBoxButton button)
        {
            if (!PromptShowed)
            {
                DispatcherTask.Start(1d, new Action(() =>
                {
                    PromptShowed = true;
                    DialogService.Current.Show(text, caption, button);
                    PromptShowed = false;
                }));
            }
        }
        /// <summary>
        /// 关闭ppt时的通知
        /// </summary>
        /// <param name="pptClosedEventArgs"></param>
        void OfficePlayerOnOnPptClosed(OfficeClosedEventArgs pptClosedEventArgs)
        {
            // Nothing is raised when no handler is attached to OnPptClosed.
            if (OnPptClosed == null) return;
            OnPptClosed(pptClosedEventArgs);
        }

        /// <summary>
        /// 当前ppt中的Slide发生变化时的通知
        /// </summary>
        /// <param name="pptSlideChangedEventArgs"></param>
        void OfficePlayerOnOnPptSlideChanged(PptSlideChangedEventArgs pptSlideChangedEventArgs)
        {
            if (OnPptSlideChanged == null) return;
            OnPptSlideChanged(pptSlideChangedEventArgs);
        }
    }
}
