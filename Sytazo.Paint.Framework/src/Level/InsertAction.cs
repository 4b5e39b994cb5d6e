namespace Sytazo.Paint.Framework.Level
{
    /// <summary>
    /// 元素插入方式
    /// </summary>
    public enum InsertAction
    {
        /// <summary>
        /// 添加新的元素到目标元素之后
        /// </summary>
        After = 2,
        /// <summary>
        /// 添加新的元素到目标元素之前
        /// </summary>
        Before = 3,
    }
}
