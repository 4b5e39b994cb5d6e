/*
 * Holds the stored settings of a perspective text effect (opacity, angle, depth, blur and a brush)
 * and turns them into Document.PerspectiveEffectArgs. The five properties read and write plain
 * backing fields with no checks, so any value can be held until ToEffectArgs runs. That method
 * first clamps opacity, blur and depth in place through the setters, and only then copies all five
 * values into a new args object, so calling it changes this instance. Equals compares the same
 * five values one by one through Utils.Converter.AreEquals.
 */
using System;
using Sytazo.Storage;

namespace Sytazo.Windows.TextEditorPlus.Storage
{
    /// <summary>
    /// 表示透视特效类。
    /// </summary>
    [SaveInfoContract("TextPerspective", Description = "透视")]
    public class PerspectiveEffectSaveInfo : EffectSaveInfo
    {
        /// <summary>
        /// 获取或设置当前的不透明度。
        /// </summary>
        [SaveInfoMember("Opacity", Description = "不透明度", Aliases = new string[] { "PerspectiveOpacity" })]
        public double Opacity
        {
            get => this.opacity;
            set => this.opacity = value;
        }
        /// <summary>
        /// 获取或设置当前透视效果的角度。
        /// </summary>
        [SaveInfoMember("Angle", Description = "角度", Aliases = new string[] { "PerspectiveAngle" })]
        public double Angle
        {
            get => this.angle;
            set => this.angle = value;
        }
        /// <summary>
        /// 获取或设置当前透视效果的深度。
        /// </summary>
        [SaveInfoMember("Depth", Description = "深度", Aliases = new string[] { "PerspectiveDepth" })]
        public double Depth
        {
            get => this.depth;
            set => this.depth = value;
        }
        /// <summary>
        /// 获取或设置当前透视效果的模糊度。
        /// </summary>
        [SaveInfoMember("Blur", Description = "模糊", Aliases = new string[] { "PerspectiveBlur" })]
        public double Blur
        {
            get => this.blur;
            set => this.blur = value;
        }
        /// <summary>
        /// 获取或设置当前使用的画刷。
        /// </summary>
        [SaveInfoMember("Brush", Description = "画刷", Aliases = new string[] { "PerspectiveBrush" })]
        public Sytazo.Storage.Standard.Brush Brush
        {
            get => this.brush;
            set => this.brush = value;
        }

        /// <summary>
        /// These backing fields can hold any value; nothing limits them until ToEffectArgs writes
        /// clamped values back.
        /// </summary>
        private double opacity;
        private double angle;
        private double depth;
        private double blur;
        private Sytazo.Storage.Standard.Brush brush;

        /// <summary>
        /// 获取一个值，指示当前对象与指定的对象是否相等。
        /// </summary>
        /// <param name="obj">要进行比较的对象。</param>
        /// <returns>如果两个对象相等则为 true，否则为 false。</returns>
        public override bool Equals(object obj)
        {
            // The as cast yields null both for a null argument and for an object of another type,
            // and either case returns false; an instance of a derived type still passes the cast.
            PerspectiveEffectSaveInfo target = obj as PerspectiveEffectSaveInfo;
            if (target == null)
            {
                return false;
            }
            // The values are checked in a fixed order, and the first one that differs ends the
            // comparison with false.
            if (!Utils.Converter.AreEquals(this.Opacity, target.Opacity))
            {
                return false;
            }
            if (!Utils.Converter.AreEquals(this.Angle, target.Angle))
            {
                return false;
            }
            if (!Utils.Converter.AreEquals(this.Depth, target.Depth))
            {
                return false;
            }
            if (!Utils.Converter.AreEquals(this.Blur, target.Blur))
            {
                return false;
            }
            if (!Utils.Converter.AreEquals(this.Brush, target.Brush))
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
            // Opacity is held to 0..1, so 1.5 becomes 1 and -0.2 becomes 0. A NaN fails both tests
            // and passes through unchanged.
            if (this.Opacity < 0)
            {
                this.Opacity = 0;
            }
            if (this.Opacity > 1)
            {
                this.Opacity = 1;
            }
            if (this.Blur < 0)
            {
                this.Blur = 0;
            }
            // Blur has a wider range than the other values, 0..200, so a blur of 250 is stored
            // back as 200.
            if (this.Blur > 200)
            {
                this.Blur = 200;
            }
            // Depth uses the same 0..1 range as opacity.
            if (this.Depth < 0)
            {
                this.Depth = 0;
            }
            if (this.Depth > 1)
            {
                this.Depth = 1;
            }
            // Angle and Brush are passed on without any check, while the other three values are
            // copied after clamping. Because the clamps were written back, reading the properties
            // after this call returns the clamped values.
            return new Document.PerspectiveEffectArgs()
            {
                PerspectiveBrush = this.Brush,
                PerspectiveAngle = this.Angle,
                PerspectiveBlur = this.Blur,
                PerspectiveDepth = this.Depth,
                PerspectiveOpacity = this.Opacity
            };
        }
    }
}
