/*
 * Tracks an external pen's connection and live button state for the whole application. The
 * connection comes from an INI file in a per-user application-data folder; it is read lazily and
 * read again whenever a file in that folder changes, and IsConnectedChanged is raised when the
 * connected flag flips. Enable hooks a window's message processing so that one registered message
 * number updates Pressure and IsSquareButtonPressed from its lParam code. All state is static and
 * shared by every enabled window.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using System.IO;
using System.Runtime.InteropServices;

namespace Sytazo.Paint
{
    public static class SmartPen
    {
        #region Constants

        private const long PenTipDownCode = 0xA;

        private const long PenTipUpCode = 0x1A;

        private const long SquareButtonDownCode = 0x1;

        private const long SquareButtonUpCode = 0x11;

        #endregion

        /// <summary>
        /// Maps window handles to weak references so hooked windows can still be collected; the
        /// entry for a collected window is removed the next time its handle delivers the pen
        /// message.
        /// </summary>
        private static readonly Dictionary<IntPtr, WeakReference<Window>> WindowInstances;

        /// <summary>
        /// Hash codes of windows already passed to Enable, used to skip repeated calls.
        /// </summary>
        private static readonly HashSet<int> Windows;

        /// <summary>
        /// Stays null if the watcher setup in the static constructor failed.
        /// </summary>
        private static FileSystemWatcher _watcher;

        internal static DateTime DownTime;

        private static string SmartPenConfigFile => Path.Combine(SmartPenFolder, "config.ini");

        private static string SmartPenFolder =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Velsatec", "SmartPen");

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal,
            int size, string filePath);

        static SmartPen()
        {
            WindowInstances = new Dictionary<IntPtr, WeakReference<Window>>();
            Windows = new HashSet<int>();

            // Failures while creating the folder or the watcher are logged and swallowed; the
            // watcher then stays null, and Connection is set only by its lazy first read.
            try
            {
                //如果找不到配置文件夹，尝试创建。（作为内部用笔过滤没有工具，不应该调用）
                if (!Directory.Exists(SmartPenFolder))
                {
                    Directory.CreateDirectory(SmartPenFolder);
                }
                //添加监视
                var watch = new FileSystemWatcher(SmartPenFolder);
                watch.Changed += OnConfigFileChanged;
                watch.Created += OnConfigFileChanged;
                watch.Deleted += OnConfigFileChanged;
                watch.EnableRaisingEvents = true;
                _watcher = watch;
            }
            catch (Exception ex)
            {
                IO.Log.Error(ex);
            }
        }

        private static void OnConfigFileChanged(object sender, FileSystemEventArgs e)
        {
            // The old state is captured before Connection is reassigned, and the event fires only
            // on a flip between connected and not connected, not on a change of pen type alone.
            // The watcher has no filter, so a change to any file in the folder triggers this
            // reread.
            var isconnected = (_connnectedPen ?? SmartPenType.NotConnected) != SmartPenType.NotConnected;
            Connection = TestIsConnected();
            if (isconnected != (_connnectedPen != SmartPenType.NotConnected))
            {
                OnIsConnectedChanged();
            }
        }

        private static SmartPenType TestIsConnected()
        {
            var filepath = SmartPenConfigFile;
            if (File.Exists(filepath))
            {
                try
                {
                    // The connected flag is compared after lowercasing, so "True" and "TRUE" also
                    // count; any other value, or a missing file, means NotConnected.
                    var isConnected = IniReadValue(filepath, "SmartPen", "isPenConnected").ToLower();
                    // The version is upper-cased with the invariant culture and matched against
                    // three known strings; any other text on a connected pen gives Unkown. Any
                    // exception while reading is logged and reported as NotConnected.
                    var type = IniReadValue(filepath, "SmartPen", "PenVersion").ToUpper(CultureInfo.InvariantCulture);
                    if (isConnected == "true")
                    {
                        //判断笔类型
                        switch (type)
                        {
                            case "SP01":
                                return SmartPenType.SP01;
                            case "SP05":
                                return SmartPenType.SP05;
                            case "SP05A":
                                return SmartPenType.SP05A;
                            default:
                                return SmartPenType.Unkown;
                        }
                    }
                    else
                    {
                        return SmartPenType.NotConnected;
                    }
                }
                catch (Exception ex)
                {
                    IO.Log.Error(ex);
                    return SmartPenType.NotConnected;
                }
            }
            else
            {
                return SmartPenType.NotConnected;
            }
        }

        public static event EventHandler IsConnectedChanged;

        public static void Enable(Window window)
        {
            #region Validations

            if (window == null) throw new ArgumentNullException(nameof(window));

            #endregion

            // Windows are identified by GetHashCode, so a repeat call for the same window returns
            // before adding a second hook.
            var hash = window.GetHashCode();
            if (Windows.Contains(hash))
            {
                return;
            }
            Windows.Add(hash);

            //If the window is not created at this point
            //Call SourceInitialized to make sure that the window has been created and we can have window memory address.
            var hwnd = PresentationSource.FromVisual(window) as HwndSource;
            // Before the window's handle exists there is no HwndSource, so hooking is deferred to
            // SourceInitialized, when the handle is available.
            if (hwnd == null)
            {
                window.SourceInitialized += (sender, args) =>
                {
                    var thisWin = (Window)sender;
                    var hw = PresentationSource.FromVisual(thisWin) as HwndSource;
                    if (hw != null)
                    {
                        hw.AddHook(WinProc);
                        WindowInstances.Add(hw.Handle, new WeakReference<Window>(thisWin));
                    }
                };
            }
            else
            {
                hwnd.AddHook(WinProc);
                WindowInstances.Add(hwnd.Handle, new WeakReference<Window>(window));
            }
        }

        private static IntPtr WinProc(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam, ref bool handled)
        {
            #region Initial Event Data

            // Every other message passes untouched. handled is never set and zero is always
            // returned, so other hooks and default processing still see each message.
            if (msg != 0xC2D4)
            {
                //Not Wisper
                return IntPtr.Zero;
            }

            WeakReference<Window> wrWindow;

            if (!WindowInstances.TryGetValue(hwnd, out wrWindow))
            {
                //Can't get window instance
                return IntPtr.Zero;
            }

            #endregion

            var thisWin = default(Window);
            if (!wrWindow.TryGetTarget(out thisWin))
            {
                WindowInstances.Remove(hwnd);
                return IntPtr.Zero;
            }

            // Tip down sets Pressure to 1 and tip up sets it to null; the square button codes set
            // or clear IsSquareButtonPressed; any other code changes nothing.
            var eventCode = lparam.ToInt64();

            switch (eventCode)
            {
                case PenTipDownCode:
                    Pressure = 1;
                    break;
                case PenTipUpCode:
                    Pressure = null;
                    break;
                case SquareButtonDownCode:
                    IsSquareButtonPressed = true;
                    break;
                case SquareButtonUpCode:
                    IsSquareButtonPressed = false;
                    break;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Null while the tip is not reported down, including before any pen message has arrived.
        /// </summary>
        public static double? Pressure { get; private set; }

        public static bool IsSquareButtonPressed { get; private set; }

        public static bool IsConnected => Connection != SmartPenType.NotConnected;


        private static SmartPenType? _connnectedPen = null;

        public static SmartPenType Connection
        {
            get
            {
                // The first read tests the config file; after that, the cached value is replaced
                // only by the file watcher.
                if (_connnectedPen == null) _connnectedPen = TestIsConnected();
                return _connnectedPen.Value;
            }
            private set { _connnectedPen = value; }
        }


        static string IniReadValue(string path, string section, string key)
        {
            // Reads at most 1024 characters; a missing key or file returns the empty default,
            // which fails the "true" comparison.
            var temp = new StringBuilder(1024);
            GetPrivateProfileString(section, key, "", temp, 1024, path);
            return temp.ToString();
        }

        #region Raise event

        private static void OnIsConnectedChanged()
        {
            // Watcher callbacks arrive off the UI thread, so the event is queued on the
            // application dispatcher and raised later with a null sender; if there is no current
            // Application, nothing is raised.
            Application.Current?.Dispatcher?.BeginInvoke((Action)(() => IsConnectedChanged?.Invoke(null, EventArgs.Empty)));
        }

        #endregion
    }
}
