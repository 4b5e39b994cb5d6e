using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint
{
    /// <summary>阴影保存信息。</summary>
    [SaveInfoContract("Shadow", Description = "阴影")]
    public abstract class ShadowSaveInfo : EffectSaveInfo
    {
        /// <summary>阴影填充。</summary>
        [SaveInfoMember("ShadowBrush", Description = "阴影填充")]
        public Brush ShadowBrush { get; set; }

        /// <summary>阴影透明度。</summary>
        [SaveInfoMember("Opacity", Description = "阴影透明度")]
        public double Opacity { get; set; }

        /// <summary>模糊半径。</summary>
        [SaveInfoMember("BlurRadius", Description = "阴影模糊半径")]
        public double BlurRadius { get; set; }

        /// <summary>阴影保存信息。</summary>
        protected ShadowSaveInfo()
        {
        }
    }
}
