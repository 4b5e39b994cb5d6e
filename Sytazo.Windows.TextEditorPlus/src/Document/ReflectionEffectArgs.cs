/*
 * Holds the settings of a reflection text effect (opacity, depth and distance) and supports value
 * comparison, copying and conversion to ReflectionEffectSaveInfo. Unlike the perspective and
 * shadow effects it has no brush.
 */
using System;
using Sytazo.Windows.TextEditorPlus.Storage;
using Sytazo.Windows.TextEditorPlus.Utils;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    /// <summary>
    /// 倒影效果
    /// </summary>
    public class ReflectionEffectArgs : ITextEffectArgs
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

        /// <summary>
        /// Defaults to 1, while depth and distance start at 0.
        /// </summary>
        private double _reflectOpacity=1;
        public double ReflectionOpacity
        {
            get => _reflectOpacity;
            set => _reflectOpacity = value;
        }

        private double reflectionDepth;
        public double ReflectionDepth
        {
            get => reflectionDepth;
            set => reflectionDepth = value;
        }

        private double reflectionDistance;
        public double ReflectionDistance
        {
            get => reflectionDistance;
            set => reflectionDistance = value;
        }


        /// <summary>
        /// Only ReflectionOpacity, ReflectionDepth and ReflectionDistance take part, each compared
        /// through Converter.AreEquals. Null or any other type returns false.
        /// </summary>
        public override bool Equals(object obj)
        {
            var r = obj as ReflectionEffectArgs;
            if (r == null)
            {
                return false;
            }

            if (!Converter.AreEquals(ReflectionOpacity, r.ReflectionOpacity))
            {
                return false;
            }

            if (!Converter.AreEquals(ReflectionDepth, r.ReflectionDepth))
            {
                return false;
            }

            if (!Converter.AreEquals(ReflectionDistance, r.ReflectionDistance))
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            // All instances share one hash code, so objects that Equals treats as equal always
            // hash alike.
            return typeof(ReflectionEffectArgs).GetHashCode();
        }

        /// <summary>
        /// -1 here, against 20 for ShadowEffectArgs and 30 for PerspectiveEffectArgs.
        /// </summary>
        public int Priority => -1;

        public ITextEffectArgs Clone()
        {
            return new ReflectionEffectArgs
            {
                ReflectionOpacity = ReflectionOpacity,
                ReflectionDepth = ReflectionDepth,
                ReflectionDistance = ReflectionDistance
            };
        }

        /// <summary>
        /// The save info's Opacity takes ReflectionOpacity.
        /// </summary>
        public EffectSaveInfo ToSaveInfo()
        {
            return new ReflectionEffectSaveInfo()
            {
                Depth = ReflectionDepth,
                Distance = ReflectionDistance,
                Opacity = ReflectionOpacity
            };
        }
    }
}
