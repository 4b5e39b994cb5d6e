namespace Sytazo.Paint.Features.Transformation.Manipulation
{
    /// <summary>
    /// 变形模式
    /// </summary>
    public enum TransformMode
    {
        /// <summary>
        /// 无变换
        /// </summary>
        None = 0,

        /// <summary>
        /// 移动
        /// </summary>
        Translate = 1,

        /// <summary>
        /// 缩放
        /// </summary>
        Scale = 2,

        /// <summary>
        /// 旋转
        /// </summary>
        Rotate = 3
    }
}
