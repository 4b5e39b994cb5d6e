/*
 * Args for the start of an erase; they add nothing to EraseEventArgs.
 */
namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 擦除开始的事件参数
    /// </summary>
    public class EraseStartEventArgs : EraseEventArgs
    {
        public EraseStartEventArgs()
        {
        }
    }
}
