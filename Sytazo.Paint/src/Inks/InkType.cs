namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 墨迹类型
    /// </summary>
    public enum InkType
    {
        /// <summary>
        /// 画笔
        /// </summary>
        Pen,

        /// <summary>
        /// 图片
        /// </summary>
        Image,

        /// <summary>
        /// 长城
        /// </summary>
        Greatwall,

        /// <summary>
        /// 铁轨
        /// </summary>
        Railway,

        /// <summary>
        /// 大河
        /// </summary>
        River,

        /// <summary>
        /// 其它
        /// </summary>
        Others,

        /// <summary>
        /// 没有笔
        /// </summary>
        None,

        /// <summary>
        /// 平滑的普通笔迹（高精度书写）
        /// </summary>
        SmoothPen,
    }
}
