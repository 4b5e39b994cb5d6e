using System.Runtime.InteropServices;
using System.Windows.Input;

namespace Sytazo.Paint.Framework.Input
{
    /// <summary>
    /// Sends key presses to the system as if they came from the keyboard, e.g. to replay a key
    /// that was held back while the IME was processing it.
    /// </summary>
    public static class SimulatedKeyboard
    {
        private const uint KeyEventKeyUp = 0x0002;

        public static void KeyDown(Key key)
        {
            keybd_event((byte)KeyInterop.VirtualKeyFromKey(key), 0, 0, UIntPtr.Zero);
        }

        public static void KeyUp(Key key)
        {
            keybd_event((byte)KeyInterop.VirtualKeyFromKey(key), 0, KeyEventKeyUp, UIntPtr.Zero);
        }

        [DllImport("user32.dll")]
        private static extern void keybd_event(byte virtualKey, byte scanCode, uint flags, UIntPtr extraInfo);
    }
}
