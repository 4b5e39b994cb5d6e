/*
 * Native calls to get the monitor that holds a window, then read that monitor's DPI by its handle.
 */
using System;
using System.Runtime.InteropServices;

namespace Sytazo.Windows.Win32
{
    internal class NativeMethods
    {
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        internal static extern IntPtr MonitorFromWindow(IntPtr hwnd, MonitorDefaultTo dwFlags);
        
        /// <summary>
        /// Because PreserveSig is false, a failing HRESULT is thrown as an exception. The DPI
        /// values come back through the ref parameters.
        /// </summary>
        [DllImport("SHCore.dll", SetLastError = false, CharSet = CharSet.Unicode, PreserveSig = false)]
        internal static extern void GetDpiForMonitor(IntPtr hmonitor, MonitorDpiType dpiType, ref uint dpiX, ref uint dpiY);
    }
}
