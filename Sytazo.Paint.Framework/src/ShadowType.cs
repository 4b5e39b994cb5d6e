namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Shadow presets, first perspective directions, then surrounding shadows. None is last rather
    /// than zero, so a default ShadowType is PerspectiveRightUp, not None.
    /// </summary>
    public enum ShadowType
    {
        /// <summary>
        /// 右上透视
        /// </summary>
        PerspectiveRightUp,

        /// <summary>
        /// 左上透视
        /// </summary>
        PerspectiveLeftUp,

        /// <summary>
        /// 右下透视
        /// </summary>
        PerspectiveRightDown,

        /// <summary>
        /// 左下透视
        /// </summary>
        PerspectiveLeftDown,

        /// <summary>
        /// 下透视
        /// </summary>
        PerspectiveDown,

        /// <summary>
        /// 四方向外部
        /// </summary>
        Arround,

        /// <summary>
        /// 向内135度
        /// </summary>
        Arround135,

        /// <summary>
        /// 向外225度
        /// </summary>
        Arround225,

        /// <summary>
        /// 向内180度
        /// </summary>
        Arround180,

        /// <summary>
        /// 没有阴影
        /// </summary>
        None,
    }
}
