namespace Sytazo.Paint.Ink.HardwareAccelaratedInks
{
    /// <summary>
    /// 硬件加速墨迹
    /// </summary>
    public interface IHardwareAccelaratedInk
    {
        /// <summary>
        /// 当进入书写状态时
        /// </summary>
        void WritingLaunch();

        /// <summary>
        /// 启动书写
        /// </summary>
        /// <returns> 成功返回true, 否则返回false</returns>
        bool WritingStart();

        /// <summary>
        /// 结束书写
        /// </summary>
        void WritingStop();

        /// <summary>
        /// 当退出书写状态时
        /// </summary>
        void WritingExit();
    }
}
