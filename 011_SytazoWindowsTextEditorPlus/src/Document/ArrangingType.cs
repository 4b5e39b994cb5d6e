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
        Mongolian
    }
}
