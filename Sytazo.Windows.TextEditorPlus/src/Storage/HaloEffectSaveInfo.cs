/*
 * Stores a glow's opacity, range and colour, compares and hashes them directly, and converts them
 * into HaloEffectArgs. Unlike the fill and outline types, Equals uses exact double equality and
 * Color.Equals rather than Converter.AreEquals, so the hash can be built from the same three
 * values. The serialized keys are Opacity, Weight and Color, and each attribute also lists a
 * Halo-prefixed alias.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Utils;
using Color = Sytazo.Storage.Standard.Color;

namespace Sytazo.Windows.TextEditorPlus.Storage
{
    /// <summary>
    ///     发光。
    /// </summary>
    [SaveInfoContractAttribute("TextHalo", Description = "发光")]
    public class HaloEffectSaveInfo : EffectSaveInfo
    {
        /// <summary>
        ///     不透明度
        /// </summary>
        [SaveInfoMemberAttribute("Opacity", Description = "不透明度", Aliases = new[] { "HaloOpacity" })]
        public double Opacity { get; set; }

        /// <summary>
        ///     范围
        /// </summary>
        [SaveInfoMemberAttribute("Weight", Description = "范围", Aliases = new[] { "HaloWeight" })]
        public double Weight { get; set; }

        /// <summary>
        ///     颜色
        /// </summary>
        [SaveInfoMemberAttribute("Color", Description = "颜色", Aliases = new[] { "HaloColor" })]
        public Color Color { get; set; }

        public override bool Equals(Object obj)
        {
            var save = obj as HaloEffectSaveInfo;

            if (save == null)
            {
                return false;
            }

            if (!this.Weight.Equals(save.Weight))
            {
                return false;
            }

            if (!this.Opacity.Equals(save.Opacity))
            {
                return false;
            }

            if (!this.Color.Equals(save.Color))
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Hash comes from Weight, Opacity and Color, matching Equals.
        /// </summary>
        public override int GetHashCode()
        {
            // unchecked lets the multiplication wrap on overflow instead of throwing in a checked
            // build. The odd multiplier 397 spreads the previous hash before each XOR.
            unchecked
            {
                int hash = this.Weight.GetHashCode();
                hash = (hash * 397) ^ this.Opacity.GetHashCode();
                // A null Color contributes 0, so hashing never dereferences it.
                hash = (hash * 397) ^ (this.Color?.GetHashCode() ?? 0);
                return hash;
            }
        }

        public override ITextEffectArgs ToEffectArgs()
        {
            // Opacity is clamped to 0 to 1 and Weight to 0 to 500, and both are written back onto
            // this object, so a Weight of 620 is stored as 500.
            if (this.Opacity < 0)
            {
                this.Opacity = 0;
            }

            if (this.Opacity > 1.0)
            {
                this.Opacity = 1.0;
            }

            if (this.Weight > 500)
            {
                this.Weight = 500;
            }

            if (this.Weight < 0)
            {
                this.Weight = 0;
            }

            // Color goes through the explicit conversion to System.Windows.Media.Color, and the
            // two numbers are copied as clamped.
            var result = new HaloEffectArgs()
            {
                HaloColor = (System.Windows.Media.Color)this.Color,
                HaloOpacity = this.Opacity,
                HaloWeight = this.Weight
            };
            return result;
        }
    }

}
