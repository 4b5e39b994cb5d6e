namespace Sytazo.Paint.Features.SelectionBoxs
{
    /// <summary>
    ///     缩放模式
    /// </summary>
    public enum SimpleScaleMode
    {
        /// <summary>
        ///     全部等比
        /// </summary>
        All = 0,

        /// <summary>
        ///     等比
        /// </summary>
        Geometric = 1,

        /// <summary>
        ///     非等比
        /// </summary>
        Unilateral = 2
    }
}
