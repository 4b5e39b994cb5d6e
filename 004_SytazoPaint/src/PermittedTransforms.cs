/*
 * Bit flags for the transforms a shape allows. Bits 0 and 1 hold translate and rotate, bits 8 to
 * 15 hold the eight scale handles, bits 16 and 17 hold the fixed-ratio markers, bits 20 to 22 hold
 * the render-only transforms, and bits 24 and 25 hold flipping; the named combinations are built
 * from these.
 */
using System;

namespace Sytazo.Paint
{
    /// <summary>
    /// 允许操作的类型
    /// </summary>
    [Flags]
    public enum PermittedTransforms
    {
        /// <summary>
        /// 无。
        /// </summary>
        None = 0,

        //选择框角落缩放（左上角、右上角、右下角、左下角）
        TopLeftConerScale = 1 << 8,
        TopRightConerScale = 1 << 9,
        BottomRightCornerScale = 1 << 10,
        BottomLeftCornerScale = 1 << 11,

        //选择框中心缩放（上下左右）
        LeftCenterScale = 1 << 12,
        TopCenterScale = 1 << 13,
        RightCenterScale = 1 << 14,
        BottomCenterScale = 1 << 15,

        //平移
        Translate = 1 << 0,

        //旋转
        Rotate = 1 << 1,

        //选择框角落缩放
        CornerScale = TopLeftConerScale | TopRightConerScale | BottomRightCornerScale | BottomLeftCornerScale,
        //选择框中心缩放
        CenterScale = LeftCenterScale | TopCenterScale | RightCenterScale | BottomCenterScale,

        //全部缩放
        FullScale = CornerScale | CenterScale,

        //所有变换（缩放+平移+旋转）
        FreeTransform = FullScale | Translate | Rotate,

        //等比缩放标记
        FixedRatioByDefaultFlag = 1 << 16,
        FixedRatioFlag = 1 << 17,

        //等比缩放变换
        FixedRatioTransformByDefault = FixedRatioByDefaultFlag | FreeTransform,
        FixedRatioTransform = FixedRatioFlag | FreeTransform,

        //单类别变换
        //（选择框内）平移
        TranslateTransform = 1 << 20,
        //（选择框四周的缩放按钮）缩放
        ScaleTransform = 1 << 21,
        //（选择框上方的旋转按钮）旋转
        RotateTransform = 1 << 22,

        //渲染变换（不会改变框的大小，仅改变图形的呈现）
        RenderTransform = TranslateTransform | ScaleTransform | RotateTransform,

        //翻转标记
        FlippingFlag = 1 << 24 | 1 << 25,

        //不可与其他的交叉使用
        FreeRenderTransform = FreeTransform | RenderTransform,//全部变换（在自由变换的基础上具备渲染变换）
        /// <summary>
        /// Keeps only the corner handles plus translation: 0x20000 | 0xF00 | 1 | 0x100000 =
        /// 0x120F01, with no edge scaling and no rotation.
        /// </summary>
        FixedRatioScaleOnly = FixedRatioFlag | CornerScale | Translate | TranslateTransform,//等比缩放（保留角落缩放与平移的变换权限）
        FixedRatioScaleOnlyWithTransform = FixedRatioFlag | CornerScale | Translate | TranslateTransform | ScaleTransform,//等比缩放（保留角落缩放与平移的变换权限，增加缩放渲染变换）
        
        /// <summary>
        /// Equals FreeRenderTransform, 0xFF03 | 0x700000 = 0x70FF03, which has every free and
        /// render transform bit but no fixed-ratio or flipping bits.
        /// </summary>
        Default = FreeRenderTransform
    }
}
