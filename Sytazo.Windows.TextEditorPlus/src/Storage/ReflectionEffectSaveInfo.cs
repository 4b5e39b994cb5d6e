/*
 * Holds the stored settings of a text reflection effect (opacity, depth and distance) and turns
 * them into Document.ReflectionEffectArgs. The properties read and write their backing fields
 * unchecked, and ToEffectArgs clamps them in place before copying, so converting the object
 * changes the object itself. Equals compares the three values in turn through
 * Utils.Converter.AreEquals and stops at the first one that differs.
 */
using System;
using Sytazo.Storage;

namespace Sytazo.Windows.TextEditorPlus.Storage
{
    /// <summary>
    /// 表示映像特效类。
    /// </summary>
    [SaveInfoContract("TextReflection", Description = "映像")]
    public class ReflectionEffectSaveInfo : EffectSaveInfo
    {
        /// <summary>
        /// 获取或设置当前的不透明度。
        /// </summary>
        [SaveInfoMember("Opacity", Description = "不透明度", Aliases = new string[] { "ReflectionOpacity" })]
        public double Opacity
        {
            get => this.opacity;
            set => this.opacity = value;
        }
        /// <summary>
        /// 获取或设置当前映像效果的深度。
        /// </summary>
        [SaveInfoMember("Depth", Description = "深度", Aliases = new string[] { "ReflectionDepth" })]
        public double Depth
        {
            get => this.depth;
            set => this.depth = value;
        }
        /// <summary>
        /// 获取或设置当前映像效果的距离。
        /// </summary>
        [SaveInfoMember("Distance", Description = "距离", Aliases = new string[] { "ReflectionDistance" })]
        public double Distance
        {
            get => this.distance;
            set => this.distance = value;
        }

        /// <summary>
        /// These backing fields can hold any double, including values outside the ranges that
        /// ToEffectArgs enforces.
        /// </summary>
        private double opacity;
        private double depth;
        private double distance;

        /// <summary>
        /// 获取一个值，指示当前对象与指定的对象是否相等。
        /// </summary>
        /// <param name="obj">要进行比较的对象。</param>
        /// <returns>如果两个对象相等则为 true，否则为 false。</returns>
        public override bool Equals(object obj)
        {
            // A null argument or an object of another type makes the cast null and the result
            // false.
            ReflectionEffectSaveInfo target = obj as ReflectionEffectSaveInfo;
            if (target == null)
            {
                return false;
            }
            if (!Utils.Converter.AreEquals(this.Opacity, target.Opacity))
            {
                return false;
            }
            if (!Utils.Converter.AreEquals(this.Depth, target.Depth))
            {
                return false;
            }
            if (!Utils.Converter.AreEquals(this.Distance, target.Distance))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 获取一个值，指示当前对象的哈希码。
        /// </summary>
        /// <returns>哈希码。</returns>
        public override int GetHashCode()
        {
            // Equals compares the values through Utils.Converter.AreEquals, so only a constant hash stays consistent with it.
            return 0;
        }

        /// <summary>
        /// 将当前对象转换为可用于表示文档格式的对象。
        /// </summary>
        /// <returns>表示文档格式的对象。</returns>
        public override Document.ITextEffectArgs ToEffectArgs()
        {
            // Opacity and depth are held to 0..1, so an opacity of 1.3 is stored back as 1 and a
            // depth of -0.5 as 0.
            if (this.Opacity < 0d)
            {
                this.Opacity = 0d;
            }
            if (this.Opacity > 1d)
            {
                this.Opacity = 1d;
            }
            if (this.Depth < 0d)
            {
                this.Depth = 0d;
            }
            if (this.Depth > 1)
            {
                this.Depth = 1;
            }
            // Distance has only a lower bound: -4 becomes 0, while 500 is kept as it is.
            if (this.Distance < 0d)
            {
                this.Distance = 0d;
            }
            // The args receive the clamped values, and the same values stay in this object's
            // properties after the call.
            return new Document.ReflectionEffectArgs()
            {
                ReflectionDepth = this.Depth,
                ReflectionDistance = this.Distance,
                ReflectionOpacity = this.Opacity
            };
        }
    }
}
