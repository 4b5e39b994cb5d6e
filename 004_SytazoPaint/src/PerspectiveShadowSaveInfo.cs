using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint
{
    /// <summary>
    /// 透视阴影保存信息。
    /// </summary>
    [SaveInfoContract("PerspectiveShadow", Description = "透视阴影")]
    public class PerspectiveShadowSaveInfo : ShadowSaveInfo
    {
        /// <summary>
        /// 阴影Y轴偏移。
        /// </summary>
        [SaveInfoMember("OffsetY", Description = "Y轴偏移")]
        public double OffsetY { get; set; }

        /// <summary>
        /// 上下阴影的透视效果。
        /// M21/M22表示X方向的的透视变换比例，M21/M22表示Y方向的的透视变换比例
        ///  1   0
        ///-0.3 0.3
        /// </summary>
        [SaveInfoMember("ShadowMatrix", Description = "映射变换矩阵")]
        public Matrix ShadowMatrix { get; set; }
    }
}
