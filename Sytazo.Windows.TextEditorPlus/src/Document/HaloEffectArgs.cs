/*
 * Describes a halo effect by weight, halo opacity and colour, plus an opacity for the whole
 * character object, with a fixed priority of 10. Equals and GetHashCode both use exactly weight,
 * halo opacity and colour, so instances that compare equal hash alike and EffectArgsCollection's
 * summed hash stays consistent with its Equals. ToSaveInfo maps the three values into a
 * HaloEffectSaveInfo.
 */
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Storage;
using Sytazo.Windows.TextEditorPlus.Storage;
using Sytazo.Windows.TextEditorPlus.Utils;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    public class HaloEffectArgs : ITextEffectArgs
    {
        public double HaloWeight
        {
            get => haloWeight;
            set => haloWeight = value;
        }

        /// <summary>
        /// 不透明度。作用到整个字符对象
        /// </summary>
        public double Opacity
        {
            get => opacity;
            set => opacity = value;
        }

        public double HaloOpacity
        {
            get => haloOpacity;
            set => haloOpacity = value;
        }

        public Color HaloColor
        {
            get => haloColor;
            set => haloColor = value;
        }

        public override bool Equals(object obj)
        {
            if (obj is not HaloEffectArgs that)
            {
                return false;
            }

            // double.Equals compares exactly with no tolerance, and unlike the == operator it
            // treats NaN as equal to NaN.
            if (!HaloWeight.Equals(that.HaloWeight))
            {
                return false;
            }

            if (!HaloOpacity.Equals(that.HaloOpacity))
            {
                return false;
            }

            if (!HaloColor.Equals(that.HaloColor))
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            // Each field's hash is mixed in by multiplying by 397 and xoring; unchecked lets the
            // multiply wrap on overflow instead of throwing in a checked build.
            unchecked
            {
                int hash = HaloWeight.GetHashCode();
                hash = (hash * 397) ^ HaloOpacity.GetHashCode();
                hash = (hash * 397) ^ HaloColor.GetHashCode();
                return hash;
            }
        }

        #region ITextEffectArgsMember

        public int Priority => 10;

        public ITextEffectArgs Clone()
        {
            return new HaloEffectArgs
            {
                HaloWeight = HaloWeight,
                HaloOpacity = HaloOpacity,
                HaloColor = HaloColor
            };
        }

        public EffectSaveInfo ToSaveInfo()
        {
            // The save record's Opacity is taken from HaloOpacity and its Weight from HaloWeight;
            // the colour is converted to Sytazo.Storage.Standard.Color.
            return new HaloEffectSaveInfo {Color = (Sytazo.Storage.Standard.Color) HaloColor, Opacity = HaloOpacity, Weight = HaloWeight};
        }

        #endregion

        private double haloWeight;
        private double opacity = 1.0; // 不透明度
        private double haloOpacity = 1.0;
        private Color haloColor;
    }
}
