/*
 * Declares the user32 mouse_event and SetCursorPos entry points and the left-button-down,
 * left-button-up and absolute-position flag values. Callers combine the flag values with bitwise
 * OR in dwFlags.
 */
using System.Runtime.InteropServices;

namespace Sytazo.Office.Util
{
    class MouseOperater
    {
        public const int MOUSEEVENTF_LEFTDOWN = 0x0002;
        public const int MOUSEEVENTF_LEFTUP = 0x0004;
        /// <summary>
        /// With this flag, dx and dy are read as normalized screen coordinates instead of relative
        /// movement.
        /// </summary>
        public const int MOUSEEVENTF_ABSOLUTE = 0x8000;

        [DllImport("user32", EntryPoint = "mouse_event")]
        public static extern int Mouse_event(
        int dwFlags, //移动和单击鼠标的各种动作
        int dx, //鼠标位置的绝对位置，取值0~65535
        int dy, //鼠标位置的绝对位置，取值0~65535
        int cButtons,  //鼠标按钮的状态，本参数的有效值是0或e1，e1表示已按下
        int dwExtraInfo);//与鼠标操作关联的32位的附加值，一般为0

        [DllImport("user32.dll")]
        public static extern bool SetCursorPos(int x, int y);
    }
}
