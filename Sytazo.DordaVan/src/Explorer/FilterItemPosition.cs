namespace Sytazo.DordaVan.Explorer
{
    /// <summary>
    /// Tells a filter item where it sits in the filter bar, for example so the end items can be
    /// drawn differently.
    /// </summary>
    public enum FilterItemPosition
    {
        /// <summary>
        /// 过滤条目在过滤栏的中间。
        /// </summary>
        Middle,

        /// <summary>
        /// 过滤条目在过滤栏的第一个位置。
        /// </summary>
        First,

        /// <summary>
        ///  过滤条目在过滤栏的最后一个位置。
        /// </summary>
        Last
    }
}
