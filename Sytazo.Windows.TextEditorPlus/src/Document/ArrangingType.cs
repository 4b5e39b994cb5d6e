namespace Sytazo.Windows.TextEditorPlus.Document
{
    /// <summary>
    /// Horizontal is 0, so default(ArrangingType) is horizontal.
    /// </summary>
    public enum ArrangingType
    {
        /// <summary>
        /// 横排
        /// </summary>
        Horizontal,

        /// <summary>
        /// 竖排
        /// </summary>
        Vertical,

        /// <summary>
        /// 蒙文
        /// </summary>
        Mongolian,

        /// <summary>
        /// 横排的其它叫法
        /// </summary>
        Normal = Horizontal,

        LeftToRight_TopToBottom = Horizontal,

        /// <summary>
        /// 竖排，行从左到右（蒙文）
        /// </summary>
        VerticalLeftToRight = Mongolian,

        /// <summary>
        /// 竖排，行从右到左
        /// </summary>
        VerticalRightToLeft = Vertical
    }
}
