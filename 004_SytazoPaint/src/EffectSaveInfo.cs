using Sytazo.Storage;

namespace Sytazo.Paint
{
    /// <summary>特效保存信息。</summary>
    public abstract class EffectSaveInfo : SaveInfo
    {
        /// <summary>特效保存信息。</summary>
        protected EffectSaveInfo()
        {
        }
    }
}
