/*
 * Attaches an AnimationProperty value to a property. Because AllowMultiple is true, one property
 * can carry several of these attributes, each holding a single value that is fixed at construction
 * and read back through AnimationProperty.
 */
using System;

namespace Sytazo.Paint.Animation.Effects.Animations
{
    /// <summary>
    /// 动画参数的特性。
    /// </summary>
    /// <remarks>
    /// 标记为允许多次使用。
    /// </remarks>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class AnimationPropertyAttribute : Attribute
    {
        private readonly AnimationProperty m_animationProperty;

        /// <summary>
        /// 初始化动画属性的特性。
        /// </summary>
        public AnimationPropertyAttribute(AnimationProperty animationProperty)
        {
            m_animationProperty = animationProperty;
        }

        /// <summary>
        /// 动画属性。
        /// </summary>
        public AnimationProperty AnimationProperty => m_animationProperty;
    }
}
