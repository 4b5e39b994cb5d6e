namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Placeholder role of an element; None, zero, is the default value.
    /// </summary>
    public enum PlaceholderType
    {
        /// <summary>
        /// 没有占位符
        /// </summary>
        None = 0,
        /// <summary>
        /// 标题占位符
        /// </summary>
        Title = 1,
        /// <summary>
        /// 副标题占位符
        /// </summary>
        Subtitle = 2,
        /// <summary>
        /// 正文占位符
        /// </summary>
        Body = 3,
    }
}
