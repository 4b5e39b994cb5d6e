namespace Sytazo.Paint
{
    /// <summary>
    /// 模式切换开始事件
    /// </summary>
    public interface IModeSwitching
    {
        /// <summary>
        /// OnSwitchingFrom 事件
        /// </summary>
        /// <param name="args"></param>
        void OnSwitchingFrom(ModeSwitchingArgs args);

        /// <summary>
        /// OnSwitchingTo 事件
        /// </summary>
        /// <param name="args"></param>
        void OnSwitchingTo(ModeSwitchingArgs args);
    }
}
