namespace Sytazo.Paint.Table
{
    /// <summary>
    /// The Try methods return false when the operation did not happen instead of throwing.
    /// </summary>
    public interface ITableClipboard
    {
        /// <summary>
        /// 尝试复制
        /// </summary>
        /// <returns></returns>
        bool TryCopy();

        /// <summary>
        /// 尝试粘贴
        /// </summary>
        /// <returns></returns>
        bool TryPaste();

        /// <summary>
        /// Tries to cut the current selection. Returns false if nothing was cut.
        /// </summary>
        bool TryCut();

        /// <summary>
        /// 从粘贴板解析表格
        /// </summary>
        /// <param name="saveInfo"></param>
        void SetTableFromClipboard(TableSaveInfo saveInfo);
    }
}
