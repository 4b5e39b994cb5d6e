/*
 * Describes a frame effect by brush, thickness, frame opacity and an opacity for the whole
 * character object, with a fixed priority of 40. Equality compares frame opacity, thickness and
 * brush through Converter.AreEquals, and ToSaveInfo copies those three values into a
 * FrameEffectSaveInfo, converting the brush to the storage brush type.
 */
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Storage;
using Sytazo.Windows.TextEditorPlus.Storage;
using Sytazo.Windows.TextEditorPlus.Utils;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    public class FrameEffectArgs : ITextEffectArgs
    {
        /// <summary>
        /// 边框不透明度
        /// </summary>
        public double FrameOpacity
        {
            get => frameOpacity;
            set => frameOpacity = value;
        }

        /// <summary>
        /// 不透明度。作用到整个字符对象
        /// </summary>
        public double Opacity
        {
            get => opacity;
            set => opacity = value;
        }

        public double FrameThinkness
        {
            get => frameThinkness;
            set => frameThinkness = value;
        }

        public Brush FrameBrush
        {
            get => frameBrush;
            set => frameBrush = value;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is FrameEffectArgs that))
            {
                return false;
            }

            if (!Converter.AreEquals(FrameOpacity, that.FrameOpacity))
            {
                return false;
            }

            if (!Converter.AreEquals(FrameThinkness, that.FrameThinkness))
            {
                return false;
            }

            if (!Converter.AreEquals(FrameBrush, that.FrameBrush))
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            // A constant hash stays consistent with Equals however Converter.AreEquals judges the
            // doubles and the brush; inside EffectArgsCollection's summed hash a frame therefore
            // adds 0.
            return 0;
        }

        #region ITextEffectArgsMember

        public int Priority => 40;

        public ITextEffectArgs Clone()
        {
            // Thickness and frame opacity are copied as values; the brush goes through
            // Sytazo.Storage.Standard.Brush and back, as in FillEffectArgs.Clone.
            return new FrameEffectArgs
            {
                FrameOpacity = FrameOpacity,
                FrameThinkness = FrameThinkness,
                FrameBrush = (Brush) (Sytazo.Storage.Standard.Brush) FrameBrush
            };
        }

        public EffectSaveInfo ToSaveInfo()
        {
            return new FrameEffectSaveInfo
            {
                FrameBrush = (Sytazo.Storage.Standard.Brush) FrameBrush,
                FrameThinkness = FrameThinkness,
                FrameOpacity = FrameOpacity
            };
        }

        #endregion

        /// <summary>
        /// Frame opacity and overall opacity start fully opaque at 1.0; thickness starts at 0 and
        /// the brush is null until set.
        /// </summary>
        private double frameOpacity = 1.0;
        private double opacity = 1.0;
        private double frameThinkness;
        private Brush frameBrush;
    }
}
