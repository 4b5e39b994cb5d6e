/*
 * Stored form of a text shadow, made of opacity, direction, distance, blur and brush. Each value
 * is saved under its member name and also matched by an alias prefixed with Shadow. Equals
 * compares all five values through Converter.AreEquals, and ToEffectArgs passes the instance to
 * EffectSaveInfoExtension to build the effect arguments used by the document.
 */
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using Sytazo.Windows.TextEditorPlus.Utils;
using System;
using System.Runtime.CompilerServices;

namespace Sytazo.Windows.TextEditorPlus.Storage
{
    /// <summary>
    ///     表示阴影的存储信息
    /// </summary>
    [SaveInfoContract("TextShadow", Description = "阴影")]
    public class ShadowEffectSaveInfo : EffectSaveInfo
    {
        /// <summary>
        ///     阴影不透明度
        /// </summary>
        [SaveInfoMember("Opacity", Description = "不透明度", Aliases = new string[] { "ShadowOpacity" })]
        public double Opacity { get; set; }

        /// <summary>
        ///     阴影所在角度
        /// </summary>
        [SaveInfoMember("Direction", Description = "角度", Aliases = new string[] { "ShadowDirection" })]
        public double Direction { get; set; }

        /// <summary>
        ///     偏离中心的距离
        /// </summary>
        [SaveInfoMember("Distance", Description = "距离", Aliases = new string[] { "ShadowDistance" })]
        public double Distance { get; set; }

        /// <summary>
        ///     阴影模糊半径
        /// </summary>
        [SaveInfoMember("Blur", Description = "模糊", Aliases = new string[] { "ShadowBlur" })]
        public double Blur { get; set; }

        /// <summary>
        ///     阴影画刷
        /// </summary>
        [SaveInfoMember("Brush", Description = "画刷", Aliases = new string[] { "ShadowBrush" })]
        public Brush Brush { get; set; }

        #region IEquatable

        /// <inheritdoc cref="Equals(object)"/>
        public override bool Equals(object? obj)
        {
            // Because the code uses as, null or any object that is not a ShadowEffectSaveInfo
            // compares unequal instead of throwing.
            var other = obj as ShadowEffectSaveInfo;
            if (other == null)
            {
                return false;
            }

            // Each check returns false at the first differing value. The order of the checks only
            // decides how early a mismatch ends the comparison.
            if (!Converter.AreEquals(this.Opacity, other.Opacity))
            {
                return false;
            }

            if (!Converter.AreEquals(this.Direction, other.Direction))
            {
                return false;
            }

            if (!Converter.AreEquals(this.Distance, other.Distance))
            {
                return false;
            }

            if (!Converter.AreEquals(this.Blur, other.Blur))
            {
                return false;
            }

            // The stored brushes are converted to WPF media brushes before comparing. Two storage
            // brushes therefore count as equal when Converter.AreEquals judges their converted
            // forms equal.
            if (!Converter.AreEquals((System.Windows.Media.Brush)this.Brush, (System.Windows.Media.Brush)other.Brush))
            {
                return false;
            }

            return true;
        }

        /// <inheritdoc cref="Equals(object)"/>
        public override int GetHashCode()
        {
            // Equals compares values with tolerance and converts brushes, so no field-based hash
            // can match it reliably; a shared constant keeps equal instances on equal hashes.
            return typeof(ShadowEffectSaveInfo).GetHashCode();
        }

        #endregion

        /// <inheritdoc />
        public override Document.ITextEffectArgs ToEffectArgs()
        {
            // Conversion is delegated to EffectSaveInfoExtension.ToEffectArgs, which receives this
            // instance.
            return EffectSaveInfoExtension.ToEffectArgs(this);
        }
    }
}
