namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 表示一个元素的被命中情况的枚举。
    /// </summary>
    /// <seealso cref="ElementHitTestHelper" />
    /// <seealso cref="SlideInkCanvas" />
    public enum ElementHitTestLevel
    {
        /// <summary>
        /// 普通模式。只能点中最小级别的元素。
        /// </summary>
        Normal = 0,

        /// <summary>
        /// 滑动模式。只能点中元素集矩形框。
        /// </summary>
        Slide = 1,

        /// <summary>
        /// 总是点中。或者说，命中测试直接返回 true。
        /// </summary>
        Always = 2
    }
}
