namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 变换行为。
    /// </summary>
    public enum TransformBehavior
    {
        /// <summary>
        /// 不支持变换。
        /// </summary>
        None = 0,

        /// <summary>
        /// 平移。
        /// </summary>
        Translate = 0x0001,

        /// <summary>
        /// 旋转。
        /// </summary>
        Rotate = 0x0002,

        /// <summary>
        /// 左侧中点变形。
        /// </summary>
        ScaleLeftCenter = 0x0003,

        /// <summary>
        /// 左上角变形。
        /// </summary>
        ScaleTopLeft = 0x0004,

        /// <summary>
        /// 上侧中点变形。
        /// </summary>
        ScaleTopCenter = 0x0005,

        /// <summary>
        /// 右上角变形。
        /// </summary>
        ScaleTopRight = 0x0006,

        /// <summary>
        /// 右侧中点变形。
        /// </summary>
        ScaleRightCenter = 0x0007,

        /// <summary>
        /// 右下角变形。
        /// </summary>
        ScaleBottomRight = 0x0008,

        /// <summary>
        /// 下侧中点变形。
        /// </summary>
        ScaleBottomCenter = 0x0009,

        /// <summary>
        /// 左下角变形。
        /// </summary>
        ScaleBottomLeft = 0x000a,

        /// <summary>
        /// 可对挤压和拉伸进行变换。
        /// </summary>
        /// <remarks>
        /// 文本框、文本、其它嵌入元素可以实现控制，包含WMF元素，以及SketchPad，
        /// 但由于形状类变换没有实现，故暂不启用。
        /// </remarks>
        Manipulate = 0x000b,

        /// <summary>
        /// 次级。
        /// </summary>
        /// <remarks>
        /// 用于文本框/文字的文本编辑状态。
        /// </remarks>
        Secondary = 0x000c,

        /// <summary>
        /// 手动控制的，此时不要按照键盘操作控制移动。
        /// </summary>
        Manual = 0x000d,

        /// <summary>
        /// 用于修改选择框的旋转中心的状态。
        /// </summary>
        ChangeRotateOrigin = 0x000e,
    }
}
