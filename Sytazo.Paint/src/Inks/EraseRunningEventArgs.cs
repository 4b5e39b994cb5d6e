/*
 * Args for the running stage of an erase; they add nothing to EraseEventArgs.
 */
namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 擦除过程的事件参数
    /// </summary>
    public class EraseRunningEventArgs : EraseEventArgs
    {
        public EraseRunningEventArgs()
        {
        }
    }
}
