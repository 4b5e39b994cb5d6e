using System;
using System.Diagnostics;
using Sytazo.IO;

namespace Sytazo.EasiNote.Controls
{
    /// <summary>
    /// The system's on-screen keyboard (osk.exe), for typing on a touch board.
    /// </summary>
    public static class ScreenKeyboard
    {
        private static Process _keyboard;

        /// <summary>
        /// Starts the keyboard unless the one started here is still open.
        /// </summary>
        public static void Show()
        {
            try
            {
                if (_keyboard == null || _keyboard.HasExited)
                {
                    _keyboard = Process.Start(new ProcessStartInfo("osk.exe") { UseShellExecute = true });
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception);
            }
        }

        /// <summary>
        /// Closes the keyboard started by <see cref="Show"/>.
        /// </summary>
        public static void Close()
        {
            try
            {
                if (_keyboard != null && !_keyboard.HasExited)
                {
                    _keyboard.Kill();
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception);
            }
            _keyboard = null;
        }
    }
}
