using System;
using System.Runtime.InteropServices;

namespace Sytazo.Windows.Input
{
    /// <summary>
    /// Simulated keyboard input.
    /// </summary>
    public static class KeyboardConstaint
    {
        /// <summary>
        /// Presses (flags 0) or releases (flags 2, KEYEVENTF_KEYUP) the virtual key bVk for the focused window.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);
    }
}
