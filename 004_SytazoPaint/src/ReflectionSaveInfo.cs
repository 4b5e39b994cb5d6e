using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint
{
    /// <summary>倒影保存信息。</summary>
    [SaveInfoContract("Reflection", Description = "倒影")]
    public class ReflectionSaveInfo : EffectSaveInfo
    {
        /// <summary>倒影Y轴偏移。</summary>
        [SaveInfoMember("OffsetY", Description = "Y轴偏移")]
        public double OffsetY { get; set; }

        /// <summary>倒影透明度。</summary>
        [SaveInfoMember("Opacity", Description = "透明度")]
        public double Opacity { get; set; }

        /// <summary>倒影渐变画刷。</summary>
        [SaveInfoMember("OpacityMask", Description = "渐变画刷")]
        public Brush OpacityMask { get; set; }
    }
}
