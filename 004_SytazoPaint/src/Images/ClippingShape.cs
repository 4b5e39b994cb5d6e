namespace Sytazo.Paint.Images
{
    /// <summary>
    /// 裁剪形状
    /// </summary>
    public enum ClippingShape
    {
        /// <summary>
        /// 矩形
        /// </summary>
        Rectangle,
        /// <summary>
        /// 椭圆
        /// </summary>
        Ellipse,
        /// <summary>
        /// 其它形状
        /// </summary>
        Others
    }
}
