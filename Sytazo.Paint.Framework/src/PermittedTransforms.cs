using System;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 容许的变换组合。
    /// </summary>
    [Flags]
    public enum PermittedTransforms
    {
        /// <summary>
        /// 不可变。
        /// </summary>
        None = 0,

        /// <summary>
        /// 左上角拖拽变化。
        /// </summary>
        TopLeftConerScale = 1 << 8,

        /// <summary>
        /// 右上角拖拽变化。
        /// </summary>
        TopRightConerScale = 1 << 9,

        /// <summary>
        /// 右下角拖拽变化。
        /// </summary>
        BottomRightCornerScale = 1 << 10,

        /// <summary>
        /// 左下角拖拽变化。
        /// </summary>
        BottomLeftCornerScale = 1 << 11,

        /// <summary>
        /// 左中点拖拽变化。
        /// </summary>
        LeftCenterScale = 1 << 12,

        /// <summary>
        /// 上中点拖拽变化。
        /// </summary>
        TopCenterScale = 1 << 13,

        /// <summary>
        /// 右中点拖拽变化。
        /// </summary>
        RightCenterScale = 1 << 14,

        /// <summary>
        /// 下中点拖拽变化。
        /// </summary>
        BottomCenterScale = 1 << 15,

        /// <summary>
        /// 位移变化。
        /// </summary>
        Translate = 1 << 0,

        /// <summary>
        /// 旋转变化。
        /// </summary>
        Rotate = 1 << 1,

        /// <summary>
        /// 左右两个中点的变形。
        /// </summary>
        HorizontalCenterScale = LeftCenterScale | RightCenterScale,

        /// <summary>
        /// 上下两个中点的变形。
        /// </summary>
        VerticalCenterScale = TopCenterScale | BottomCenterScale,

        /// <summary>
        /// 四个角的变形。
        /// </summary>
        CornerScale = 0x0f << 8,

        /// <summary>
        /// 上下左右四个中点的变形。
        /// </summary>
        CenterScale = 0x0f << 12,

        /// <summary>
        /// 上下左右及四个角的变形。
        /// </summary>
        FullScale = 0xff << 8,

        /// <summary>
        /// 自由变换。
        /// </summary>
        /// <remarks>  自由变换包含边界变换和RenderTransform变换。</remarks>
        FreeTransform = Translate | Rotate | FullScale,

        /// <summary>
        /// 默认缩放等比例
        /// </summary>
        FixedRatioByDefaultFlag = 1 << 16,

        /// <summary>
        /// 可设置保持缩放比例，同shift快捷键
        /// </summary>
        FixedRatioFlag = 1 << 17,

        /// <summary>
        /// 默认缩放等比例下的变换
        /// </summary>
        /// <remarks>  自由变换包含边界变换和RenderTransform变换。</remarks>
        FixedRatioTransformByDefault = Translate | Rotate | FullScale | FixedRatioByDefaultFlag,

        /// <summary>
        /// 可设置保持缩放比例下的变换
        /// </summary>
        /// <remarks>  自由变换包含边界变换和RenderTransform变换。</remarks>
        FixedRatioTransform = Translate | Rotate | FullScale | FixedRatioFlag,

        /// <summary>
        /// 渲染的Tranlate先导
        /// </summary>
        TranslateTransform = 1 << 20,

        /// <summary>
        /// 渲染的Scale先导
        /// </summary>
        ScaleTransform = 1 << 21,

        /// <summary>
        /// 渲染的Rotate先导
        /// </summary>
        RotateTransform = 1 << 22,

        /// <summary>
        /// 渲染变换, 全部变换均以渲染进行控制
        /// </summary>
        RenderTransform = ScaleTransform | RotateTransform | TranslateTransform,

        /// <summary>
        /// 翻转
        /// </summary>
        FlippingFlag = 0x03 << 24,

        /// <summary>
        /// 可平移及四角缩放。
        /// </summary>
        TranslateAndScale = Translate | CornerScale,

        /// <summary>
        /// 可翻转，默认等比例缩放。
        /// </summary>
        FlippingWithRatio = FlippingFlag | FixedRatioByDefaultFlag,

        /// <summary>
        /// 可被橡皮裁剪。
        /// </summary>
        EraserClip = 1 << 26,

        /// <summary>
        /// 可还原。
        /// </summary>
        CanBeRestored = 1 << 27,

        /// <summary>
        /// 可斜切（含旋转子元素的组合不能单向缩放时给出）。
        /// </summary>
        CanSkew = 1 << 28,

        /// <summary>
        /// 三维变换。
        /// </summary>
        ThreeDimensionedMask = 1 << 29,

        /// <summary>
        /// 自由渲染变换
        /// 没有默认按比例缩放
        /// </summary>
        FreeRenderTransform = FreeTransform | RenderTransform,

        /// <summary>
        /// 固定比例渲染变换
        /// 只可缩放
        /// </summary>
        FixedRatioScaleOnly = Translate | CornerScale | FixedRatioFlag | TranslateTransform,

        /// <summary>
        /// 固定比例渲染变换
        /// 可缩放及位移
        /// </summary>
        FixedRatioScaleOnlyWithTransform = FixedRatioScaleOnly | ScaleTransform,

        /// <summary>
        /// 默认的元素容许的变换。
        /// </summary>
        /// <remarks>
        /// 目前默认和自由变换相同。
        /// </remarks>
        Default = FreeRenderTransform,
    }
}
