/*
 * Swirl transition: the constructor installs a SwirlTransitionEffect with the transparent brush as
 * Input. Each storyboard build first copies TwistAmount onto that effect, because the setter only
 * stores the value.
 */
using System.Windows;
using Sytazo.Paint.Effects.Shaders.Transition;

namespace Sytazo.Paint.Effects.Animations
{
    /// <summary>
    /// 表示一个Swirl动画
    /// </summary>
    public class SwirlEffectAnimation : EffectAnimation
    {
        #region SwirlEffectAnimation()

        /// <summary>
        /// 初始化类<see cref="SwirlEffectAnimation"/>的新实例。
        /// </summary>
        internal SwirlEffectAnimation()
        {
            this.Initialize();
        }

        #endregion

        #region SwirlEffectAnimation(UIElement owner)

        /// <summary>
        /// 初始化类<see cref="SwirlEffectAnimation"/>的新实例。
        /// </summary>
        /// <param name="owner">此动画的所有者</param>
        public SwirlEffectAnimation(UIElement owner) : base(owner)
        {
            this.Initialize();
        }

        #endregion

        #region 初始化动画

        /// <summary>
        /// 初始化一个数据动画
        /// </summary>
        protected override void InitializeStoryboard()
        {
            // Copied at each start, so a TwistAmount changed after construction is the one used.
            this.ApplyTwistAmount();
            base.InitializeStoryboard();
        }

        #endregion

        #region 转圈的量

        /// <summary>
        /// 获取或设置转圈的量
        /// </summary>
        public double TwistAmount
        {
            get => this._twistAmount;
            set
            {
                // No validation and no equality check; every assignment raises PropertyChanged.
                this._twistAmount = value;
                OnPropertyChanged(nameof(TwistAmount));
            }
        }
        /// <summary>
        /// The default of 20 is already set when Initialize reads it, because field initializers
        /// run before constructor bodies.
        /// </summary>
        private double _twistAmount = 20;

        #endregion

        #region 初始化

        /// <summary>
        /// 初始化
        /// </summary>
        private void Initialize()
        {
            this.TransitionEffect = new SwirlTransitionEffect
            {
                Input = this.TransparentBrush,
                TwistAmount = this.TwistAmount
            };
        }

        #endregion

        #region 应用转圈量

        /// <summary>
        /// 应用转圈量
        /// </summary>
        private void ApplyTwistAmount()
        {
            var effect = this.TransitionEffect as SwirlTransitionEffect;
            // Returns quietly if TransitionEffect has been replaced by another effect type.
            if (effect == null) return;
            effect.TwistAmount = this.TwistAmount;
        }

        #endregion

    }
}
