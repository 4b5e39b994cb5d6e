namespace Sytazo.Paint.Table
{
    /// <summary>
    /// Implemented by tables that resize to fit, by row height or by column width.
    /// </summary>
    public interface IAdaptation
    {
        /// <summary>
        /// 通过行高，适应高度
        /// </summary>
        void AdjustByRowHeight();

        /// <summary>
        /// 通过列宽，适应宽度
        /// </summary>
        void AdjustByColumnWidth();
    }
}
