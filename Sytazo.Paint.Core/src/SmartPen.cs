/*
 * Tracks a smart pen in two ways: a FileSystemWatcher on the per-user SmartPen folder rereads
 * config.ini to learn whether a pen is connected and which version it is, and window hooks catch a
 * message with a fixed id whose lParam reports pen tip and square button presses. The connection
 * is cached in _connnectedPen, filled on first read and refreshed on each folder change.
 * IsConnectedChanged is raised on the application dispatcher only when connectedness flips.
 * Pressure and IsSquareButtonPressed change only for windows passed to Enable.
 */
using Sytazo.IO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Interop;
namespace Sytazo.Paint
{
    public static class SmartPen
    {
        private static FileSystemWatcher _watcher;

        /// <summary>
        /// Runs on first use of any SmartPen member and creates the folder so the watcher can
        /// start; failures are logged, leaving _watcher null.
        /// </summary>
        static SmartPen()
        {
            try
            {
                if (!Directory.Exists(SmartPenFolder))
                {
                    Directory.CreateDirectory(SmartPenFolder);
                }
                FileSystemWatcher watcher = new FileSystemWatcher(SmartPenFolder);
                watcher.Changed += OnConfigFileChanged;
                watcher.Created += OnConfigFileChanged;
                watcher.Deleted += OnConfigFileChanged;
                watcher.EnableRaisingEvents = true;
                // The static field keeps the watcher referenced so it goes on raising events.
                _watcher = watcher;
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        /// <summary>
        /// Runs on a watcher thread for any change in the folder, not only for config.ini.
        /// </summary>
        private static void OnConfigFileChanged(object sender, FileSystemEventArgs e)
        {
            // Both flags are true when no pen is connected, and an unset cache counts as not
            // connected, so comparing them detects a flip: NotConnected to SP05 fires the event,
            // while SP01 to SP05 does not.
            var oldIsConnected = (_connnectedPen ?? SmartPenType.NotConnected) == SmartPenType.NotConnected;
            Connection = TestIsConnected();
            var isConnected = _connnectedPen == SmartPenType.NotConnected;
            if (oldIsConnected != isConnected)
            {
                OnIsConnectedChanged();
            }
        }

        private static SmartPenType TestIsConnected()
        {
            // Missing keys come back as the empty default, so a missing or non-true isPenConnected
            // means NotConnected; both values are compared case-insensitively, and an unlisted
            // version counts as Unkown.
            string configFile = SmartPenConfigFile;
            if (File.Exists(configFile))
            {
                try
                {
                    string value = IniReadValue(configFile, "SmartPen", "isPenConnected").ToLower();
                    string penType = IniReadValue(configFile, "SmartPen", "PenVersion").ToUpper();
                    if (value != "true")
                        return SmartPenType.NotConnected;
                    switch (penType)
                    {
                        case "SP01": return SmartPenType.SP01;
                        case "SP05": return SmartPenType.SP05;
                        case "SP05A": return SmartPenType.SP05A;
                        default: return SmartPenType.Unkown;
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e);
                    return SmartPenType.NotConnected;
                }
            }
            return SmartPenType.NotConnected;
        }

        public static event EventHandler IsConnectedChanged;

        /// <summary>
        /// Each window is hooked once and tracked by its hash code; without an HwndSource yet,
        /// hooking waits for SourceInitialized, when the handle first exists.
        /// </summary>
        public static void Enable(Window window)
        {
            if (window == null)
            {
                throw new ArgumentNullException(nameof(window));
            }
            int hash = window.GetHashCode();
            if (Windows.Contains(hash))
            {
                return;
            }
            Windows.Add(hash);
            var hwndSource = PresentationSource.FromVisual(window) as HwndSource;
            if (hwndSource == null)
            {
                window.SourceInitialized += (sender, args) =>
                {
                    var win = (Window)sender;
                    var source = PresentationSource.FromVisual(win) as HwndSource;
                    if (source != null)
                    {
                        source.AddHook(WinProc);
                        // The weak reference lets closed windows be collected, and WinProc drops
                        // entries whose window is gone.
                        WindowInstances.Add(source.Handle, new WeakReference(win));
                    }
                };
            }
            else
            {
                hwndSource.AddHook(WinProc);
                WindowInstances.Add(hwndSource.Handle, new WeakReference(window));
            }
        }

        internal static DateTime DownTime;

        //为了兼容之前的东西做处理
        private const long PenTipDownCode = 10;
        private const long PenTipUpCode = 26;
        private const long SquareButtonDownCode = 1;
        private const long SquareButtonUpCode = 17;

        private static readonly Dictionary<IntPtr, WeakReference> WindowInstances = new Dictionary<IntPtr, WeakReference>();

        private static readonly HashSet<int> Windows = new HashSet<int>();

        public static Mode CurrentMode = null;

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key,
            string def, StringBuilder retVal,
            int size, string filePath);

        private static string SmartPenConfigFile => Path.Combine(SmartPenFolder, "config.ini");

        private static string SmartPenFolder => Path.Combine(System.Environment.GetFolderPath(
            System.Environment.SpecialFolder.ApplicationData), "SmartPen");

        private static Nullable<SmartPenType> _connnectedPen = null;

        private static IntPtr WinProc(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam, ref bool handled)
        {
            WeakReference wr;
            // Only this message id from a hooked window is handled, and lParam values other than
            // the four codes are ignored.
            if (msg == 0x0000C2D4 && WindowInstances.TryGetValue(hwnd, out wr))
            {
                if (wr.Target is Window)
                {
                    long x = lparam.ToInt64();
                    if (x == PenTipDownCode)
                    {
                        // Pressure is 1.0 while the tip is down and null once it lifts, with no
                        // values in between.
                        Pressure = 1.0;
                    }
                    else if (x == PenTipUpCode)
                    {
                        Pressure = null;
                    }
                    else if (x == SquareButtonDownCode)
                    {
                        IsSquareButtonPressed = true;
                    }
                    else if (x == SquareButtonUpCode)
                    {
                        IsSquareButtonPressed = false;
                    }
                }
                else
                {
                    // The window was collected, so its stale handle is forgotten.
                    WindowInstances.Remove(hwnd);
                }
            }
            // handled is never set, so other hooks and the window still see every message.
            return IntPtr.Zero;
        }

        public static Nullable<double> Pressure { get; private set; }
        public static bool IsSquareButtonPressed { get; private set; }

        public static bool IsConnected
        {
            get
            {
                return Connection != SmartPenType.NotConnected;
            }
        }

        public static SmartPenType Connection
        {
            get
            {
                // The first read tests the file synchronously, and later reads return the cached
                // value until a folder change refreshes it.
                if (_connnectedPen == null)
                {
                    _connnectedPen = TestIsConnected();
                }
                return _connnectedPen.Value;
            }
            private set
            {
                _connnectedPen = value;
            }
        }

        /// <summary>
        /// Defaults to a no-op, so callers can invoke it without a null check.
        /// </summary>
        public static Action<Slide, int, Func<Mode>> TryGotoPenMode { get; set; } = (Slide slide, int id, Func<Mode> func) => { };

        /// <summary>
        /// 手势橡皮模式。
        /// </summary>
        public static bool IsGestureEraserMode = false;//手写笔橡皮模式，默认为false，橡皮擦和手势橡皮模式都只为true（手写笔的写字模式和激光笔模式均为false）

        private static string IniReadValue(string path, string section, string key)
        {
            var temp = new StringBuilder(1024);
            GetPrivateProfileString(section, key, "", temp, 1024, path);
            return temp.ToString();
        }

        private static void OnIsConnectedChanged()
        {
            // Watcher events arrive off the UI thread, so handlers are queued on the application
            // dispatcher; with no Application, nothing is raised.
            Application.Current?.Dispatcher?.BeginInvoke((Action)(() =>
            {
                IsConnectedChanged?.Invoke(null, EventArgs.Empty);
            }));
        }
    }
}
