namespace Sytazo.Paint.Framework.Controls.Texts
{
    /// <summary>
    /// 边框类型。
    /// </summary>
    /// <remarks>
    /// 需注意顺序不要随便调整。
    /// </remarks>
    public enum BorderType
    {
        /// <summary>
        /// 没有边框。
        /// </summary>
        None,

        /// <summary>
        /// 正常。
        /// </summary>
        Normal,

        /// <summary>
        /// 虚线。
        /// </summary>
        Dash,

        /// <summary>
        /// 点横线。
        /// </summary>
        DotDash,

        /// <summary>
        /// 长点横线。
        /// </summary>
        LongDash
    }
}
