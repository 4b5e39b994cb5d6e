/*
 * P/Invoke declarations into user32 for the double-click time in milliseconds and, through
 * GetSystemMetrics, the width and height of the double-click rectangle.
 */
using System.Runtime.InteropServices;

namespace Sytazo.Windows.TextEditorPlus.Utils
{
    /// <summary>
    /// 系统的双击时间和双击范围
    /// </summary>
    internal static class NativeMethod
    {
        internal enum SystemMetric
        {
            SM_CXDOUBLECLK = 36,
            SM_CYDOUBLECLK = 37
        }

        [DllImport("user32.dll")]
        internal static extern uint GetDoubleClickTime();

        [DllImport("user32.dll")]
        internal static extern int GetSystemMetrics(SystemMetric smIndex);
    }
}
