/*
 * Cursor mode with no behaviour beyond the base Mode class.
 */
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.DesktopMode
{
    /// <summary>
    /// 光标模式
    /// </summary>
    class DesktopMode : Mode
    {
        public DesktopMode()
        {
        }
    }
}
