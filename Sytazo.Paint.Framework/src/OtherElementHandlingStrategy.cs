namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 插入时，对其他元素的处理策略。
    /// </summary>
    public enum OtherElementHandlingStrategy
    {
        /// <summary>
        /// 取消对其他对象的选择。
        /// </summary>
        UnselectOthers,

        /// <summary>
        /// 对其他对象保持原状。
        /// </summary>
        PreserveOthers,
    }
}
