/*
 * Gathers the user32 and gdi32 P/Invoke declarations used for window styles, cursor and
 * window-rectangle queries, and GDI device-context work such as copying pixels with `BitBlt`. It
 * also holds the extended-style constants for layered, click-through and non-activating windows.
 * `Point` and `Rectangle` use sequential layout so they marshal as the native POINT and RECT.
 * `GetCursorPos` and `GetWindowRect` appear twice: once with `ref` in the nested `User32` class
 * and once with `out` at the top level.
 */
using System.Drawing;
using System.Runtime.InteropServices;

namespace Sytazo.Windows.Native;

/// <summary>
///     本程序调用的 Win32 函数与常量。
/// </summary>
public static class Win32
{
    /// <summary>
    /// The index passed to `GetWindowLong` and `SetWindowLong` to read or write the extended window
    /// style rather than the normal style.
    /// </summary>
    public const int GWL_EXSTYLE = -20;
    /// <summary>
    /// Combined with `WS_EX_LAYERED`, this bit makes mouse input fall through the window to
    /// whatever lies beneath it.
    /// </summary>
    public const int WS_EX_TRANSPARENT = 0x20;
    public const int WS_EX_LAYERED = 0x80000;
    public const int WS_EX_NOACTIVATE = 0x8000000;

    /// <summary>
    ///     屏幕上的一个点（像素）。
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Point
    {
        public int X;
        public int Y;
    }

    /// <summary>
    ///     屏幕上的一个矩形（像素），以四边的坐标表示。
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Rectangle
    {
        /// <summary>
        /// These are edge coordinates, not a size: width is `Right - Left`, so a 100-pixel-wide
        /// window at x 50 has `Left` 50 and `Right` 150.
        /// </summary>
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    /// <summary>
    ///     user32.dll 中的函数。
    /// </summary>
    public static class User32
    {
        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetCursorPos(ref Point point);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetWindowRect(IntPtr hWnd, ref Rectangle rect);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
    }

    /// <summary>
    /// The `out` overloads let callers pass an uninitialized struct; the `ref` ones in `User32`
    /// require one to be assigned first.
    /// </summary>
    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool GetCursorPos(out Point point);

    [DllImport("user32.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool GetWindowRect(IntPtr hWnd, out Rectangle rect);

    [DllImport("user32.dll")]
    public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

    [DllImport("user32.dll")]
    public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

    [DllImport("user32.dll")]
    public static extern IntPtr GetDesktopWindow();

    /// <summary>
    /// Each DC from `GetWindowDC` is paired with `ReleaseDC`. Objects from `CreateCompatibleDC` and
    /// `CreateCompatibleBitmap` are freed with `DeleteDC` and `DeleteObject` instead.
    /// </summary>
    [DllImport("user32.dll")]
    public static extern IntPtr GetWindowDC(IntPtr hWnd);

    [DllImport("user32.dll")]
    public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

    [DllImport("gdi32.dll")]
    public static extern IntPtr CreateCompatibleDC(IntPtr hdc);

    [DllImport("gdi32.dll")]
    public static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int width, int height);

    [DllImport("gdi32.dll")]
    public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hObject);

    /// <summary>
    /// Copies a `width` × `height` block from (`xSrc`, `ySrc`) in the source DC to (`xDest`,
    /// `yDest`) in the destination. `rop` decides how source and destination pixels combine.
    /// </summary>
    [DllImport("gdi32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool BitBlt(IntPtr hdcDest, int xDest, int yDest, int width, int height, IntPtr hdcSrc, int xSrc, int ySrc,
        CopyPixelOperation rop);

    [DllImport("gdi32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool DeleteObject(IntPtr hObject);

    [DllImport("gdi32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool DeleteDC(IntPtr hdc);
}
