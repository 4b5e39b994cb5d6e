/*
 * Holds the settings of a perspective text effect (angle, depth, opacity, blur and brush) and
 * supports value comparison, copying and conversion to PerspectiveEffectSaveInfo for storage.
 * Equals compares the five perspective values through Converter.AreEquals. GetHashCode returns the
 * same value for every instance, which stays consistent with Equals and leaves hash-based lookups
 * to decide by Equals.
 */
using System;
using System.Windows.Media;
using Sytazo.Windows.TextEditorPlus.Storage;
using Sytazo.Windows.TextEditorPlus.Utils;
using DualBrush = Sytazo.Storage.Standard.Brush;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    public class PerspectiveEffectArgs : ITextEffectArgs
    {
        /// <summary>
        /// Defaults to 1. It is not compared in Equals, not copied by Clone and not written by
        /// ToSaveInfo.
        /// </summary>
        private double _opacity = 1;
        public double Opacity
        {
            get => _opacity;
            set => _opacity=value;
        }

        private double perspectiveAngle;
        public double PerspectiveAngle
        {
            get => perspectiveAngle;
            set => perspectiveAngle = value;
        }

        private double perspectiveDepth;
        public double PerspectiveDepth
        {
            get => perspectiveDepth;
            set => perspectiveDepth = value;
        }

        /// <summary>
        /// Defaults to 1, while the other numeric perspective settings start at 0.
        /// </summary>
        private double perspectiveOpacity = 1d;
        public double PerspectiveOpacity
        {
            get => perspectiveOpacity;
            set => perspectiveOpacity = value;
        }

        private double perspectiveBlur;
        public double PerspectiveBlur
        {
            get => perspectiveBlur;
            set => perspectiveBlur = value;
        }

        private Brush perspectiveBrush;
        public Brush PerspectiveBrush
        {
            get => perspectiveBrush;
            set => perspectiveBrush = value;
        }

        public override bool Equals(object obj)
        {
            var p = obj as PerspectiveEffectArgs;
            if (p == null)
            {
                return false;
            }

            if (!Converter.AreEquals(PerspectiveAngle, p.PerspectiveAngle))
            {
                return false;
            }

            if (!Converter.AreEquals(PerspectiveDepth, p.PerspectiveDepth))
            {
                return false;
            }

            if (!Converter.AreEquals(PerspectiveOpacity, p.PerspectiveOpacity))
            {
                return false;
            }

            if (!Converter.AreEquals(PerspectiveBlur, p.PerspectiveBlur))
            {
                return false;
            }

            if (!Converter.AreEquals(PerspectiveBrush, p.PerspectiveBrush))
            {
                return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            return typeof(PerspectiveEffectArgs).GetHashCode();
        }

        /// <summary>
        /// A fixed value per effect type: 30 here, 20 for ShadowEffectArgs and -1 for
        /// ReflectionEffectArgs.
        /// </summary>
        public int Priority => 30;

        /// <summary>
        /// Opacity is not assigned, so the copy starts at 1. The brush goes through the explicit
        /// conversion to DualBrush and back to Brush.
        /// </summary>
        public ITextEffectArgs Clone()
        {
            return new PerspectiveEffectArgs
            {
                PerspectiveAngle = PerspectiveAngle,
                PerspectiveDepth = PerspectiveDepth,
                PerspectiveOpacity = PerspectiveOpacity,
                PerspectiveBlur = PerspectiveBlur,
                PerspectiveBrush = (Brush)(DualBrush)PerspectiveBrush
            };
        }

        /// <summary>
        /// Maps to the save info's shorter names. Its Opacity takes PerspectiveOpacity, and the
        /// brush is converted to DualBrush.
        /// </summary>
        public EffectSaveInfo ToSaveInfo()
        {
            return new PerspectiveEffectSaveInfo()
            {
                Brush = (DualBrush)PerspectiveBrush,
                Angle = PerspectiveAngle,
                Blur = PerspectiveBlur,
                Depth = PerspectiveDepth,
                Opacity = PerspectiveOpacity
            };
        }
    }
}
