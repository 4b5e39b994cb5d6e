/*
 * Abstract base shared by the glow, reflection, soft-edge and shadow save records.
 */
using Sytazo.Storage;

namespace Sytazo.Paint.Framework
{
    public abstract class EffectSaveInfo : SaveInfo
    {
        protected EffectSaveInfo() : base()
        {

        }
    }
}
