/*
 * Abstract shadow record under the contract name "Shadow" that holds what DropShadowSaveInfo and
 * PerspectiveShadowSaveInfo share: a fill brush, an opacity and a blur radius. Because it is
 * abstract, every instance is one of its derived records. Those records add their own members
 * alongside these three.
 */
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint.Framework
{
    [SaveInfoContract("Shadow", Description = "阴影")]
    public abstract class ShadowSaveInfo : EffectSaveInfo
    {
        protected ShadowSaveInfo() : base()
        {

        }

        [SaveInfoMember("ShadowBrush", Description = "阴影填充")]
        public Brush ShadowBrush { set => _shadow = value; get => _shadow; }
        /// <summary>
        /// Backing field for ShadowBrush, despite its shorter name.
        /// </summary>
        private Brush _shadow;


        [SaveInfoMember("Opacity", Description = "阴影透明度")]
        public double Opacity { set => _opacity = value; get => _opacity; }
        private double _opacity;


        [SaveInfoMember("BlurRadius", Description = "阴影模糊半径")]
        public double BlurRadius { set => _blurRadius = value; get => _blurRadius; }
        private double _blurRadius;
    }
}
