namespace Sytazo.Paint
{
    /// <summary>
    /// 智能笔类型
    /// </summary>
    public enum SmartPenType
    {
        /// <summary>
        /// 未连接
        /// </summary>
        NotConnected,
        /// <summary>
        /// 未知
        /// </summary>
        Unkown,
        /// <summary>
        /// SP01
        /// </summary>
        SP01,
        /// <summary>
        /// SP05
        /// </summary>
        SP05,
        /// <summary>
        /// SP05A
        /// </summary>
        SP05A
    }
}
