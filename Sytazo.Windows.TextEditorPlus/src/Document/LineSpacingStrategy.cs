namespace Sytazo.Windows.TextEditorPlus.Document
{
    /// <summary>
    /// 行间距策略枚举
    /// 当字体之间的行间距拥堵的时候需要考虑如何调整
    /// </summary>
    public enum LineSpacingStrategy
    {
        /// <summary>
        /// 覆盖其他行，超出原有行距的行间距将覆盖更下面的文本
        /// </summary>
        FullExpand,

        /// <summary>
        /// 首行常规行间距，以下减少 2px
        /// </summary>
        FirstLineShrink
    }
}
