using Sytazo.Storage;

namespace Sytazo.Paint
{
    /// <summary>
    /// 投影保存信息。
    /// </summary>
    [SaveInfoContract("DropShadow", Description = "投影")]
    public class DropShadowSaveInfo : ShadowSaveInfo
    {
        /// <summary>
        /// Offset=sqrt(X方向偏移量^2+Y方向偏移量^2);
        /// </summary>
        [SaveInfoMember("Offset", Description = "投影的偏移量")]
        public double Offset { get; set; }

        /// <summary>
        /// 投影的角度（0,360]。角度以12点为0，顺时针旋转。
        /// </summary>
        [SaveInfoMember("Angle", Description = "投影的角度")]
        public double Angle { get; set; }
    }
}
