namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 线段类型。
    /// </summary>
    /// <remarks>
    /// 需注意顺序不要随便调整。
    /// </remarks>
    public enum LineType
    {
        /// <summary>
        /// 没有线段（空线段）。
        /// </summary>
        None,

        /// <summary>
        /// 正常实线。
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
        LongDash,

        /// <summary>
        /// 箭头开始。
        /// </summary>
        StartArrow,

        /// <summary>
        /// 箭头结束。
        /// </summary>
        EndArrow,

        /// <summary>
        /// 双向箭头。
        /// </summary>
        DoubleArrow,

        /// <summary>
        /// 短划线箭头开始
        /// </summary>
        StartDotArrow,

        /// <summary>
        /// 短划线箭头结束
        /// </summary>
        EndDotArrow,

        /// <summary>
        /// 短划线双向箭头
        /// </summary>
        DoubleDotArrow,
    }
}
