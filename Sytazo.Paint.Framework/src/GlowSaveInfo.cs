/*
 * Stores a glow effect under the contract name "Glow": its color, opacity and blur radius. Each
 * value is a plain property over its own private field, and each is tagged with a member name that
 * the storage layer uses when it reads and writes the record.
 */
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint.Framework
{
    [SaveInfoContract("Glow", Description = "发光")]
    public class GlowSaveInfo : EffectSaveInfo
    {
        public GlowSaveInfo() : base()
        {

        }

        [SaveInfoMember("Color", Description = "发光颜色")]
        public Color Color { set => _color = value; get => _color; }
        private Color _color;


        [SaveInfoMember("Opacity", Description = "发光透明度")]
        public double Opacity { set => _opacity = value; get => _opacity; }
        private double _opacity;


        [SaveInfoMember("BlurRadius", Description = "发光模糊半径")]
        public double BlurRadius { set => _blurRadius = value; get => _blurRadius; }
        private double _blurRadius;
    }
}
