namespace Sytazo.Paint.Table
{
    /// <summary>
    /// 表格线的虚实样式，对应 <see cref="Framework.DashCollection" /> 中的线型。
    /// </summary>
    public enum DashStyleType
    {
        /// <summary>
        /// 无表格线
        /// </summary>
        None,

        /// <summary>
        /// 实线
        /// </summary>
        Solid,

        /// <summary>
        /// 默认线型
        /// </summary>
        Normal,

        Dash,

        Stitche,

        DotDash,

        LongDash
    }
}
