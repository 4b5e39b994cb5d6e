/*
 * Holds the settings of a shadow text effect (direction, distance, opacity, blur and brush) and
 * supports value comparison, copying and conversion to ShadowEffectSaveInfo. Equals compares these
 * five values through Converter.AreEquals. GetHashCode returns one value for every instance, which
 * stays consistent with Equals.
 */
using System;
using System.Windows.Media;
using Sytazo.Windows.TextEditorPlus.Storage;
using Sytazo.Windows.TextEditorPlus.Utils;
using DualBrush = Sytazo.Storage.Standard.Brush;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    // Shadow模板文字效果
    public class ShadowEffectArgs : ITextEffectArgs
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

        private double _shadowDirection;
        public double ShadowDirection
        {
            get => _shadowDirection;
            set => _shadowDirection = value;
        }

        private double _shadowDistance;
        public double ShadowDistance
        {
            get => _shadowDistance;
            set => _shadowDistance = value;
        }

        /// <summary>
        /// Defaults to 1, while direction, distance and blur start at 0.
        /// </summary>
        private double _shadowOpacity = 1;
        public double ShadowOpacity
        {
            get => _shadowOpacity;
            set => _shadowOpacity = value;
        }

        private double _shadowBlur;
        public double ShadowBlur
        {
            get => _shadowBlur;
            set => _shadowBlur = value;
        }

        private Brush _shadowBrush;
        public Brush ShadowBrush
        {
            get => _shadowBrush;
            set => _shadowBrush = value;
        }

        /// <summary>
        /// Null or a non-shadow object returns false. Otherwise the first of the five settings that
        /// differs ends the comparison with false.
        /// </summary>
        public override bool Equals(object obj)
        {
            var s = obj as ShadowEffectArgs;
            if (s == null)
            {
                return false;
            }

            if (!Converter.AreEquals(ShadowDirection, s.ShadowDirection))
            {
                return false;
            }

            if (!Converter.AreEquals(ShadowDistance, s.ShadowDistance))
            {
                return false;
            }

            if (!Converter.AreEquals(ShadowOpacity, s.ShadowOpacity))
            {
                return false;
            }

            if (!Converter.AreEquals(ShadowBlur, s.ShadowBlur))
            {
                return false;
            }

            if (!Converter.AreEquals(ShadowBrush, s.ShadowBrush))
            {
                return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            return typeof(ShadowEffectArgs).GetHashCode();
        }

        /// <summary>
        /// 20 here, against 30 for PerspectiveEffectArgs and -1 for ReflectionEffectArgs.
        /// </summary>
        public int Priority => 20;

        /// <summary>
        /// The brush reference is assigned directly, so the clone and the source share the same
        /// Brush object. Opacity is not copied and starts at 1 in the clone.
        /// </summary>
        public ITextEffectArgs Clone()
        {
            return new ShadowEffectArgs
            {
                ShadowBlur = ShadowBlur,
                ShadowDirection = ShadowDirection,
                ShadowOpacity = ShadowOpacity,
                ShadowDistance = ShadowDistance,
                ShadowBrush = ShadowBrush
            };
        }

        /// <summary>
        /// The brush is converted to DualBrush, and the save info's Opacity takes ShadowOpacity.
        /// </summary>
        public EffectSaveInfo ToSaveInfo()
        {
            return new ShadowEffectSaveInfo()
            {
                Brush = (DualBrush)ShadowBrush,
                Blur = ShadowBlur,
                Direction = ShadowDirection,
                Distance = ShadowDistance,
                Opacity = ShadowOpacity
            };
        }
    }
}
