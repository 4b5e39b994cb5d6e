namespace Sytazo.Paint.Table
{
    /// <summary>
    /// Which dimension a table fits to. See IAdaptation.
    /// </summary>
    public enum TableAdaptationType
    {
        /// <summary>
        /// 适应宽度
        /// </summary>
        Width,
        /// <summary>
        /// 适应高度
        /// </summary>
        Height,
    }
}
