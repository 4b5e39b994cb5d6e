namespace Sytazo.Windows.TextEditorPlus.Render
{
    internal enum CharFlowDirection
    {
        /// <summary>
        /// Neutral is 0, so an unset direction reads as neutral.
        /// </summary>
        Neutral, // 既不是从左到右也不是从右到左

        /// <summary>
        /// Left To Right Character, 字符从左到右
        /// </summary>
        LeftToRight,

        /// <summary>
        /// 字符从右到左
        /// </summary>
        RightToLeft,

        /// <summary>
        /// 连写字符从上到下，即从右到左
        /// </summary>
        TopToBottom = RightToLeft,

        /// <summary>
        /// 连写字符从下到上，即从左到右
        /// </summary>
        BottomToTop = LeftToRight
    }
}
