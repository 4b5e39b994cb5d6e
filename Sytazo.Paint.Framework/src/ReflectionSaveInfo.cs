/*
 * Stores a reflection effect under the contract name "Reflection": a vertical offset, an opacity
 * and a brush used as the opacity mask. This record derives directly from EffectSaveInfo, not from
 * the shadow records. Each property is a plain wrapper over a private field, tagged with the
 * member name used for storage.
 */
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint.Framework
{
    [SaveInfoContract("Reflection", Description = "倒影")]
    public class ReflectionSaveInfo : EffectSaveInfo
    {
        public ReflectionSaveInfo() : base()
        {

        }

        [SaveInfoMember("OffsetY", Description = "Y轴偏移")]
        public double OffsetY { set => _offsetY = value; get => _offsetY; }
        private double _offsetY;

        [SaveInfoMember("Opacity", Description = "透明度")]
        public double Opacity { set => _opacity = value; get => _opacity; }
        private double _opacity;

        [SaveInfoMember("OpacityMask", Description = "渐变画刷")]
        public Brush OpacityMask { set => _opacityMask = value; get => _opacityMask; }
		private Brush _opacityMask;
    }
}
