/*
 * Describes a fill effect as a brush that may be null plus an opacity, with a fixed priority of
 * 50. Equality looks at the brush through Converter.AreEquals, and ToSaveInfo turns the brush into
 * a storage brush for a FillEffectSaveInfo.
 */
using Sytazo.Diagnostics.Annotations;
using Sytazo.Storage;
using Sytazo.Windows.TextEditorPlus.Storage;
using Sytazo.Windows.TextEditorPlus.Utils;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    public class FillEffectArgs : ITextEffectArgs
    {
        [CanBeNull]
        public System.Windows.Media.Brush FillBrush
        {
            get => fillBrush;
            set => fillBrush = value;
        }

        /// <summary>
        /// 不透明度
        /// </summary>
        public double Opacity
        {
            get => opacity;
            set => opacity = value;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is FillEffectArgs that))
            {
                return false;
            }

            if (!Converter.AreEquals(FillBrush, that.FillBrush))
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            // Brushes are compared by value, so a constant keeps hashing consistent with Equals.
            return 0;
        }

        #region  ITextEffectArgsMember
        /// <summary>
        /// Fixed per type: HaloEffectArgs uses 10, FrameEffectArgs 40 and this type 50.
        /// </summary>
        public int Priority => 50;

        public ITextEffectArgs Clone()
        {
            // The brush is converted to Sytazo.Storage.Standard.Brush and back, the same
            // conversion ToSaveInfo starts with, so the copy holds whatever brush that round trip
            // yields.
            return new FillEffectArgs
            {
                FillBrush = (System.Windows.Media.Brush) (Sytazo.Storage.Standard.Brush) FillBrush
            };
        }

        public EffectSaveInfo ToSaveInfo()
        {
            return new FillEffectSaveInfo
            {
                FillBrush = (Sytazo.Storage.Standard.Brush) FillBrush
            };
        }

        #endregion

        private System.Windows.Media.Brush fillBrush;

        // 透明度范围为[0,1]
        private double opacity = 1.0;
    }
}
