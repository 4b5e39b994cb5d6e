namespace Sytazo.Paint.Images
{
    /// <summary>
    /// 图片形状效果
    /// </summary>
    public enum PictureStyleType
    {
        /// <summary>
        /// 无
        /// </summary>
        None,
        /// <summary>
        /// 四周阴影效果
        /// </summary>
        ShadowAround,
        /// <summary>
        /// 倒影效果
        /// </summary>
        Reflection,
        /// <summary>
        /// 边框四周阴影
        /// </summary>
        FrameShadowAround,
        /// <summary>
        /// 边框底部阴影
        /// </summary>
        FrameShadowBottom,
        /// <summary>
        /// 边框四周内部阴影
        /// </summary>
        FrameInnerShadowAround
    }
}
