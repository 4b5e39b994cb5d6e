/*
 * Ripple transition: once the EffectAnimation constructor has set the default progress range, this
 * class installs a RippleTransitionEffect whose Input is the transparent image brush. All playback
 * and persistence come from EffectAnimation.
 */
using System.Windows;
using Microsoft.Expression.Media.Effects;

namespace Sytazo.Paint.Effects.Animations
{
    /// <summary>
    /// 表示一个Ripple动画。
    /// </summary>
    public class RippleEffectAnimation : EffectAnimation
    {
        #region RippleEffectAnimation()

        /// <summary>
        /// 初始化类<see cref="RippleEffectAnimation"/>的新实例。
        /// </summary>
        internal RippleEffectAnimation()
        {
            this.Initialize();
        }
        
        #endregion

        #region RippleEffectAnimation(UIElement owner)

        /// <summary>
        /// 初始化类<see cref="RippleEffectAnimation"/>的新实例。
        /// </summary>
        /// <param name="owner">此动画的所有者</param>
        public RippleEffectAnimation(UIElement owner) : base(owner)
        {
            this.Initialize();
        }

        #endregion
        
        #region 初始化

        /// <summary>
        /// 初始化
        /// </summary>
        private void Initialize()
        {
            // TransparentBrush builds a new brush on each read, so this effect gets its own
            // instance.
            this.TransitionEffect = new RippleTransitionEffect()
            {
                Input = this.TransparentBrush,
            };
        }

        #endregion
    }
}
