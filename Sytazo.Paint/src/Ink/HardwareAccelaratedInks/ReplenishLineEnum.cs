namespace Sytazo.Paint.Ink.HardwareAccelaratedInks
{
    /// <summary>
    /// 硬件加速的墨迹预测版本新增的补线轮廓的类型。
    /// </summary>
    public enum ReplenishLineEnum
    {
        /// <summary>
        /// 补线
        /// </summary>
        ReplenishLine,

        /// <summary>
        /// 补蒂
        /// </summary>
        ReplenishTail
    }
}
