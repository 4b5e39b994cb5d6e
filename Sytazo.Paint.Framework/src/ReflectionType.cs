namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Reflection presets grouped in threes by gap, 0, 4 or 8 points, and end opacity. None is
    /// declared last, so it is not the default zero value; adding members before it changes its
    /// number.
    /// </summary>
    public enum ReflectionType
    {
        /// <summary>
        /// 无间距，结束透明度100%
        /// </summary>
        Reflection0Pt,

        /// <summary>
        /// 4磅下镜像，结束时不透明度100%
        /// </summary>
        Reflection4Pt,

        /// <summary>
        /// 8磅下镜像，结束时不透明度100%
        /// </summary>
        Reflection8Pt,

        /// <summary>
        /// 无间距，结束透明度50%
        /// </summary>
        Reflection0PtHalf,

        /// <summary>
        /// 4磅下镜像，结束透明度50%
        /// </summary>
        Reflection4PtHalf,

        /// <summary>
        /// 8磅下镜像，结束透明度50%
        /// </summary>
        Reflection8PtHalf,

        /// <summary>
        /// 无间距，结束时不透明度0%
        /// </summary>
        Reflection0PtAll,

        /// <summary>
        /// 4磅下镜像，结束时不透明度0%
        /// </summary>
        Reflection4PtAll,

        /// <summary>
        /// 8磅下镜像，结束时不透明度0%
        /// </summary>
        Reflection8PtAll,

        /// <summary>
        /// 没有镜像
        /// </summary>
        None,
    }
}
