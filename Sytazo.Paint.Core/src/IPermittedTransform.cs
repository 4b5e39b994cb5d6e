using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace Sytazo.Paint
{
    /// <summary>
    /// 获取元素允许的形变种类。
    /// </summary>
    public interface IPermittedTransform
    {
        /// <summary>
        /// The element's allowed transforms; the system rejects any transform whose bit is not set
        /// here.
        /// </summary>
        PermittedTransforms PermittedTransform { get; }
    }

    /// <summary>
    /// 表示一个元素可被形变的种类。<see cref="IPermittedTransform"/>
    /// 通过定义形变的种类使系统不执行拒绝的形变，因此逻辑有非法
    /// 形变的存在，也不会影响元素和系统原有的形状。
    /// </summary>
    [Flags]
    public enum PermittedTransforms
    {
        /// <summary>
        /// 不允许任何形变。
        /// </summary>
        None = 0,

        /// <summary>
        /// 允许左上角的放缩形变。
        /// </summary>
        LeftTopConerScale = 1 << 8,

        /// <summary>
        /// 允许右上角的放缩形变。
        /// </summary>
        RightTopConerScale = 1 << 9,

        /// <summary>
        /// 允许右下角的放缩形变。
        /// </summary>
        RightBottomCornerScale = 1 << 10,

        /// <summary>
        /// 允许左下角的放缩形变。
        /// </summary>
        LeftBottomCornerScale = 1 << 11,

        /// <summary>
        /// 允许左边中线处的放缩形变。
        /// </summary>
        LeftCenterScale = 1 << 12,

        /// <summary>
        /// 允许上边中线处的放缩形变。
        /// </summary>
        TopCenterScale = 1 << 13,

        /// <summary>
        /// 允许右边中线处的放缩形变。
        /// </summary>
        RightCenterScale = 1 << 14,

        /// <summary>
        /// 允许下边中线处的放缩形变。
        /// </summary>
        BottomCenterScale = 1 << 15,

        /// <summary>
        /// 允许平移形变。若该位未被标记，则平移形变将被拒绝。
        /// </summary>
        Translate = 1,

        /// <summary>
        /// 允许旋转形变。若该位未被标记，则旋转形变将被拒绝。
        /// </summary>
        Rotate = 1 << 1,

        /// <summary>
        /// 允许四角上的放缩形变，包括失去当前宽高比例的放缩和翻转。
        /// </summary>
        CornerScale = 3840,

        /// <summary>
        /// 允许四边中线处的放缩形变，包括失去当前宽高比例的放缩和翻转。
        /// </summary>
        CenterScale = 1 << 12 | 1 << 13 | 1 << 14 | 1 << 15,

        /// <summary>
        /// 允许四角与四边中线处的放缩形变。
        /// </summary>
        /// <remarks>允许四角放缩和四边放缩形变。在翻转的情况下允许进行另一维度的伸缩。</remarks>
        FullScale = CornerScale | CenterScale,

        /// <summary>
        /// 允许一切形变，该形变等价于<see cref="FullScale"/> | <see cref="Translate"/> | <see cref="Rotate"/>。
        /// </summary>
        FreeTransform = FullScale | Translate | Rotate,

        /// <summary>
        /// 使<see cref="CornerScale"/>变为保持宽高比例的放缩。
        /// </summary>
        FixedRatioByDefaultFlag = 1 << 16,

        /// <summary>
        /// 置<see cref="CornerScale"/>保持当前宽高比。对四边的放缩造成影响。
        /// </summary>
        FixedRatioFlag = 1 << 17,

        /// <summary>
        /// 图片默认的形变模式。该种模式允许图片进行平移、旋转和保持当前宽高比的放缩形变。
        /// </summary>
        /// <remarks>保留比例放缩、平移和旋转。此种情况的影响：四边的放缩将保持宽高比例进行放缩。</remarks>
        FixedRatioTransformByDefault = FixedRatioByDefaultFlag | FreeTransform,

        /// <summary>
        /// 保持当前宽高比例的放缩、平移与旋转。此模式中的平移与旋转会导致图片的宽高发生变化。
        /// </summary>
        /// <remarks>保留比例放缩、平移和旋转。</remarks>
        FixedRatioTransform = FixedRatioFlag | FreeTransform,

        /// <summary>
        /// 置放缩变换的元素不会发生镜像效果。
        /// </summary>
        NoFlippingFlag = 1 << 20 | 1 << 21,

        /// <summary>
        /// 保持当前宽高比的平移、旋转与放缩模式，且放缩时不允许翻转。
        /// </summary>
        FixedRatioScaleButNoFlip = FixedRatioFlag | NoFlippingFlag | FreeTransform,

        /// <summary>
        /// 保持当前宽高比的只有平移与放缩行为的模式，且不允许放缩时影响原有的宽高比。
        /// </summary>
        FixedRatioTransformWidthNeitherRotationNorFlipping = FixedRatioFlag | NoFlippingFlag | CornerScale | Translate
    }
}
