/*
 * Holds a text outline's opacity, thickness and brush in storable form, compares instances field
 * by field through Converter.AreEquals, and builds FrameEffectArgs from them. ToEffectArgs clamps
 * the stored numbers in place before copying them, so calling it changes this object, and any
 * later Equals or save sees the clamped values.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Utils;
using Brush = Sytazo.Storage.Standard.Brush;

namespace Sytazo.Windows.TextEditorPlus.Storage
{
    /// <summary>
    ///     文本艺术框效果
    /// </summary>
    [SaveInfoContractAttribute("TextFrame", Description = "边框")]
    public class FrameEffectSaveInfo : EffectSaveInfo
    {
        /// <summary>
        ///     透明度
        /// </summary>
        [SaveInfoMemberAttribute("FrameOpacity", Description = "透明度")]
        public double FrameOpacity { get; set; }

        /// <summary>
        ///     宽度
        /// </summary>
        [SaveInfoMemberAttribute("FrameThinkness", Description = "宽度")]
        public double FrameThinkness { get; set; }

        /// <summary>
        ///     画刷
        /// </summary>
        [SaveInfoMemberAttribute("FrameBrush", Description = "画刷")]
        public Brush FrameBrush { get; set; }


        public override bool Equals(Object obj)
        {
            var save = obj as FrameEffectSaveInfo;

            if (save == null)
            {
                return false;
            }

            // Fields are checked in the order opacity, thickness, brush, and the first mismatch
            // returns false before the brushes are converted.
            if (!Converter.AreEquals(this.FrameOpacity, save.FrameOpacity))
            {
                return false;
            }

            if (!Converter.AreEquals(this.FrameThinkness, save.FrameThinkness))
            {
                return false;
            }

            if (!Converter.AreEquals((System.Windows.Media.Brush)this.FrameBrush, (System.Windows.Media.Brush)save.FrameBrush))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Hash is shared by all instances, because Converter.AreEquals may treat unequal raw values as equal.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }

        public override ITextEffectArgs ToEffectArgs()
        {
            // Thickness is kept within 0 to 400 and written back, so 450 becomes 400 and -3
            // becomes 0. NaN fails both comparisons and passes through unchanged.
            if (this.FrameThinkness > 400)
            {
                this.FrameThinkness = 400;
            }

            if (this.FrameThinkness < 0)
            {
                this.FrameThinkness = 0;
            }

            // Opacity is held to 0 to 1 in the same way: 1.5 becomes 1.0 and -0.2 becomes 0.
            if (this.FrameOpacity < 0)
            {
                this.FrameOpacity = 0;
            }

            if (this.FrameOpacity > 1.0)
            {
                this.FrameOpacity = 1.0;
            }

            // Only the brush is converted here, and the two numbers are copied as already clamped.
            var result = new FrameEffectArgs()
            {
                FrameBrush = (System.Windows.Media.Brush)this.FrameBrush,
                FrameThinkness = this.FrameThinkness,
                FrameOpacity = this.FrameOpacity
            };
            return result;
        }
    }
}
