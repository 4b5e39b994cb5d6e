/*
 * Drives a progress window whose bar is simulated rather than measured. When the window loads, a
 * background worker reports 1 to 90 in 30 ms steps. It then waits for the static SwitchOn flag
 * before reporting 100, and completion of the worker closes the window. Each report updates the
 * bound value, the percent text and the text colour through change notification. The cancel
 * command requests cancellation, closes the window and then calls CancelProgressWindowHandler if
 * one is set.
 */
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Office.OfficeShow.Views;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

namespace Sytazo.Office.OfficeShow.ViewModel
{
    class OfficeOpenProgressViewModel : NotificationObject
    {
        /// <summary>
        /// Static, so one assignment affects every instance's worker; once true, it ends both the
        /// 90-step loop and the wait loop.
        /// </summary>
        public static bool SwitchOn { get; set; }

        private double _progressValue = 0;
       

        private string _progressWinTitle = "";
        private string _progressValueText = "";
        private Brush _progressValueTextColor = new SolidColorBrush(Colors.White);

        public BackgroundWorker SimulationBgWorker;

        private readonly FileOpenProgressWindow _fileOpenProgressWindow;

        public CancelProgressWindowHandler CancelProgressWindowHandler;

        // 进度条值
        public double ProgressValue
        {
            get { return _progressValue; }
            set
            {
                _progressValue = value;
                RaisePropertyChanged("ProgressValue");
            }
        }

        // 进度条窗口标题
        public string ProgressWinTitle
        {
            get { return _progressWinTitle; }
            set
            {
                _progressWinTitle = value;
                RaisePropertyChanged("ProgressWinTitle");
            }
        }

        // 进度条值文本
        public string ProgressValueText
        {
            get { return _progressValueText; }
            set
            {
                _progressValueText = value;
                RaisePropertyChanged("ProgressValueText");
            }
        }

        // 进度条值的文本颜色
        public Brush ProgressValueTextColor
        {
            get { return _progressValueTextColor; }
            set
            {
                _progressValueTextColor = value;
                RaisePropertyChanged("ProgressValueTextColor");
            }
        }

        // 取消按钮命令
        public ICommand CancelOpenFileCmd { get; private set; }

        public OfficeOpenProgressViewModel(FileOpenProgressWindow progressWindow)
        {
            progressWindow.Loaded += FileOpenProgressWindow_Loaded;
            _fileOpenProgressWindow = progressWindow;
            // Progress is reported from DoWork, and the worker raises ProgressChanged on the
            // thread that called RunWorkerAsync, here the UI thread, so its handler can set the
            // bound properties.
            SimulationBgWorker = new BackgroundWorker {WorkerReportsProgress = true, WorkerSupportsCancellation = true};
            SimulationBgWorker.DoWork += _simulationBgWorker_DoWork;
            SimulationBgWorker.ProgressChanged += _simulationBgWorker_ProgressChanged;
            SimulationBgWorker.RunWorkerCompleted += _simulationBgWorker_RunWorkerCompleted; ;
            CancelOpenFileCmd = new DelegateCommand(CancelOpenFileOpr);
        }

        private void FileOpenProgressWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ProgressValueText = "0%";
            // Starting here rather than in the constructor means the simulation begins only once
            // the window has loaded.
            SimulationBgWorker.RunWorkerAsync();
        }

        private void _simulationBgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _fileOpenProgressWindow.Close();
        }


        void _simulationBgWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            ProgressValue = e.ProgressPercentage;
            ProgressValueText = e.ProgressPercentage + "%";
            // The text turns black only on a report of exactly 50, and nothing sets it back to
            // white. If SwitchOn stops the loop before 50, the bar jumps to 100 and the text stays
            // white.
            if (e.ProgressPercentage == 50)
            {
                ProgressValueTextColor = new SolidColorBrush(Colors.Black);
            }
        }

        void _simulationBgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Reports i + 1, so the percentages run 1 to 90 over about 2.7 seconds (90 × 30 ms)
            // unless SwitchOn is set first.
            for (var i = 0; i < 90; i++)
            {
                if (SwitchOn)
                {
                    break;
                }
                Thread.Sleep(30);
                SimulationBgWorker.ReportProgress(i + 1);
            }
            // Holds the bar at 90 until SwitchOn becomes true, then reports 100 as DoWork returns.
            while (true)
            {
                if (SwitchOn == true) break;
            }
            SimulationBgWorker.ReportProgress(100);
        }

        void CancelOpenFileOpr()
        {
            // CancelAsync is called only while the worker runs; the window closes either way, and
            // the handler runs after the close.
            if (SimulationBgWorker.IsBusy)
            {
                SimulationBgWorker.CancelAsync();
            }
            _fileOpenProgressWindow.Close();
            if (CancelProgressWindowHandler != null)
            {
                CancelProgressWindowHandler.Invoke();
            }
        }
    }
}
