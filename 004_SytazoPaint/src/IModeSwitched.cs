namespace Sytazo.Paint
{
    /// <summary>
    /// 模式切换完成事件
    /// </summary>
    public interface IModeSwitched
    {
        /// <summary>
        /// OnSwitchedFrom 事件
        /// </summary>
        /// <param name="args"></param>
        void OnSwitchedFrom(ModeSwitchedArgs args);
        /// <summary>
        /// OnSwitchedTo 事件
        /// </summary>
        /// <param name="args"></param>
        void OnSwitchedTo(ModeSwitchedArgs args);
    }
}
