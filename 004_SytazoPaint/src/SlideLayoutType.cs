namespace Sytazo.Paint
{
    /// <summary>
    /// 幻灯片布局枚举
    /// </summary>
    public enum SlideLayoutType
    {
        /// <summary>
        /// 空白
        /// </summary>
        Blank,
        /// <summary>
        /// 仅标题
        /// </summary>
        TitleOnly,
        /// <summary>
        /// 标题幻灯片
        /// </summary>
        TitleSlide,
        /// <summary>
        /// 标题和正文
        /// </summary>
        TitleAndContent,
        /// <summary>
        /// 仅正文
        /// </summary>
        ContentOnly,
        /// <summary>
        /// 比较
        /// </summary>
        Comparision,
    }
}
