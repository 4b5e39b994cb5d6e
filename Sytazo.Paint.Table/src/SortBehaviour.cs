namespace Sytazo.Paint.Table
{
    /// <summary>
    /// 表格排序行为
    /// </summary>
    public enum SortBehaviour
    {
        /// <summary>
        /// 升序
        /// </summary>
        Asc, 
        /// <summary>
        /// 降序
        /// </summary>
        Desc, 
        /// <summary>
        /// 初始
        /// </summary>
        Src, 
    }
}
