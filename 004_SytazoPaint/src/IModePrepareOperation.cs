/*
 * Mode operation told when its mode is switched on and again when it is switched off.
 */
namespace Sytazo.Paint
{
    /// <summary>
    /// 表示具有准备功能的操作。不同于 IModeInputOperation，模式（切换）准备操作一定要进行粗粒度的生命周期操作。
    /// </summary>
    public interface IModePrepareOperation:IModeOperation
    {
        void OnSwitchOn();
        void OnSwitchOff();
    }
}
