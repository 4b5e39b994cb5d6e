namespace Sytazo.Paint.Table
{
    /// <summary>
    /// 表格皮肤类型枚举
    /// </summary>
    public enum TableSkinType
    {
        /// <summary>
        /// Member order sets the numeric values. None is not zero, so default(TableSkinType)
        /// is Gray.
        /// </summary>
        Gray,
        Blue,
        Red,
        Yellow,
        Dark,
        None,
        DarkBlue,
        DataLoader,
    }
}
