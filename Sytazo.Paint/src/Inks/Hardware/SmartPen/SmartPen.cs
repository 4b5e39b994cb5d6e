/*
 * Tracks a smart pen's connection type, pressure and square button state. The connection is
 * detected lazily: an enabled EMR pen takes precedence, then the pen config.ini under the roaming
 * application data folder is read. A FileSystemWatcher on that folder re-runs detection when files
 * change and raises IsConnectedChanged on the UI dispatcher when the connected or not-connected
 * state flips. Enable hooks a window procedure whose message 0xC2E4 updates Pressure and
 * IsSquareButtonPressed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using static Sytazo.Paint.Inks.InkTracer;

namespace Sytazo.Paint.Inks.Hardware.SmartPen;

public static partial class SmartPen
{
	/// <summary>
	/// These are the lParam codes that WinProc recognizes for message 0xC2E4.
	/// </summary>
	private const long MSG_PEN_PRESSURE_WORK = 10;
	private const long MSG_PEN_PRESSURE_OFF = 26;
	private const long MSG_BUTTON_SQUARE_DOWN = 1;
	private const long MSG_BUTTON_SQUARE_UP = 17;

	/// <summary>
	/// Stays null if the static constructor throws first; File.Exists(null) then returns false, so
	/// detection reports NotConnected.
	/// </summary>
	private static readonly string s_ConfigFilePath;

	/// <summary>
	/// Weak references keep this cache from holding windows alive; WinProc drops entries whose
	/// source has been collected.
	/// </summary>
	private static readonly Dictionary<IntPtr, WeakReference<HwndSource>> s_CachedHwndSourceMap = new();

	private static EventHandler _IsConnectedChanged;

	/// <summary>
	/// Null means detection has not run yet; the Connection getter fills it on first read.
	/// </summary>
	private static SmartPenType? currentConnection;

	/// <summary>
	/// Holding the watcher in a static field keeps it reachable, so it keeps raising events.
	/// </summary>
	private static FileSystemWatcher s_Watcher;

	static SmartPen()
	{
		try
		{
			string mainFolderPath = Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
				"Velsatec",
				"SmartPen");

			s_ConfigFilePath = Path.Combine(mainFolderPath, "config.ini");
			if (!Directory.Exists(mainFolderPath))
			{
				Directory.CreateDirectory(mainFolderPath);
			}

			// The watcher covers every file in the folder, not only config.ini, so any change
			// there re-runs detection.
			FileSystemWatcher watcher = new FileSystemWatcher(mainFolderPath);
			watcher.Changed += OnConfigFileChanged;
			watcher.Created += OnConfigFileChanged;
			watcher.Deleted += OnConfigFileChanged;
			watcher.EnableRaisingEvents = true;
			s_Watcher = watcher;
		}
		catch (Exception ex)
		{
			LogTracer.Error(ex);
		}
	}

	/// <summary>
	/// 连接状态变化时发生
	/// </summary>
	public static event EventHandler IsConnectedChanged
	{
		// Lock-free add: the combine is retried until no other thread replaced the delegate
		// between the read and the swap.
		add
		{
			EventHandler oldHandler, newHandler;
			do
			{
				oldHandler = _IsConnectedChanged;
				newHandler = (EventHandler)Delegate.Combine(oldHandler, value);
			} while (
				Interlocked.CompareExchange(
					ref _IsConnectedChanged,
					newHandler,
					oldHandler) != oldHandler);
		}
		remove
		{
			EventHandler oldHandler, newHandler;
			do
			{
				oldHandler = _IsConnectedChanged;
				newHandler = (EventHandler)Delegate.Remove(oldHandler, value);
			} while (
				Interlocked.CompareExchange(
					ref _IsConnectedChanged,
					newHandler,
					oldHandler) != oldHandler);
		}
	}

	private static void OnConfigFileChanged(object sender, FileSystemEventArgs e)
	{
		// A null cache counts as NotConnected, and only transitions between NotConnected and any
		// other type raise the event; a change from SP01 to SP05, for example, raises nothing.
		bool wasNotConnected = (currentConnection ?? SmartPenType.NotConnected) == SmartPenType.NotConnected;
		Connection = TestIsConnected();
		if (wasNotConnected != (currentConnection == SmartPenType.NotConnected))
		{
			OnIsConnectedChanged();
		}
	}

	/// <summary>
	/// EMR is checked only when enabled, and the config file is consulted only if EMR gave
	/// NotConnected.
	/// </summary>
	private static SmartPenType TestIsConnected()
	{
		SmartPenType result = SmartPenType.NotConnected;
		if (IsEmrEnabled)
		{
			result = TestEmrPenConnected();
		}

		if (result == SmartPenType.NotConnected)
		{
			result = TestNormalPenConnected();
		}

		return result;
	}

	private static SmartPenType TestNormalPenConnected()
	{
		string configFilePath = s_ConfigFilePath;
		if (File.Exists(configFilePath))
		{
			try
			{
				// 存在配置文件，判断当前是否存在笔
				string isPenConnected =
					IniReadValue(configFilePath, "SmartPen", "isPenConnected").ToLower();
				string penVersion = IniReadValue(configFilePath, "SmartPen", "PenVersion")
					.ToUpper(CultureInfo.InvariantCulture);

				if (isPenConnected != "true")
				{
					return SmartPenType.NotConnected;
				}

				// Version strings not listed here give Unkown, which IsConnected treats as
				// disconnected.
				switch (penVersion)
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
			catch (Exception exception)
			{
				LogTracer.Error(exception);
				// 截获异常后，视为未连接
				return SmartPenType.NotConnected;
			}
		}

		return SmartPenType.NotConnected;
	}

	/// <summary>
	/// Win32 INI reader used by IniReadValue.
	/// </summary>
	[DllImport("kernel32")]
	private static extern int GetPrivateProfileString(
		string persection,
		string key,
		string def,
		StringBuilder retVal,
		int size,
		string filePath);

	/// <summary>
	/// 进入勾选等功能（下外按钮框）已经被调用，不需要再次检测相关功能
	/// </summary>
	public static void Enable(Func<HwndSource> hwndSourceCreator)
	{
		// A null source is ignored, a zero handle throws, and a handle that is already cached is
		// not hooked a second time.
		HwndSource hwndSource = hwndSourceCreator.Invoke();
		if (hwndSource is null)
		{
			return;
		}

		if (hwndSource.Handle == IntPtr.Zero)
		{
			throw new ArgumentException("无效的窗口句柄。", nameof(hwndSource));
		}

		if (s_CachedHwndSourceMap.ContainsKey(hwndSource.Handle))
		{
			return;
		}

		hwndSource.AddHook(WinProc);
		s_CachedHwndSourceMap.Add(hwndSource.Handle, new WeakReference<HwndSource>(hwndSource));
	}

	private static IntPtr WinProc(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam, ref bool handled)
	{
		// Other messages fall through; the hook always returns IntPtr.Zero and leaves handled
		// unchanged, so WPF still processes every message.
		if (msg == 0xC2E4
			&& s_CachedHwndSourceMap.TryGetValue(hwnd, out var weakReference))
		{
			if (weakReference.TryGetTarget(out var hwndSource))
			{
				long lParam = lparam.ToInt64();
				if (lParam == MSG_PEN_PRESSURE_WORK)
				{
					// Pressure is 1 while the pen works and null once it is off, with nothing in
					// between.
					Pressure = 1;
				}
				else if (lParam == MSG_PEN_PRESSURE_OFF)
				{
					Pressure = null;
				}
				else if (lParam == MSG_BUTTON_SQUARE_DOWN)
				{
					IsSquareButtonPressed = true;
				}
				else if (lParam == MSG_BUTTON_SQUARE_UP)
				{
					IsSquareButtonPressed = false;
				}
			}
			else
			{
				s_CachedHwndSourceMap.Remove(hwnd);
			}

		}

		return IntPtr.Zero;
	}

	public static double? Pressure { get; private set; }

	public static bool IsSquareButtonPressed { get; private set; }

	public static bool IsConnected
	{
		get
		{
			SmartPenType connection = Connection;
			// Only these four types count as connected; SP01, Unkown and NotConnected do not.
			return connection == SmartPenType.SP05 ||
				   connection == SmartPenType.SP05A ||
				   connection == SmartPenType.SP06 ||
				   connection == SmartPenType.SP08;
		}
	}

	/// <summary>
	/// 当前连接的笔的类型。
	/// </summary>
	public static SmartPenType Connection
	{
		get
		{
			// The first read runs detection and caches the result. Later reads reuse it until the
			// watcher or the EMR callback replaces it.
			currentConnection ??= TestIsConnected();
			return currentConnection.Value;
		}
		private set => currentConnection = value;
	}

	private static string IniReadValue(string path, string section, string key)
	{
		StringBuilder stringBuilder = new(1024);
		// A missing key yields the "" default, and the buffer caps values at 1024 characters.
		GetPrivateProfileString(section, key, "", stringBuilder, 1024, path);
		return stringBuilder.ToString();
	}

	private static void OnIsConnectedChanged()
	{
		// Handlers run asynchronously on the UI thread with a null sender; nothing is raised when
		// no Application exists.
		Application.Current?.Dispatcher?.InvokeAsync(() =>
		{
			_IsConnectedChanged?.Invoke(null!, EventArgs.Empty);
		});
	}
}
